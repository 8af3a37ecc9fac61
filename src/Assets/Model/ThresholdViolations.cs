/*
 * Records whether the accelerometer's threshold was violated, as one settable flag.
 */
namespace Assets.Model
{
    public class ThresholdViolations
    {
        public bool IsAccelerometerViolated { get; set; }
    }
}
