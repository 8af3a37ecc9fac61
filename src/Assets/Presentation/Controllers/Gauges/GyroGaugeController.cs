/*
 * Refreshes the gyroscope gauge for an Xdk device on each UpdateStatus call. It enables and
 * colours its button from the gyroscope selection, optionally writes the orientation to a label,
 * and shows the three axis values as text.
 */
using System;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Gauges
{
    using Model;

    public class GyroGaugeController : GaugeController
    {
        private readonly Text _gaugeText;

        public GyroGaugeController(BluetoothLeDevice bluetoothDevice, string threeDModelName)
            : base(bluetoothDevice, null, threeDModelName)
        {
            // Replaces the button the base constructor took from the target object with the one on
            // the GyroGauge object; the base receives null sprites.
            _button = GameObject.Find("GyroGauge").GetComponent<Button>();
            _gaugeText = GameObject.Find("GyroText").GetComponentInChildren<Text>();
        }

        public override void UpdateStatus()
        {
            if (BluetoothDevice is SCD)
            {
                return;
            }

            if (_button != null)
            {
                _button.interactable = (BluetoothDevice as Xdk).IsGyroScopeSelected;
                ViewHelpers.UpdateButtonColor(_button, (BluetoothDevice as Xdk).IsGyroScopeSelected);
            }

            // While orientation display is on, the label is looked up by name on every update.
            if ((BluetoothDevice as Xdk).ShowOrientation)
            {
                GameObject positionLabel = GameObject.Find("PositionValueLabel");
                positionLabel.GetComponent<Text>().text = (BluetoothDevice as Xdk).Orientation.ToString();
            }

            if (_gaugeText != null)
            {
                // The text colour follows the button state set above, using the button's normal or
                // disabled colour.
                _gaugeText.color = _button.interactable ? _button.colors.normalColor : _button.colors.disabledColor;
                _gaugeText.text = String.Format("{0}, {1}, {2}",
                    (BluetoothDevice as Xdk).GyroSensor.XAxis.Value,
                    (BluetoothDevice as Xdk).GyroSensor.YAxis.Value,
                    (BluetoothDevice as Xdk).GyroSensor.ZAxis.Value);
            }
        }
    }
}
