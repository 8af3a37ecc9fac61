/*
 * Puts accelerometer readings on a gauge button each time UpdateStatus runs. The layout depends on
 * the device type. An Xdk shows three raw axis values, and its colour follows whether the sensor
 * is selected. An SCD shows the three axis means followed by the three variances. Its text turns
 * red when the accelerometer threshold is violated. Any other device type leaves the gauge
 * unchanged.
 */
using Assets.Model;
using Assets.Utils;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Gauges
{
    public class AccelerometerGaugeController : GaugeController
    {
        private readonly Text _gaugeText;

        /// <summary>
        /// Initializes a new instance of <c>AccelerometerGaugeController</c>
        /// </summary>
        public AccelerometerGaugeController(BluetoothLeDevice bluetoothDevice)
            : base(bluetoothDevice, null, "AccelerometerGauge")
        {
            // Takes the first Text on the gauge object or its children. It stays null if there is
            // none, which is why later uses check it.
            _gaugeText = TargetGameObject.GetComponentInChildren<Text>();
        }

        public override void UpdateStatus()
        {
            if (BluetoothDevice is Xdk)
            {
                var device = BluetoothDevice as Xdk;

                ViewHelpers.UpdateButtonColor(_button, device.IsAcceleroMeterSelected, false);

                if (_gaugeText != null)
                {
                    // Text colour follows the button: normal colour when it is interactable,
                    // disabled colour otherwise.
                    _gaugeText.color = _button.interactable ? _button.colors.normalColor : _button.colors.disabledColor;
                    _gaugeText.text = string.Format("{0}, {1}, {2}", device.AccelerometerSensor.XAxis.Value, device.AccelerometerSensor.YAxis.Value, device.AccelerometerSensor.ZAxis.Value);
                }
            }
            else if (BluetoothDevice is SCD)
            {
                var device = BluetoothDevice as SCD;

                // For an SCD the button is always made interactable, whatever its earlier state.
                if (!_button.interactable)
                {
                    _button.interactable = true;
                }

                if (_gaugeText != null)
                {
                    ViewHelpers.UpdateButtonColor(_button, device.IsAcceleroMeterSelected, device.ThresholdViolations.IsAccelerometerViolated);

                    // Example: selected and violated gives red, selected and not violated gives
                    // normal, and not selected gives the disabled colour even if violated.
                    _gaugeText.color = device.IsAcceleroMeterSelected
                        ? (device.ThresholdViolations.IsAccelerometerViolated
                            ? Constants.ChartColorIxdalinRed
                            : _button.colors.normalColor)
                        : _button.colors.disabledColor;

                    // Order is X, Y, Z means, then X, Y, Z variances, for six comma-separated
                    // values.
                    _gaugeText.text =
                        string.Format(
                            "{0}, {1}, {2}, {3}, {4}, {5}",
                            device.AccelerometerSensor.XAxisMean.Value,
                            device.AccelerometerSensor.YAxisMean.Value,
                            device.AccelerometerSensor.ZAxisMean.Value,
                            device.AccelerometerSensor.XAxisVariance.Value,
                            device.AccelerometerSensor.YAxisVariance.Value,
                            device.AccelerometerSensor.ZAxisVariance.Value);
                }
            }
        }
    }
}
