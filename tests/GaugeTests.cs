/*
 * Connects the app to a simulated board and checks that each named gauge shows the value held on
 * the device model, formatted with its unit. The Xdk test also runs frames so a changed light
 * reading reaches its gauge. The SCD test sets a board configuration byte before connecting. It
 * then checks the red threshold colour, and the disabled colour after a sensor toggle. Every gauge
 * is found by its scene object name, so renaming an object in the scene breaks these tests.
 */
using Assets.Model;
using Assets.Plugins.Android;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GaugeTests
    {
        /// <summary>
        /// Returns the text of the first Text component under the named object. GameObject.Find
        /// returns null for a missing or inactive object, so a wrong name fails with a
        /// NullReferenceException rather than an assertion message.
        /// </summary>
        private static string Shown(string name)
        {
            return GameObject.Find(name).GetComponentInChildren<Text>().text;
        }

        [Fact]
        public void XdkGaugesShowTheBoardsReadings()
        {
            using (var app = new App("Xdk").Connect())
            {
                var xdk = (Xdk)app.Device;
                Assert.Equal(string.Format("{0}, {1}, {2}", xdk.AccelerometerSensor.XAxis.Value, xdk.AccelerometerSensor.YAxis.Value, xdk.AccelerometerSensor.ZAxis.Value), Shown("AccelerometerGauge"));
                Assert.Equal(string.Format("{0}, {1}, {2}", xdk.GyroSensor.XAxis.Value, xdk.GyroSensor.YAxis.Value, xdk.GyroSensor.ZAxis.Value), Shown("GyroText"));
                Assert.Equal(xdk.Orientation.ToString(), Shown("PositionValueLabel"));
                Assert.Equal(string.Format("{0:F0} lx", xdk.LightSensor.Lux.Value), Shown("LightGauge"));
                Assert.Equal(xdk.Environment.Humidity.Value + " %", Shown("HygrometerGauge"));
                Assert.Equal(string.Format("{0:F2} °C", xdk.Environment.Temperature.Value), Shown("ThermometerGauge"));
                Assert.Equal(xdk.Environment.Pressure.Value + " hPa", Shown("ManometerGauge"));
                // Potential is divided by 100 and shown with N2, so a potential of 1234 reads as
                // 12.34 mA, with the current culture's separators.
                Assert.Equal(string.Format("{0:N2} mA", xdk.ElectricCurrentSensor.Potential.Value / 100.0), Shown("ElectricCurrentGauge"));
                Assert.Equal(xdk.BatteryStatus.Value + "%", Shown("BatteryStatusGauge"));
                Assert.Equal("battery_icon_3", GameObject.Find("BatteryStatusGauge").GetComponent<Image>().sprite.name);
                Assert.Equal(xdk.Leds[1] ? "on" : "off", Shown("Led1"));
                Assert.Equal(xdk.Buttons[0] ? "pressed" : "released", Shown("Button1"));
                // A non-zero Z reading shows the board delivered data, so the equality checks
                // above are not just comparing defaults.
                Assert.NotEqual(0, xdk.AccelerometerSensor.ZAxis.Value);

                var light = xdk.LightSensor.Lux.Value;
                // Twenty frames let the simulated light reading change, and the gauge must then
                // show the new value rather than the one read at connect.
                app.Run("frames 20");
                Assert.NotEqual(light, xdk.LightSensor.Lux.Value);
                Assert.Equal(string.Format("{0:F0} lx", xdk.LightSensor.Lux.Value), Shown("LightGauge"));
            }
        }

        [Fact]
        public void ScdGaugesShowMeanAndVarianceInRedOnAThresholdViolation()
        {
            using (var app = new App("SCD"))
            {
                // The board configuration is changed after the app starts but before Connect,
                // which is why this test connects separately instead of chaining Connect onto the
                // constructor.
                BluetoothLePlugin.Board.Configuration[6] = 1;
                var scd = (SCD)app.Connect().Device;
                var accelerometer = scd.AccelerometerSensor;
                Assert.Equal(string.Format("{0}, {1}, {2}, {3}, {4}, {5}", accelerometer.XAxisMean.Value, accelerometer.YAxisMean.Value, accelerometer.ZAxisMean.Value,
                    accelerometer.XAxisVariance.Value, accelerometer.YAxisVariance.Value, accelerometer.ZAxisVariance.Value), Shown("AccelerometerGauge"));
                Assert.True(scd.ThresholdViolations.IsAccelerometerViolated);
                Assert.Equal((Color)Constants.ChartColorIxdalinRed, GameObject.Find("AccelerometerGauge").GetComponentInChildren<Text>().color);
                Assert.Equal(string.Format("{0:F0} lx", scd.LightSensor.Lux.Value), Shown("LightGauge"));
                Assert.Equal(string.Format("{0:F2} °C", scd.TemperatureSensor.Celsius.Value), Shown("ThermometerGauge"));
                Assert.NotEqual("0 µT", Shown("MagnetometerGauge"));
                Assert.Equal(string.Empty, Shown("BatteryStatusGauge"));
                Assert.Equal("battery_icon_0", GameObject.Find("BatteryStatusGauge").GetComponent<Image>().sprite.name);

                // Toggling sensor 3 and waiting five frames is expected to clear the accelerometer
                // violation and draw its gauge text in the disabled colour.
                app.Run("SCDSensorsController.ToggleSensor 3", "frames 5");
                Assert.False(scd.ThresholdViolations.IsAccelerometerViolated);
                Assert.Equal((Color)Constants.DisabledColor, GameObject.Find("AccelerometerGauge").GetComponentInChildren<Text>().color);
            }
        }
    }
}
