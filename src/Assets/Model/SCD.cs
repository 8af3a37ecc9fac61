using System;

namespace Assets.Model
{
    /// <summary>
    /// A board that runs short-term experiments (STE) and logs their samples. Its selection and
    /// logging flags, rates and free memory follow the STE configuration it sent last.
    /// </summary>
    public class SCD : BluetoothLeDevice
    {
        /// <summary>
        /// Bytes of the STE configuration: [0..3] start time, [4] sensor enable mask, [5] light
        /// range in the high nibble and accelerometer rate in the low one, [26..29] free log memory
        /// and [30] logging enable mask. The masks use the SensorEnableMaskValue bits.
        /// </summary>
        public const int SteConfigLength = 32;

        public byte[] SteConfiguration { get; set; } = new byte[SteConfigLength];

        /// <summary>
        /// The configuration the app edits and writes to the board.
        /// </summary>
        public byte[] SteConfigDatatoWrite { get; set; } = new byte[SteConfigLength];

        public bool IsLogging { get; set; }

        public bool IsAcceleroMeterSelected => IsSet(4, SensorEnableMaskValue.AcceleroMeterMask);

        public bool IsMagnetoMeterSelected => IsSet(4, SensorEnableMaskValue.MagnetometerMask);

        public bool IsLightSelected => IsSet(4, SensorEnableMaskValue.LightSensorMask);

        public bool IsTemperatureSelected => IsSet(4, SensorEnableMaskValue.TemperatureMask);

        public bool IsAcceleroMeterLogEnabled => IsSet(30, SensorEnableMaskValue.AcceleroMeterMask);

        public bool IsMagnetoMeterLogEnabled => IsSet(30, SensorEnableMaskValue.MagnetometerMask);

        public bool IsLightLogEnabled => IsSet(30, SensorEnableMaskValue.LightSensorMask);

        public bool IsTemperatureLogEnabled => IsSet(30, SensorEnableMaskValue.TemperatureMask);

        public OutputDataRate OutputDataRate => new OutputDataRate
        {
            AcceleroMeterDataRate = (AccelerometerOdr)(SteConfiguration[5] & 0x0F),
            LightSensorDataRate = (LightSensorOdr)(SteConfiguration[5] >> 4)
        };

        /// <summary>
        /// In bytes; 720896 when the log is empty.
        /// </summary>
        public uint AvailableMemory => BitConverter.ToUInt32(SteConfiguration, 26);

        public ScdAccelerometerSensor AccelerometerSensor { get; } = new ScdAccelerometerSensor();

        public TemperatureSensor TemperatureSensor { get; } = new TemperatureSensor();

        public LightSensor LightSensor { get; } = new LightSensor();

        public MagnetometerSensor MagnetometerSensor { get; } = new MagnetometerSensor();

        public ThresholdViolations ThresholdViolations { get; } = new ThresholdViolations();

        public LogFileTransfer LogFileTransfer { get; set; } = new LogFileTransfer();

        private bool IsSet(int index, SensorEnableMaskValue mask)
        {
            return (SteConfiguration[index] & (byte)mask) != 0;
        }
    }
}
