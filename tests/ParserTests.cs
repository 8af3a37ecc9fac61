/*
 * Feeds hand-built byte arrays to XdkParser.Parse for each characteristic type and checks where
 * each value lands on the Xdk or SCD model and how it is scaled. Multi-byte values come from
 * BitConverter, so the expected layout follows the host's byte order.
 */
using System;
using System.Linq;
using Assets.Core;
using Assets.Model;
using Xunit;

namespace Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Turns each short into its two BitConverter bytes, concatenated in argument order.
        /// </summary>
        private static byte[] Int16s(params short[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        [Fact]
        public void XdkValuesAreReadAtTheirPlacesAndScales()
        {
            var xdk = new Xdk();
            // Nine shorts, 18 bytes: accelerometer X, Y and Z, then the gyro axes, then the three
            // orientation values, which print with one decimal.
            XdkParser.Parse(xdk, CharacteristicType.IsReadingHighPriorityValues, Int16s(1, -2, 1000, 3, 4, 5, 10, 20, 30));
            Assert.Equal(new[] { 1, -2, 1000 }, new[] { xdk.AccelerometerSensor.XAxis.Value, xdk.AccelerometerSensor.YAxis.Value, xdk.AccelerometerSensor.ZAxis.Value });
            Assert.Equal(5, xdk.GyroSensor.ZAxis.Value);
            Assert.Equal("(10.0, 20.0, 30.0)", xdk.Orientation.ToString());

            // The 20 bytes are laid out in this order: a temperature short, a humidity byte, a
            // pressure short, lux as a four-byte uint, a noise short, magnetometer X, Y and Z, and
            // a current potential short. They end with one flag byte that has bits 0, 2 and 5 set,
            // and the attachment, LED and button assertions pin how the parser maps those bits.
            var values = Int16s(2345).Concat(new byte[] { 47 }).Concat(Int16s(1013)).Concat(BitConverter.GetBytes(512500u))
                .Concat(Int16s(4567, 10, -20, 30, 1234)).Concat(new byte[] { 1 | 4 | 32 }).ToArray();
            XdkParser.Parse(xdk, CharacteristicType.IsReadinglowPriorityValues, values);
            // Scales traced: 2345 / 100 = 23.45 °C, 512500 / 1000 = 512.5 lx and 4567 / 100 =
            // 45.67 dB SPL. The 3 is the decimal precision of the float comparison.
            Assert.Equal(23.45f, xdk.Environment.Temperature.Value, 3);
            Assert.Equal(47, xdk.Environment.Humidity.Value);
            Assert.Equal(1013, xdk.Environment.Pressure.Value);
            Assert.Equal(512.5f, xdk.LightSensor.Lux.Value, 3);
            Assert.Equal(45.67f, xdk.NoiseSensor.DbSpl.Value, 3);
            Assert.Equal(-20, xdk.MagnetometerSensor.YAxis.Value);
            Assert.Equal(1234, xdk.ElectricCurrentSensor.Potential.Value);
            Assert.True(xdk.ElectricCurrentSensor.IsAttached);
            Assert.Equal(new[] { false, true, false }, xdk.Leds);
            Assert.Equal(new[] { false, true }, xdk.Buttons);

            XdkParser.Parse(xdk, CharacteristicType.IsReadingBatteryStatus, new byte[] { 87 });
            Assert.Equal(87, xdk.BatteryStatus.Value);
        }

        [Fact]
        public void ScdFlagsRatesAndFreeMemoryFollowTheConfigurationItSent()
        {
            var scd = new SCD();
            var configuration = new byte[SCD.SteConfigLength];
            configuration[4] = 0x05;
            configuration[5] = 0x13;
            configuration[30] = 0x0A;
            // Free memory occupies bytes 26 to 29 of the configuration block, directly before byte
            // 30 set above.
            BitConverter.GetBytes(700000u).CopyTo(configuration, 26);
            XdkParser.Parse(scd, CharacteristicType.IsReadingSteConfigParameters, configuration);
            Assert.Equal(new[] { true, false, true, false }, new[] { scd.IsAcceleroMeterSelected, scd.IsMagnetoMeterSelected, scd.IsLightSelected, scd.IsTemperatureSelected });
            Assert.Equal(new[] { false, true, false, true }, new[] { scd.IsAcceleroMeterLogEnabled, scd.IsMagnetoMeterLogEnabled, scd.IsLightLogEnabled, scd.IsTemperatureLogEnabled });
            Assert.Equal(AccelerometerOdr.A3200Hz, scd.OutputDataRate.AcceleroMeterDataRate);
            Assert.Equal(LightSensorOdr.L800Ms, scd.OutputDataRate.LightSensorDataRate);
            Assert.Equal(700000u, scd.AvailableMemory);
            // Clearing byte 4 in the outgoing write buffer leaves the selection flag true, so the
            // flags are read from the parsed configuration and not from that buffer.
            scd.SteConfigDatatoWrite[4] = 0;
            Assert.True(scd.IsAcceleroMeterSelected);

            XdkParser.Parse(scd, CharacteristicType.IsReadingGenericCommands, new byte[] { 4, 1 });
            Assert.True(scd.IsLogging);

            // 25 bytes in this order: seven shorts for the accelerometer means and variances, then
            // temperature (-512 / 100 = -5.12 °C). Next come a uint for lux (1500 / 1000 = 1.5)
            // and three magnetometer shorts. A final byte of 1 marks the accelerometer threshold
            // as violated.
            var results = Int16s(-100, 200, 1000, 30, 60, 15, -512).Concat(BitConverter.GetBytes(1500u)).Concat(Int16s(1, 2, 3)).Concat(new byte[] { 1 }).ToArray();
            XdkParser.Parse(scd, CharacteristicType.IsReadingSteResults, results);
            Assert.Equal(1000, scd.AccelerometerSensor.ZAxisMean.Value);
            Assert.Equal(15, scd.AccelerometerSensor.ZAxisVariance.Value);
            Assert.Equal(-5.12f, scd.TemperatureSensor.Celsius.Value, 3);
            Assert.Equal(1.5f, scd.LightSensor.Lux.Value, 3);
            Assert.Equal(3, scd.MagnetometerSensor.ZAxis.Value);
            Assert.True(scd.ThresholdViolations.IsAccelerometerViolated);
        }
    }
}
