/*
 * Drives the chart screen of a connected Xdk or SCD board through player commands and reads the
 * chart back from the scene by object name: which series selections are enabled, the numbers on
 * the time axis and how many line pieces are enabled. Tests select series, start, stop and reset
 * the chart, and send drag and two-finger touches, then compare these readings before and after.
 * Some tests sleep in real time before running frames, so the chart has a span of time to show.
 */
using System.Linq;
using System.Threading;
using Assets.Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ChartTests
    {
        /// <summary>
        /// A series counts as charted when the Image on its "ChartSelection" object is enabled.
        /// </summary>
        private static bool Charted(string series)
        {
            return GameObject.Find(series + "ChartSelection").GetComponent<Image>().enabled;
        }

        private static float[] TimeAxis()
        {
            // Parses the text of every HLabel child of Grid in child order; the tests take First
            // and Last as the ends of the time axis, and float.Parse throws on a label that is not
            // a number.
            return GameObject.Find("Grid").transform.Cast<Transform>().Where(t => t.name == "HLabel").Select(l => float.Parse(l.GetComponent<Text>().text)).ToArray();
        }

        private static int Lines()
        {
            // Subtracts one from the number of enabled Line children of Chart; the tests treat 0
            // as no plotted data.
            return GameObject.Find("Chart").transform.Cast<Transform>().Count(t => t.name == "Line" && t.GetComponent<Image>().enabled) - 1;
        }

        [Fact]
        public void ChartPlotsASelectedSensorWithLabelsAndUnitsUntilItIsToggledOff()
        {
            using (var app = new App("Xdk").Connect())
            {
                // No printed line from selecting None and then Light, or from the frames, may
                // contain "Error".
                Assert.DoesNotContain("Error", app.Run("ChartController.Show", "ChartController.ToggleSensor None", "ChartController.ToggleSensor Light", "frames 20"));
                var screen = app.Screen;
                Assert.Contains("Chart/LightHeaderText: Light", screen);
                // The value text gives 0, 188000 and the device's current lux reading, separated
                // by bars.
                Assert.Contains("Chart/LightValueText: 0 lx | 188000 lx | " + ((Xdk)app.Device).LightSensor.Lux.Value + " lx", screen);
                Assert.Contains("Grid/vUnit: (lx)", screen);
                Assert.Contains("Grid/hUnit: Time (s)", screen);
                Assert.True(Lines() > 5);

                app.Run("ChartController.ToggleSensor Light");
                Assert.False(Charted("Light"));
                Assert.DoesNotContain("LightHeaderText", app.Screen);
                Assert.Equal(0, Lines());
            }
        }

        [Fact]
        public void PausedChartTakesNoPointsAndADragMovesTheView()
        {
            using (var app = new App("Xdk").Connect())
            {
                // The chart is stopped before any frame runs, so twenty frames later the line
                // count must not have changed.
                app.Run("ChartController.Show", "ChartController.ToggleSensor Temperature", "ChartController.OnStop");
                var lines = Lines();
                Assert.Contains("ButtonPlay/Text: Start chart", app.Run("frames 20", "show"));
                Assert.Equal(lines, Lines());
                app.Run("ChartController.OnStart", "frames 20");
                Assert.True(Lines() > lines);

                var start = TimeAxis().First();
                // A drag from x 900 to x 500 is leftwards, and the first time label must grow, so
                // the view moves later in time.
                app.Run("touch 900 400", "touch 500 400", "release");
                Assert.True(TimeAxis().First() > start);
                // While stopped, a leftward drag of 5900 pixels moves the view past all data,
                // leaving no lines; OnReset then brings lines back with an axis starting below 1
                // s.
                app.Run("ChartController.OnStop", "touch 1900 400", "touch -4000 400", "release");
                Assert.Equal(0, Lines());
                app.Run("ChartController.OnReset");
                Assert.True(Lines() > 0);
                Assert.True(TimeAxis().First() < 1);
            }
        }

        [Fact]
        public void StartOnARunningChartKeepsTheTimeGoingOn()
        {
            using (var app = new App("Xdk").Connect())
            {
                app.Run("ChartController.Show", "ChartController.ToggleSensor Temperature");
                // Time passes before the chart is started twice in a row, and the first time label
                // must still be zero or more.
                Thread.Sleep(300);
                app.Run("ChartController.OnStart", "ChartController.OnStart", "frames 10");
                Assert.True(TimeAxis().First() >= 0);
            }
        }

        [Fact]
        public void PinchingTheFingersTwiceAsFarApartHalvesTheTimeAxisAboutTheirCentre()
        {
            using (var app = new App("Xdk").Connect())
            {
                app.Run("ChartController.Show", "ChartController.ToggleSensor Temperature");
                // 1.5 s of real time gives the axis a span that can be zoomed.
                Thread.Sleep(1500);
                app.Run("frames 20", "ChartController.OnStop");
                var before = TimeAxis();
                // The fingers start 200 px apart about x 960 and end 400 px apart about the same
                // x, so labels from 0 to 2 should become 0.5 to 1.5: half the span, with the same
                // sum of ends, within 0.03.
                app.Run("touch 860 400 1060 400", "touch 760 400 1160 400", "release");
                var after = TimeAxis();
                Assert.Equal((before.Last() - before.First()) / 2, after.Last() - after.First(), 0.03);
                Assert.Equal(before.First() + before.Last(), after.First() + after.Last(), 0.03);
            }
        }

        [Fact]
        public void EnableSensorKeepsAnEnabledSeriesAndDisableSensorRemovesIt()
        {
            using (var app = new App("Xdk").Connect())
            {
                // Enabling twice, then disabling twice, checks that a repeated call changes
                // nothing.
                app.Run("ChartController.Show", "ChartController.EnableSensor Light", "ChartController.EnableSensor Light");
                Assert.True(Charted("Light"));
                app.Run("ChartController.DisableSensor Light", "ChartController.DisableSensor Light");
                Assert.False(Charted("Light"));
            }
        }

        [Fact]
        public void DeselectedAccelerometerAndGyroLeaveTheChart()
        {
            // The six series that the accelerometer selection adds to the SCD chart.
            var accelerometer = new[] { "AccelerometerX", "AccelerometerY", "AccelerometerZ", "AccelerometerVarianceX", "AccelerometerVarianceY", "AccelerometerVarianceZ" };
            using (var app = new App("SCD").Connect())
            {
                app.Run("ChartController.Show", "ChartController.ToggleSensor Accelerometer");
                Assert.All(accelerometer, s => Assert.True(Charted(s)));
                // Flipping SCD switch 3 must take all six accelerometer series off the chart.
                app.Run("SCDSensorsController.ToggleSensor 3");
                Assert.All(accelerometer, s => Assert.False(Charted(s)));
            }
            using (var app = new App("Xdk").Connect())
            {
                app.Run("ChartController.Show", "ChartController.ToggleSensor Gyro");
                ((Xdk)app.Device).IsGyroScopeSelected = false;
                app.Run("frames 1");
                Assert.All(new[] { "GyroX", "GyroY", "GyroZ" }, s => Assert.False(Charted(s)));
            }
        }
    }
}
