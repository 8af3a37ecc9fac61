namespace Assets.Model
{
    /// <summary>
    /// One reading, with the range and unit that gauges and chart axes scale it by.
    /// </summary>
    public class SensorValue<T>
    {
        public SensorValue(T min, T max, string unit)
        {
            Min = min;
            Max = max;
            Unit = unit;
        }

        public T Value { get; set; }

        public T Min { get; }

        public T Max { get; }

        public string Unit { get; }
    }
}
