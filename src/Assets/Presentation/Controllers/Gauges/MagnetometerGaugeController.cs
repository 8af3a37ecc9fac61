/*
 * Drives the magnetometer gauge from the length of the field vector rather than from any one axis.
 * SensorSelector hands the base the Resistance value, whose 0 to 2500 range and unit both
 * ScaleValue and the text use. The number itself comes from Strength, so Resistance's own Value is
 * never shown.
 */
using System;
using Assets.Model;
using Assets.Utils;
using UnityEngine;

namespace Assets.Presentation.Controllers.Gauges
{
    /// <summary>
    /// Shows the field's strength, in the range and unit that the magnetometer's Resistance gives,
    /// as the chart does.
    /// </summary>
    public class MagnetometerGaugeController : MultiValueGaugeController<int>
    {
        public MagnetometerGaugeController(BluetoothLeDevice bluetoothDevice, Sprite[] sprites)
            : base(bluetoothDevice, sprites, "magnetometer_", "MagnetometerGauge")
        {
        }

        protected override Func<BluetoothLeDevice, SensorValue<int>> SensorSelector
        {
            get { return device => Magnetometer(device).Resistance; }
        }

        protected override string GaugeTextWithUnit()
        {
            return string.Format("{0:F0} {1}", Strength(), SensorSelector(BluetoothDevice).Unit);
        }

        protected override float ScaleValue(SensorValue<int> sensorValue)
        {
            return ScaleValue(Strength(), sensorValue.Min, sensorValue.Max);
        }

        public override void UpdateStatus()
        {
            ViewHelpers.UpdateButtonColor(_button, BluetoothDevice is Xdk ? (BluetoothDevice as Xdk).IsMagnetoMeterSelected : (BluetoothDevice as SCD).IsMagnetoMeterSelected);
            base.UpdateStatus();
        }

        private float Strength()
        {
            var magnetometer = Magnetometer(BluetoothDevice);
            // Euclidean length of the three axes: X 300, Y 400 and Z 0 µT give 500, shown as "500
            // µT" after F0 rounding.
            return new Vector3(magnetometer.XAxis.Value, magnetometer.YAxis.Value, magnetometer.ZAxis.Value).magnitude;
        }

        private static MagnetometerSensor Magnetometer(BluetoothLeDevice device)
        {
            // A device that is not an Xdk is taken to be an SCD.
            return device is Xdk ? (device as Xdk).MagnetometerSensor : (device as SCD).MagnetometerSensor;
        }
    }
}
