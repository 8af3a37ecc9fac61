namespace Assets.Model
{
    /// <summary>
    /// Per axis, the mean and the variance of the accelerometer samples of one short-term
    /// experiment.
    /// </summary>
    public class ScdAccelerometerSensor
    {
        public SensorValue<int> XAxisMean { get; } = new SensorValue<int>(-16000, 16000, "mg");

        public SensorValue<int> YAxisMean { get; } = new SensorValue<int>(-16000, 16000, "mg");

        public SensorValue<int> ZAxisMean { get; } = new SensorValue<int>(-16000, 16000, "mg");

        public SensorValue<int> XAxisVariance { get; } = new SensorValue<int>(0, 65535, "mg²");

        public SensorValue<int> YAxisVariance { get; } = new SensorValue<int>(0, 65535, "mg²");

        public SensorValue<int> ZAxisVariance { get; } = new SensorValue<int>(0, 65535, "mg²");
    }
}
