namespace Assets.Model
{
    /// <summary>
    /// Readings along the X, Y and Z axes, all with the same range and unit.
    /// </summary>
    public class ThreeAxisSensor
    {
        public ThreeAxisSensor(int min, int max, string unit)
        {
            XAxis = new SensorValue<int>(min, max, unit);
            YAxis = new SensorValue<int>(min, max, unit);
            ZAxis = new SensorValue<int>(min, max, unit);
        }

        public SensorValue<int> XAxis { get; }

        public SensorValue<int> YAxis { get; }

        public SensorValue<int> ZAxis { get; }
    }
}
