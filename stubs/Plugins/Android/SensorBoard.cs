// Stand-in for the one sensor board in range, of the kind the host chose. Its readings are computed
// from the engine's time. An SCD keeps the STE configuration the app writes, logs one sample of
// each sensor enabled for logging a second while logging, in the container format that
// BinaryToCsvConverter reads, and sends its log in packets on a bulk transfer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Model;
using UnityEngine;

namespace Assets.Plugins.Android
{
    public class SensorBoard
    {
        private const int LogMemory = 720896;
        private const int PacketSize = 20;
        private const byte StartSteCommand = 1;
        private const byte StopSteCommand = 2;
        private const byte EraseFlashCommand = 3;
        private float _nextReading;
        private float _nextLogSample;
        private float _logStart;
        private FileDownloadStatus _transferStatus;

        public SensorBoard(string kind)
        {
            Kind = kind;
            Name = kind.ToUpperInvariant() + "_Board";
            // Every sensor on, 25 klux, 400 Hz, and an accelerometer threshold of 1200 mg.
            Configuration[4] = 0x0F;
            BitConverter.GetBytes((short)1200).CopyTo(Configuration, 6);
        }

        public string Kind { get; }

        public string Name { get; private set; }

        public byte Mode { get; private set; } = (byte)ModeSelection.DeviceNotStarted;

        /// <summary>
        /// Laid out as SCD.SteConfigLength tells, with [6..7] the accelerometer threshold in mg.
        /// </summary>
        public byte[] Configuration { get; } = new byte[SCD.SteConfigLength];

        public bool IsLogging { get; private set; }

        public List<byte> Log { get; } = new List<byte>();

        internal bool Notifying { get; set; }

        internal void Tick()
        {
            if (Notifying && Time.time >= _nextReading)
            {
                _nextReading = Time.time + 0.2f;
                SendReadings();
            }
            if (IsLogging && Time.time >= _nextLogSample)
            {
                _nextLogSample = Time.time + 1f;
                LogSamples();
            }
        }

        internal void Read(CharacteristicType type)
        {
            switch (type)
            {
                case CharacteristicType.IsReadingModeSelection:
                    Reply(type, new[] { Mode });
                    break;
                case CharacteristicType.IsReadingSteConfigParameters:
                    BitConverter.GetBytes((uint)(LogMemory - Log.Count)).CopyTo(Configuration, 26);
                    Reply(type, Configuration);
                    break;
                case CharacteristicType.IsReadingBulDataTransferStatus:
                    ReplyTransferStatus(0);
                    break;
            }
        }

        internal void Write(CharacteristicType type, byte[] data)
        {
            switch (type)
            {
                case CharacteristicType.IsChangeDeviceName:
                    Name = Encoding.UTF8.GetString(data);
                    Reply(type, data);
                    break;
                case CharacteristicType.IsReadingModeSelection:
                    Mode = data[0];
                    Reply(type, data);
                    break;
                case CharacteristicType.IsReadingSteConfigParameters:
                    data.CopyTo(Configuration, 0);
                    Read(type);
                    break;
                case CharacteristicType.IsReadingGenericCommands:
                    RunCommand(data[0]);
                    Reply(type, new[] { data[0], (byte)(IsLogging ? 1 : 0) });
                    break;
                case CharacteristicType.IsStartBulkDataTransfer:
                    if (data[0] == 1)
                    {
                        StartTransfer();
                    }
                    else
                    {
                        _transferStatus = FileDownloadStatus.Idle;
                        BluetoothLePlugin.Cancel(CharacteristicType.IsReadingBulkData);
                    }
                    break;
            }
        }

        private void RunCommand(byte command)
        {
            // A log is started only on erased memory.
            if (command == StartSteCommand && !IsLogging && Log.Count == 0)
            {
                _logStart = _nextLogSample = Time.time;
                Log.AddRange(new byte[] { 0x55, 0x55, 0x55, 0x55, 1 });
                Log.AddRange(Configuration.Take(4));
                Log.AddRange(BitConverter.GetBytes(0));
                // Rates: the accelerometer's and the light sensor's as configured, the
                // magnetometer's in ms and the temperature's in s.
                Log.AddRange(new byte[] { (byte)(Configuration[5] & 0x0F), 100, (byte)(Configuration[5] >> 4), 1 });
                IsLogging = true;
            }
            else if (command == StopSteCommand && IsLogging)
            {
                Log.AddRange(BitConverter.GetBytes((int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds));
                Log.AddRange(new byte[] { 0xAA, 0xAA, 0xAA, 0xAA });
                IsLogging = false;
            }
            else if (command == EraseFlashCommand && !IsLogging)
            {
                Log.Clear();
            }
        }

        /// <summary>
        /// Each record starts with its sensor in the low nibble and a 24-bit time in ms spread over
        /// the next nibbles, as BinaryToCsvConverter reads it.
        /// </summary>
        private void LogSamples()
        {
            var time = (int)((Time.time - _logStart) * 1000);
            Func<int, int, byte[]> header = (sensor, count) => new[]
            {
                (byte)((time & 0x0F) << 4 | sensor), (byte)(time >> 4), (byte)(time >> 12), (byte)((time >> 20) & 0x0F | (count & 0x0F) << 4)
            };
            if (IsSet(30, SensorEnableMaskValue.AcceleroMeterMask))
            {
                Log.AddRange(header(1, 3).Concat(new byte[] { 0 }).Concat(Int16s(Acceleration())));
            }
            if (IsSet(30, SensorEnableMaskValue.MagnetometerMask))
            {
                Log.AddRange(header(2, 0).Concat(Int16s(Field().Select(f => f * 16).ToArray())));
            }
            if (IsSet(30, SensorEnableMaskValue.LightSensorMask))
            {
                // A mantissa byte and an exponent byte: lux = mantissa * 0.045 * 2^exponent.
                var exponent = 0;
                var lux = Lux();
                while (lux / (0.045 * Math.Pow(2, exponent)) > 255)
                {
                    exponent++;
                }
                Log.AddRange(header(4, 0).Concat(new[] { (byte)(lux / (0.045 * Math.Pow(2, exponent))), (byte)exponent }));
            }
            if (IsSet(30, SensorEnableMaskValue.TemperatureMask))
            {
                Log.AddRange(header(8, 0).Concat(Int16s(Celsius() / 0.0078f)));
            }
        }

        private void StartTransfer()
        {
            _transferStatus = Log.Count == 0 || IsLogging ? FileDownloadStatus.Error : FileDownloadStatus.Ongoing;
            var packets = _transferStatus == FileDownloadStatus.Ongoing ? (Log.Count + PacketSize - 1) / PacketSize : 0;
            ReplyTransferStatus(packets);
            for (var i = 0; i < packets; i++)
            {
                // Memory past the end of the log reads as erased flash, 0xFF.
                var piece = Log.Skip(i * PacketSize).Concat(Enumerable.Repeat((byte)0xFF, PacketSize)).Take(PacketSize);
                Reply(CharacteristicType.IsReadingBulkData, BitConverter.GetBytes((ushort)(i + 1)).Concat(piece).ToArray(), (i + 1) * 0.02f);
            }
        }

        private void ReplyTransferStatus(int packets)
        {
            Reply(CharacteristicType.IsReadingBulDataTransferStatus, new[] { (byte)_transferStatus }.Concat(BitConverter.GetBytes((ushort)packets)).ToArray());
        }

        /// <summary>
        /// Values laid out as XdkParser reads them.
        /// </summary>
        private void SendReadings()
        {
            var acceleration = Acceleration();
            if (Kind == "SCD")
            {
                // Sensors that are not enabled read 0.
                Func<SensorEnableMaskValue, float[], float[]> ifEnabled = (mask, values) => values.Select(v => IsSet(4, mask) ? v : 0).ToArray();
                var variance = Wave(3, 50, 60);
                var violated = IsSet(4, SensorEnableMaskValue.AcceleroMeterMask) && acceleration.Sum(a => a * a) > Math.Pow(BitConverter.ToInt16(Configuration, 6), 2);
                var results = new List<byte>();
                results.AddRange(Int16s(ifEnabled(SensorEnableMaskValue.AcceleroMeterMask, acceleration.Concat(new[] { variance, variance * 2, variance / 2 }).ToArray())));
                results.AddRange(Int16s(ifEnabled(SensorEnableMaskValue.TemperatureMask, new[] { Celsius() * 100 })));
                results.AddRange(BitConverter.GetBytes((uint)ifEnabled(SensorEnableMaskValue.LightSensorMask, new[] { Lux() * 1000 })[0]));
                results.AddRange(Int16s(ifEnabled(SensorEnableMaskValue.MagnetometerMask, Field())));
                results.Add((byte)(violated ? 1 : 0));
                Reply(CharacteristicType.IsReadingSteResults, results.ToArray());
                return;
            }

            Reply(CharacteristicType.IsReadingHighPriorityValues,
                Int16s(acceleration.Concat(new[] { Wave(5, 90, 0), Wave(6, 45, 0), Wave(8, 30, 0), Wave(20, 30, 0), Wave(25, 20, 0), Time.time * 10 % 360 }).ToArray()));

            // The current sensor is attached; the LEDs blink and the buttons are pressed now and then.
            var second = (int)Time.time;
            var values = new List<byte>();
            values.AddRange(Int16s(Celsius() * 100));
            values.Add((byte)Wave(90, 5, 45));
            values.AddRange(Int16s(Wave(120, 3, 1013)));
            values.AddRange(BitConverter.GetBytes((uint)(Lux() * 1000)));
            values.AddRange(Int16s(Wave(9, 10, 45) * 100));
            values.AddRange(Int16s(Field()));
            values.AddRange(Int16s(Wave(10, 300, 1200)));
            values.Add((byte)(1 | (second % 2 == 0 ? 2 : 0) | (second % 3 == 0 ? 4 : 0) | (second % 4 < 2 ? 8 : 0) | (second % 5 == 0 ? 16 : 0) | (second % 7 == 0 ? 32 : 0)));
            Reply(CharacteristicType.IsReadinglowPriorityValues, values.ToArray());
            Reply(CharacteristicType.IsReadingBatteryStatus, new[] { (byte)Math.Max(0, 95 - (int)(Time.time / 60)) });
        }

        private bool IsSet(int index, SensorEnableMaskValue mask)
        {
            return (Configuration[index] & (byte)mask) != 0;
        }

        private static float[] Acceleration() => new[] { Wave(7, 300, 0), Wave(11, 300, 0), Wave(13, 400, 1000) };

        private static float[] Field() => new[] { Wave(17, 20, 20), Wave(19, 20, -10), Wave(23, 15, -40) };

        private static float Lux() => Wave(30, 200, 500);

        private static float Celsius() => Wave(60, 2, 23);

        private static float Wave(float period, float amplitude, float offset)
        {
            return offset + amplitude * (float)Math.Sin(2 * Math.PI * Time.time / period);
        }

        private static byte[] Int16s(params float[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes((short)v)).ToArray();
        }

        private static void Reply(CharacteristicType type, byte[] data, float delay = 0)
        {
            BluetoothLePlugin.Send(delay, type.ToString(), data);
        }
    }
}
