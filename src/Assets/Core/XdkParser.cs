using System;
using System.Globalization;
using System.IO;
using System.Text;
using Assets.Model;
using UnityEngine;

namespace Assets.Core
{
    /// <summary>
    /// Turns the values a board sends into model values. Numbers of more than one byte are
    /// little-endian.
    /// </summary>
    public static class XdkParser
    {
        public static void Parse(BluetoothLeDevice device, CharacteristicType type, byte[] data)
        {
            var xdk = device as Xdk;
            var scd = device as SCD;
            switch (type)
            {
                case CharacteristicType.IsChangeDeviceName:
                    device.DisplayName = Encoding.UTF8.GetString(data);
                    break;

                // Acceleration in mg, rotation in °/s and orientation in degrees, each X, Y and Z as
                // Int16.
                case CharacteristicType.IsReadingHighPriorityValues:
                    SetAxes(xdk.AccelerometerSensor, data, 0);
                    SetAxes(xdk.GyroSensor, data, 6);
                    xdk.Orientation = new Vector3(Int16(data, 12), Int16(data, 14), Int16(data, 16));
                    break;

                // Temperature in 0.01 °C, humidity in %, pressure in hPa, light in mlx, noise in 0.01
                // dB, the field in µT, the current in 0.01 mA, then flags: bit 0 the current sensor
                // attached, bits 1 to 3 LEDs 0 to 2 on, bits 4 and 5 buttons 1 and 2 pressed.
                case CharacteristicType.IsReadinglowPriorityValues:
                    xdk.Environment.Temperature.Value = Int16(data, 0) / 100f;
                    xdk.Environment.Humidity.Value = data[2];
                    xdk.Environment.Pressure.Value = Int16(data, 3);
                    xdk.LightSensor.Lux.Value = BitConverter.ToUInt32(data, 5) / 1000f;
                    xdk.NoiseSensor.DbSpl.Value = Int16(data, 9) / 100f;
                    SetAxes(xdk.MagnetometerSensor, data, 11);
                    xdk.ElectricCurrentSensor.Potential.Value = Int16(data, 17);
                    xdk.ElectricCurrentSensor.IsAttached = (data[19] & 1) != 0;
                    for (var i = 0; i < xdk.Leds.Length; i++)
                    {
                        xdk.Leds[i] = (data[19] & (2 << i)) != 0;
                    }
                    for (var i = 0; i < xdk.Buttons.Length; i++)
                    {
                        xdk.Buttons[i] = (data[19] & (16 << i)) != 0;
                    }
                    break;

                case CharacteristicType.IsReadingBatteryStatus:
                    xdk.BatteryStatus.Value = data[0];
                    break;

                // An SCD answers each generic command with the command and whether its STE runs.
                case CharacteristicType.IsReadingGenericCommands:
                    scd.IsLogging = data[1] != 0;
                    break;

                case CharacteristicType.IsReadingSteConfigParameters:
                    scd.SteConfiguration = data;
                    scd.SteConfigDatatoWrite = (byte[])data.Clone();
                    break;

                // Accelerometer means in mg as Int16 and variances in mg² as UInt16, then temperature,
                // light and field as in the low-priority values, then flags: bit 0 an accelerometer
                // threshold violation.
                case CharacteristicType.IsReadingSteResults:
                    scd.AccelerometerSensor.XAxisMean.Value = Int16(data, 0);
                    scd.AccelerometerSensor.YAxisMean.Value = Int16(data, 2);
                    scd.AccelerometerSensor.ZAxisMean.Value = Int16(data, 4);
                    scd.AccelerometerSensor.XAxisVariance.Value = BitConverter.ToUInt16(data, 6);
                    scd.AccelerometerSensor.YAxisVariance.Value = BitConverter.ToUInt16(data, 8);
                    scd.AccelerometerSensor.ZAxisVariance.Value = BitConverter.ToUInt16(data, 10);
                    scd.TemperatureSensor.Celsius.Value = Int16(data, 12) / 100f;
                    scd.LightSensor.Lux.Value = BitConverter.ToUInt32(data, 14) / 1000f;
                    SetAxes(scd.MagnetometerSensor, data, 18);
                    scd.ThresholdViolations.IsAccelerometerViolated = (data[24] & 1) != 0;
                    break;

                // The transfer's status, then its number of packets as UInt16.
                case CharacteristicType.IsReadingBulDataTransferStatus:
                    scd.LogFileTransfer.Status = (FileDownloadStatus)data[0];
                    scd.LogFileTransfer.NumberOfPackets = BitConverter.ToUInt16(data, 1);
                    break;

                // The packet's number as UInt16, counted from 1, then a piece of the log.
                case CharacteristicType.IsReadingBulkData:
                    SaveLogPacket(scd, data);
                    break;
            }
        }

        public static void ResetBulkDataTransferStatus(SCD scd)
        {
            scd.LogFileTransfer = new LogFileTransfer();
        }

        /// <summary>
        /// The first packet starts SCD_Log_&lt;DisplayName&gt;_&lt;UTC time&gt;.bin; each packet is
        /// one line of it in dash-separated hex, as BinaryToCsvConverter reads it.
        /// </summary>
        private static void SaveLogPacket(SCD scd, byte[] data)
        {
            var transfer = scd.LogFileTransfer;
            transfer.CurrentPacketNumber = BitConverter.ToUInt16(data, 0);
            if (transfer.CurrentPacketNumber == 1)
            {
                transfer.FileName = Path.Combine(Application.persistentDataPath,
                    "SCD_Log_" + scd.DisplayName + "_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_UTC.bin");
            }
            File.AppendAllText(transfer.FileName, BitConverter.ToString(data, 2) + Environment.NewLine);
            if (transfer.CurrentPacketNumber == transfer.NumberOfPackets)
            {
                transfer.Status = FileDownloadStatus.Finished;
            }
        }

        private static void SetAxes(ThreeAxisSensor sensor, byte[] data, int index)
        {
            sensor.XAxis.Value = Int16(data, index);
            sensor.YAxis.Value = Int16(data, index + 2);
            sensor.ZAxis.Value = Int16(data, index + 4);
        }

        private static short Int16(byte[] data, int index)
        {
            return BitConverter.ToInt16(data, index);
        }
    }
}
