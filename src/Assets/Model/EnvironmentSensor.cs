/*
 * Holds humidity, temperature and pressure readings, each with its gauge range and unit.
 */
namespace Assets.Model
{
    public class EnvironmentSensor
    {
        public SensorValue<int> Humidity { get; } = new SensorValue<int>(0, 100, "%");

        public SensorValue<float> Temperature { get; } = new SensorValue<float>(-40, 85, "°C");

        public SensorValue<int> Pressure { get; } = new SensorValue<int>(300, 1100, "hPa");
    }
}
