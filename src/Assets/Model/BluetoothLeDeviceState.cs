/*
 * Steps a Bluetooth LE device passes through, from the initial screen through discovery,
 * connection and notifications to reading and updating its configuration, then off.
 */
namespace Assets.Model
{
    public enum BluetoothLeDeviceState
    {
        ShowInitialScreen,
        Unknown,

        Initializing,
        Initialized,

        DiscoveringDevices,
        DiscoveredDevices,

        Connecting,
        Connected,
        Disconnected,
        ReadyForNotifications,
        Notifying,

        ReadingModeSelection,
        //Combined Short Term and Long Term
        CheckingIfSteRunning,
        ReadingSteConfiguration,
        UpdatingSteConfiguration,
        Off
    }
}
