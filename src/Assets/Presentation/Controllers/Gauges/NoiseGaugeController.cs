/*
 * Drives the noise gauge for an Xdk: the button colour follows the environment flag. The base then
 * picks a sprite from where the sound level lies in 0 to 130 dB SPL and writes the text. An SCD
 * returns before anything is touched.
 */
using System;
using Assets.Model;
using Assets.Utils;
using UnityEngine;

namespace Assets.Presentation.Controllers.Gauges
{
    public class NoiseGaugeController : MultiValueGaugeController<float>
    {
        public NoiseGaugeController(BluetoothLeDevice bluetoothDevice, Sprite[] sprites)
            : base(bluetoothDevice, sprites, "noise_", "NoiseGauge")
        {
        }

        protected override Func<BluetoothLeDevice, SensorValue<float>> SensorSelector
        {
            // The cast assumes an Xdk; UpdateStatus keeps an SCD from reaching it.
            get { return xdk => (xdk as Xdk).NoiseSensor.DbSpl; }
        }

        protected override string GaugeTextWithUnit()
        {
            // F1 keeps one decimal, so 45.27 reads "45.3 dB SPL".
            return string.Format("{0:F1} {1}", SensorSelector(BluetoothDevice).Value, SensorSelector(BluetoothDevice).Unit);
        }

        protected override float ScaleValue(SensorValue<float> sensorValue)
        {
            return ScaleValue(sensorValue.Value, sensorValue.Min, sensorValue.Max);
        }

        public override void UpdateStatus()
        {
            // SCD devices have no noise sensor, so nothing on this gauge is updated.
            if (BluetoothDevice is SCD)
            {
                return;
            }
            ViewHelpers.UpdateButtonColor(_button, (BluetoothDevice as Xdk).IsEnvironmentSelected);
            base.UpdateStatus();
        }
    }
}
