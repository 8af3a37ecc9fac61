namespace Assets.Model
{
    /// <summary>
    /// Fits in the high nibble of STE configuration byte 5. The ranges number as the light
    /// sensor's rates do: 25 klux is measured every 100 ms and 120 lux every 800 ms.
    /// </summary>
    public enum LightSensorRanges : byte
    {
        LS_25Klux, LS_120Lux
    }
}
