/*
 * Five accelerometer rate choices, 400 Hz to 6400 Hz, stored as bytes 0 to 4.
 */
namespace Assets.Model
{
    public enum AccelerometerOdr : byte
    {
        A400Hz, A800Hz, A1600Hz, A3200Hz, A6400Hz
    }
}
