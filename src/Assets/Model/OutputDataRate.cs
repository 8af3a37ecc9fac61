/*
 * Holds the accelerometer and light sensor rates, which SCD decodes from one byte.
 */
namespace Assets.Model
{
    public class OutputDataRate
    {
        public AccelerometerOdr AcceleroMeterDataRate { get; set; }

        public LightSensorOdr LightSensorDataRate { get; set; }
    }
}
