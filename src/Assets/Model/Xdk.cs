using UnityEngine;

namespace Assets.Model
{
    /// <summary>
    /// A board that streams all its readings while notifying.
    /// </summary>
    public class Xdk : BluetoothLeDevice
    {
        public bool IsAcceleroMeterSelected { get; set; } = true;

        public bool IsGyroScopeSelected { get; set; } = true;

        public bool IsEnvironmentSelected { get; set; } = true;

        public bool IsMagnetoMeterSelected { get; set; } = true;

        public bool ShowOrientation { get; set; } = true;

        public bool ShowHelp { get; set; }

        /// <summary>
        /// Pitch, roll and yaw in degrees.
        /// </summary>
        public Vector3 Orientation { get; set; }

        public SensorValue<short> BatteryStatus { get; } = new SensorValue<short>(0, 100, "%");

        public ElectricCurrentSensor ElectricCurrentSensor { get; } = new ElectricCurrentSensor();

        public ThreeAxisSensor AccelerometerSensor { get; } = new ThreeAxisSensor(-16000, 16000, "mg");

        public ThreeAxisSensor GyroSensor { get; } = new ThreeAxisSensor(-2000, 2000, "°/s");

        public MagnetometerSensor MagnetometerSensor { get; } = new MagnetometerSensor();

        public EnvironmentSensor Environment { get; } = new EnvironmentSensor();

        public LightSensor LightSensor { get; } = new LightSensor();

        public NoiseSensor NoiseSensor { get; } = new NoiseSensor();

        /// <summary>
        /// On or off, for LED 0 to 2.
        /// </summary>
        public bool[] Leds { get; } = new bool[3];

        /// <summary>
        /// Pressed or not, for button 1 and 2.
        /// </summary>
        public bool[] Buttons { get; } = new bool[2];
    }
}
