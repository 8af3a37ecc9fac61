/*
 * Holds the illuminance reading in lux, ranging 0 to 188000.
 */
namespace Assets.Model
{
    public class LightSensor
    {
        public SensorValue<float> Lux { get; } = new SensorValue<float>(0, 188000, "lx");
    }
}
