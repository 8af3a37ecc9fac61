namespace Assets.Model
{
    /// <summary>
    /// The board the app looks for or is connected to, with the state of that connection.
    /// </summary>
    public abstract class BluetoothLeDevice
    {
        public BluetoothLeDeviceState BluetoothState { get; set; }

        /// <summary>
        /// The name the board advertises; saved logs are named after it.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The last note the chart left on the device.
        /// </summary>
        public string DummyValuetoDisplay { get; set; }
    }
}
