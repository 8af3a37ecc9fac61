/*
 * Holds the temperature reading in degrees Celsius, ranging -40 to 85.
 */
namespace Assets.Model
{
    public class TemperatureSensor
    {
        public SensorValue<float> Celsius { get; } = new SensorValue<float>(-40, 85, "°C");
    }
}
