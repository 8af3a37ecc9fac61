/*
 * Holds the sound level reading in dB SPL, ranging 0 to 130.
 */
namespace Assets.Model
{
    public class NoiseSensor
    {
        public SensorValue<float> DbSpl { get; } = new SensorValue<float>(0, 130, "dB SPL");
    }
}
