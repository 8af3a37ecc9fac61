/*
 * Drives the illuminance gauge for either board. The button colour follows the Xdk's environment
 * flag or the SCD's light selection bit. The base then picks a sprite from where the lux reading
 * lies in 0 to 188000 and writes the text.
 */
using System;
using Assets.Model;
using Assets.Utils;
using UnityEngine;

namespace Assets.Presentation.Controllers.Gauges
{
    public class LightGaugeController : MultiValueGaugeController<float>
    {
        public LightGaugeController(BluetoothLeDevice bluetoothDevice, Sprite[] sprites)
            : base(bluetoothDevice, sprites, "light_", "LightGauge")
        {
        }

        protected override Func<BluetoothLeDevice, SensorValue<float>> SensorSelector
        {
            // Both board types carry a LightSensor, so neither is skipped here.
            get { return device => device is Xdk ? (device as Xdk).LightSensor.Lux : (device as SCD).LightSensor.Lux; }
        }

        protected override string GaugeTextWithUnit()
        {
            // F0 rounds to whole lux, so 1234.6 reads "1235 lx".
            return string.Format("{0:F0} {1}", SensorSelector(BluetoothDevice).Value, SensorSelector(BluetoothDevice).Unit);
        }

        protected override float ScaleValue(SensorValue<float> sensorValue)
        {
            return ScaleValue(sensorValue.Value, sensorValue.Min, sensorValue.Max);
        }

        public override void UpdateStatus()
        {
            ViewHelpers.UpdateButtonColor(_button, BluetoothDevice is Xdk ? (BluetoothDevice as Xdk).IsEnvironmentSelected : (BluetoothDevice as SCD).IsLightSelected);
            base.UpdateStatus();
        }
    }
}
