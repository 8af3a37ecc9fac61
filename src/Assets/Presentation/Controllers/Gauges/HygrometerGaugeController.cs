/*
 * Drives the humidity gauge for an Xdk: UpdateStatus colours the gauge button by the environment
 * selection flag. The base then picks a sprite from where the humidity lies in its 0 to 100 range
 * and writes the text. For an SCD it does nothing.
 */
using System;
using Assets.Model;
using Assets.Utils;
using UnityEngine;

namespace Assets.Presentation.Controllers.Gauges
{
    public class HygrometerGaugeController : MultiValueGaugeController<int>
    {
        public HygrometerGaugeController(BluetoothLeDevice bluetoothDevice, Sprite[] sprites)
            : base(bluetoothDevice, sprites, "hygrometer_", "HygrometerGauge")
        {
        }

        protected override Func<BluetoothLeDevice, SensorValue<int>> SensorSelector
        {
            // For an SCD this cast would give null, which is why UpdateStatus returns before the
            // base runs.
            get { return xdk => (xdk as Xdk).Environment.Humidity; }
        }

        protected override string GaugeTextWithUnit()
        {
            // There is no format specifier, so an int reading of 55 shows as "55 %".
            return string.Format("{0} {1}", SensorSelector(BluetoothDevice).Value, SensorSelector(BluetoothDevice).Unit);
        }

        protected override float ScaleValue(SensorValue<int> sensorValue)
        {
            return ScaleValue(sensorValue.Value, sensorValue.Min, sensorValue.Max);
        }

        public override void UpdateStatus()
        {
            // SCD devices have no hygrometer, so nothing on this gauge is updated.
            if (BluetoothDevice is SCD)
            {
                return;
            }
            ViewHelpers.UpdateButtonColor(_button, (BluetoothDevice as Xdk).IsEnvironmentSelected);
            base.UpdateStatus();
        }
    }
}
