// Stand-in for the phone's native Bluetooth LE plugin and its mail app, with the one board in range
// (SensorBoard). Messages reach the app as "<name>:<bytes>", the name a BluetoothLeDeviceState or a
// CharacteristicType and the bytes in dash-separated hex, each once its delay has passed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Model;
using UnityEngine;

namespace Assets.Plugins.Android
{
    public static class BluetoothLePlugin
    {
        private static readonly List<KeyValuePair<float, string>> Messages = new List<KeyValuePair<float, string>>();
        private static bool _bluetoothOn;
        private static bool _connected;

        public static SensorBoard Board { get; private set; }

        /// <summary>
        /// Host: puts a board of the kind "Xdk" or "SCD" in range, with Bluetooth on.
        /// </summary>
        public static void PlaceBoard(string kind)
        {
            Board = new SensorBoard(kind);
            Messages.Clear();
            _bluetoothOn = true;
            _connected = false;
        }

        /// <summary>
        /// Host: the user switches the phone's Bluetooth off. The connection drops at once, and the
        /// phone tells that Bluetooth is off a moment later.
        /// </summary>
        public static void SwitchBluetoothOff()
        {
            var connected = _connected;
            _bluetoothOn = false;
            Disconnect();
            if (connected)
            {
                Send(0, BluetoothLeDeviceState.Disconnected.ToString(), new byte[0]);
            }
            Send(0.1f, BluetoothLeDeviceState.Off.ToString(), new byte[0]);
        }

        public static void Initialize()
        {
            Send(0, (_bluetoothOn ? BluetoothLeDeviceState.Initialized : BluetoothLeDeviceState.Off).ToString(), new byte[0]);
        }

        public static void Scan()
        {
            if (_bluetoothOn)
            {
                Send(0.5f, BluetoothLeDeviceState.DiscoveredDevices.ToString(), Encoding.UTF8.GetBytes(Board.Name));
            }
        }

        public static void Connect(string name)
        {
            _connected = _bluetoothOn && name == Board.Name;
            if (_connected)
            {
                Send(1f, BluetoothLeDeviceState.Connected.ToString(), new byte[0]);
            }
        }

        public static void Disconnect()
        {
            _connected = false;
            Board.Notifying = false;
            Messages.Clear();
        }

        public static void Subscribe()
        {
            Board.Notifying = _connected;
            Send(0, BluetoothLeDeviceState.Notifying.ToString(), new byte[0]);
        }

        public static void Read(CharacteristicType type)
        {
            if (_connected)
            {
                Board.Read(type);
            }
        }

        public static void Write(CharacteristicType type, byte[] data)
        {
            if (_connected)
            {
                Board.Write(type, data);
            }
        }

        /// <summary>
        /// The next message that is due, or null.
        /// </summary>
        public static string NextMessage()
        {
            Board.Tick();
            var next = Messages.FirstOrDefault(m => m.Key <= Time.time);
            Messages.Remove(next);
            return next.Value;
        }

        /// <summary>
        /// The phone's mail app: a new message with the file attached.
        /// </summary>
        public static void SendMail(string attachment)
        {
            Console.WriteLine("Mail: new message with attachment " + attachment);
        }

        internal static void Send(float delay, string name, byte[] data)
        {
            Messages.Add(new KeyValuePair<float, string>(Time.time + delay, name + ":" + BitConverter.ToString(data)));
        }

        internal static void Cancel(CharacteristicType type)
        {
            Messages.RemoveAll(m => m.Value.StartsWith(type + ":"));
        }
    }
}
