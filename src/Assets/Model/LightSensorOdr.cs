/*
 * Two light sensor rate choices, stored as byte 0 for 100 ms and 1 for 800 ms.
 */
namespace Assets.Model
{
    public enum LightSensorOdr : byte
    {
        L100Ms, L800Ms
    }
}
