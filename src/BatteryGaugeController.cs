/*
 * Shows the battery level of an Xdk device as a percentage and as a sprite from the battery_icon_
 * set. For SCD devices it gives empty text and index 0.
 */
using System;
using System.Collections.Generic;
using Assets.Model;
using Assets.Presentation.Controllers.Gauges;
using UnityEngine;

public class BatteryGaugeController : MultiValueGaugeController<short>
{
    public BatteryGaugeController(BluetoothLeDevice bluetoothDevice, IEnumerable<Sprite> sprites)
        : base(bluetoothDevice, sprites, "battery_icon_", "BatteryStatusGauge")
    {
    }
    protected override Func<BluetoothLeDevice, SensorValue<short>> SensorSelector
    {
        // Non-Xdk devices yield null, so the methods below check for SCD before reading Value.
        get { return device => device is Xdk ? (device as Xdk).BatteryStatus : null; }
    }

    protected override String GaugeTextWithUnit()
    {
        if (BluetoothDevice is SCD)
        {
            return String.Empty;
        }

        // A level of 87 is shown as "87%".
        return String.Format("{0}%", SensorSelector(BluetoothDevice as Xdk).Value);
    }

    protected override float ScaleValue(SensorValue<short> sensorValue)
    {

        if (BluetoothDevice is SCD)
        {
            return 0;
        }

        return ScaleValue(sensorValue.Value, sensorValue.Min, sensorValue.Max);
    }
}
