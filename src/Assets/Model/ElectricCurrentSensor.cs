namespace Assets.Model
{
    /// <summary>
    /// A current loop sensor that can be plugged into the board.
    /// </summary>
    public class ElectricCurrentSensor
    {
        /// <summary>
        /// In hundredths of the unit, so 0 to 2000 is 0 to 20 mA.
        /// </summary>
        public SensorValue<int> Potential { get; } = new SensorValue<int>(0, 2000, "mA");

        public bool IsAttached { get; set; }
    }
}
