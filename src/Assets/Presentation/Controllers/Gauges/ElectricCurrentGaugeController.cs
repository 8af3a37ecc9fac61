/*
 * Drives the electric-current gauge for an Xdk device. The base MultiValueGaugeController reads
 * the Potential value through SensorSelector, maps it to a sprite index with ScaleValue and shows
 * the text from GaugeTextWithUnit. UpdateStatus lets this happen only while the sensor is
 * attached.
 */
using System;
using System.Collections.Generic;
using Assets.Model;
using UnityEngine;

namespace Assets.Presentation.Controllers.Gauges
{
    public class ElectricCurrentGaugeController : MultiValueGaugeController<int>
    {
        private const string spriteNamePattern = "current_";

        public ElectricCurrentGaugeController(Xdk xdk, IEnumerable<Sprite> sprites)
            : base(xdk, sprites, spriteNamePattern, "ElectricCurrentGauge")
        {
        }

        protected override Func<BluetoothLeDevice, SensorValue<int>> SensorSelector
        {
            get { return device => (device as Xdk).ElectricCurrentSensor.Potential; }
        }

        protected override String GaugeTextWithUnit()
        {
            // The raw value is divided by 100, so a reading of 1234 is shown as 12.34 followed by
            // the unit.
            var value = (BluetoothDevice as Xdk).ElectricCurrentSensor.Potential.Value / 100.0;
            var unit = (BluetoothDevice as Xdk).ElectricCurrentSensor.Potential.Unit;

            return String.Format("{0:N2} {1}", value, unit);
        }

        protected override float ScaleValue(SensorValue<int> sensorValue)
        {
            return ScaleValue(sensorValue.Value, sensorValue.Min, sensorValue.Max);
        }

        public override void UpdateStatus()
        {
            // SCD devices stop here, leaving the button and gauge as they were.
            if (BluetoothDevice is SCD)
            {
                return;
            }
            // With the sensor detached, the button is disabled and the base update is skipped, so
            // the gauge keeps its last display.
            if ((BluetoothDevice as Xdk).ElectricCurrentSensor.IsAttached)
            {
                _button.interactable = true;
                base.UpdateStatus();
            }
            else
            {
                _button.interactable = false;
            }
            
        }
    }
}
