/*
 * Clamps a float into an inclusive range, so 12 limited to 0..10 gives 10.
 */
namespace Assets.Utils
{
    public static class ValueExtensions
    {

        public static float Limit(this float value, float inclusiveMinimum, float inclusiveMaximum)
        {
            // NaN fails both tests and comes back unchanged.
            if (value < inclusiveMinimum) { return inclusiveMinimum; }
            if (value > inclusiveMaximum) { return inclusiveMaximum; }
            return value;
        }
    }
}
