namespace Assets.Model
{
    /// <summary>
    /// The magnetic field along each axis. Resistance gives the range and unit in which the chart
    /// and the gauge show the field's strength.
    /// </summary>
    public class MagnetometerSensor : ThreeAxisSensor
    {
        public MagnetometerSensor() : base(-2500, 2500, "µT")
        {
        }

        public SensorValue<int> Resistance { get; } = new SensorValue<int>(0, 2500, "µT");
    }
}
