/*
 * Each sensor has one bit, so masks can be OR-ed into a byte, and all four give 15.
 */
namespace Assets.Model
{
    public enum SensorEnableMaskValue : byte
    {
        AcceleroMeterMask = 1,
        MagnetometerMask = 2,
        LightSensorMask = 4,
        TemperatureMask = 8
    }
}
