using System;
using System.Linq;
using System.Text;
using Assets.Model;
using Assets.Plugins.Android;
using Assets.Utils;
using UnityEngine;

namespace Assets.Core
{
    /// <summary>
    /// Drives the connection to the one board through the BluetoothLeDeviceState states in their
    /// order, makes the model of the board it connects to, and carries commands to the board and its
    /// values to XdkParser. Messages are "&lt;name&gt;:&lt;bytes&gt;", the name a state or a
    /// CharacteristicType and the bytes in dash-separated hex.
    /// </summary>
    public class BluetoothLeMessageHandler : MonoBehaviour
    {
        // Generic commands to an SCD; it answers each with the command and whether its STE runs.
        private const byte StartSteCommand = 1;
        private const byte StopSteCommand = 2;
        private const byte EraseFlashCommand = 3;
        private const byte SteStatusCommand = 4;

        /// <summary>
        /// The log player's messages come first; the plugin is asked only when it has none.
        /// </summary>
        private readonly ILogPlayer _logPlayer = new UnusedLogFilePlayer();

        /// <summary>
        /// The board's model: until one is found, an Xdk that only carries the state.
        /// </summary>
        public BluetoothLeDevice Device { get; private set; } = new Xdk();

        public event Action<BluetoothLeDevice> DeviceCreated;

        public event Action ReadingsReceived;

        private void Update()
        {
            // The state leaves ShowInitialScreen before Initialize is called, so a later frame
            // does not initialize again.
            if (Device.BluetoothState == BluetoothLeDeviceState.ShowInitialScreen)
            {
                Device.BluetoothState = BluetoothLeDeviceState.Initializing;
                BluetoothLePlugin.Initialize();
            }

            string message;
            // Every queued message is handled in this frame, until both sources return null.
            while ((message = _logPlayer.TryPlayNextMessage() ?? BluetoothLePlugin.NextMessage()) != null)
            {
                // A message must hold a colon: "IsReadingBatteryStatus:01-FF" gives that name and
                // the bytes 1 and 255.
                var name = message.Substring(0, message.IndexOf(':'));
                var hex = message.Substring(name.Length + 1);
                var data = hex.Length == 0 ? new byte[0] : hex.Split('-').Select(b => Convert.ToByte(b, 16)).ToArray();
                BluetoothLeDeviceState state;
                // State names are tried first; any other name must be a CharacteristicType member,
                // or Enum.Parse throws.
                if (Enum.TryParse(name, out state))
                {
                    OnStateReported(state, data);
                }
                else
                {
                    OnValueReceived((CharacteristicType)Enum.Parse(typeof(CharacteristicType), name), data);
                }
            }
        }

        private void OnStateReported(BluetoothLeDeviceState state, byte[] data)
        {
            switch (state)
            {
                case BluetoothLeDeviceState.Initialized:
                    Device.BluetoothState = BluetoothLeDeviceState.DiscoveringDevices;
                    BluetoothLePlugin.Scan();
                    break;

                // The advertised name tells the kind of board.
                case BluetoothLeDeviceState.DiscoveredDevices:
                    var name = Encoding.UTF8.GetString(data);
                    // DeviceCreated is raised before Connect, so listeners hold the new model
                    // before its states arrive.
                    Device = name.StartsWith("SCD") ? (BluetoothLeDevice)new SCD() : new Xdk();
                    Device.DisplayName = name;
                    Device.BluetoothState = BluetoothLeDeviceState.Connecting;
                    DeviceCreated?.Invoke(Device);
                    BluetoothLePlugin.Connect(name);
                    break;

                case BluetoothLeDeviceState.Connected:
                    // Connecting was cancelled meanwhile.
                    if (Device.BluetoothState != BluetoothLeDeviceState.Connecting)
                    {
                        BluetoothLePlugin.Disconnect();
                    }
                    else if (Device is SCD)
                    {
                        Device.BluetoothState = BluetoothLeDeviceState.ReadingModeSelection;
                        // An SCD reads its mode selection first; an Xdk subscribes straight away.
                        BluetoothLePlugin.Read(CharacteristicType.IsReadingModeSelection);
                    }
                    else
                    {
                        StartNotifications();
                    }
                    break;

                default:
                    Device.BluetoothState = state;
                    break;
            }
        }

        private void OnValueReceived(CharacteristicType type, byte[] data)
        {
            // Parsed first, so the model holds the value before the state moves on.
            XdkParser.Parse(Device, type, data);
            var state = Device.BluetoothState;
            // An SCD steps through mode selection, STE status and configuration read, then
            // notifications.
            if (type == CharacteristicType.IsReadingModeSelection && state == BluetoothLeDeviceState.ReadingModeSelection)
            {
                // A board that was never started is put into short-term experiment mode first.
                if (data[0] == (byte)ModeSelection.DeviceNotStarted)
                {
                    // The state stays ReadingModeSelection, so the next mode-selection value comes
                    // back through this branch.
                    BluetoothLePlugin.Write(type, new[] { (byte)ModeSelection.ShortTemExperiment });
                }
                else
                {
                    Device.BluetoothState = BluetoothLeDeviceState.CheckingIfSteRunning;
                    SendCommand(SteStatusCommand);
                }
            }
            else if (type == CharacteristicType.IsReadingGenericCommands && state == BluetoothLeDeviceState.CheckingIfSteRunning)
            {
                Device.BluetoothState = BluetoothLeDeviceState.ReadingSteConfiguration;
                RequestSteConfigRead();
            }
            else if (type == CharacteristicType.IsReadingSteConfigParameters
                && (state == BluetoothLeDeviceState.ReadingSteConfiguration || state == BluetoothLeDeviceState.UpdatingSteConfiguration))
            {
                // A configuration answer while reading or updating starts notifications, so the
                // board is subscribed again after StartLogging's update.
                StartNotifications();
            }
            else if (type == CharacteristicType.IsReadingHighPriorityValues || type == CharacteristicType.IsReadingSteResults)
            {
                // Raised for every high-priority value or STE result, whatever the state.
                ReadingsReceived?.Invoke();
            }
        }

        /// <summary>
        /// The board answers the subscription with the state Notifying.
        /// </summary>
        private void StartNotifications()
        {
            Device.BluetoothState = BluetoothLeDeviceState.ReadyForNotifications;
            BluetoothLePlugin.Subscribe();
        }

        public void SendChangeName(string name)
        {
            BluetoothLePlugin.Write(CharacteristicType.IsChangeDeviceName, Encoding.UTF8.GetBytes(name));
        }

        public void RequestSteConfigRead()
        {
            BluetoothLePlugin.Read(CharacteristicType.IsReadingSteConfigParameters);
        }

        public void RequestSteConfigUpdate()
        {
            Device.BluetoothState = BluetoothLeDeviceState.UpdatingSteConfiguration;
            BluetoothLePlugin.Write(CharacteristicType.IsReadingSteConfigParameters, ((SCD)Device).SteConfigDatatoWrite);
        }

        /// <summary>
        /// Writes the configuration, stamped with the start time, then starts the STE.
        /// </summary>
        public void StartLogging()
        {
            // The time overwrites the first bytes of the configuration to write, which exists only
            // after a configuration read. The cast throws for an Xdk.
            ViewHelpers.GetUnixTime().CopyTo(((SCD)Device).SteConfigDatatoWrite, 0);
            RequestSteConfigUpdate();
            // The configuration is written before the start command is sent.
            SendCommand(StartSteCommand);
        }

        public void StopLogging()
        {
            SendCommand(StopSteCommand);
            RequestSteConfigRead();
        }

        public void RequestEraseOfFlashForScd()
        {
            SendCommand(EraseFlashCommand);
            RequestSteConfigRead();
        }

        public void RequestBulkTransferStatus()
        {
            BluetoothLePlugin.Read(CharacteristicType.IsReadingBulDataTransferStatus);
        }

        public void RequestStartBulkDataTransfer()
        {
            BluetoothLePlugin.Write(CharacteristicType.IsStartBulkDataTransfer, new byte[] { 1 });
        }

        public void RequestStopBulkDataTransfer()
        {
            BluetoothLePlugin.Write(CharacteristicType.IsStartBulkDataTransfer, new byte[] { 0 });
        }

        public void SendMail(string filePath)
        {
            BluetoothLePlugin.SendMail(filePath);
        }

        private static void SendCommand(byte command)
        {
            BluetoothLePlugin.Write(CharacteristicType.IsReadingGenericCommands, new[] { command });
        }
    }
}
