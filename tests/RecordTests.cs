/*
 * Drives the live-record controller through start, stop, mailing and a Bluetooth drop, checking
 * the saved XML recording and the CSV that mailing derives from the newest one.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class RecordTests
    {
        [Fact]
        public void RecordingIsSavedOnStopOrDisconnectAndMailConvertsTheNewestToCsv()
        {
            using (var app = new App("SCD").Connect())
            {
                // With no recording yet, mailing fails with a toast instead of opening a message.
                Assert.Contains("Toast: Could not find csv file", app.Run("LiveRecordController.SendMail", "show"));

                var culture = CultureInfo.CurrentCulture;
                // Recording starts under a culture that writes decimal commas, and the later count
                // of exactly ten commas per CSV line shows that no value added a separator. The
                // previous culture is restored right after so later steps and tests are
                // unaffected.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var recording = app.Run("LiveRecordController.OnClickStartStopRecord RecordButton", "frames 10", "show");
                CultureInfo.CurrentCulture = culture;
                Assert.Contains("StopRecordImage/Text: Stop recording", recording);
                app.Run("LiveRecordController.OnClickStartStopRecord RecordButton");
                var xml = Directory.GetFiles(app.Data, "SCD_Rec_SCD_Board_*_UTC.xml").Single();
                Assert.Contains("Toast: xml log file saved at " + xml, app.Screen);
                var samples = XDocument.Load(xml).Root.Elements("ScdSensorData").ToList();
                Assert.True(samples.Count >= 10);
                Assert.All(samples, s => Assert.NotEqual("nil", s.Element("AccelerometerVarianceX").Value));

                // The CSV sits beside the XML under the same name and holds one header line plus
                // one line per sample.
                var csv = Path.ChangeExtension(xml, ".csv");
                Assert.Contains("Mail: new message with attachment " + csv, app.Run("LiveRecordController.SendMail"));
                var lines = File.ReadAllLines(csv);
                Assert.Equal("Timestamp,AccelerometerX,AccelerometerY,AccelerometerZ,AccelerometerVarianceX,AccelerometerVarianceY,AccelerometerVarianceZ,Light,Temperature,Magnetometer,", lines[0]);
                Assert.Equal(samples.Count + 1, lines.Length);
                Assert.All(lines, l => Assert.Equal(10, l.Count(c => c == ',')));

                // Deleting the first file lets Single below prove a new XML was written when
                // Bluetooth went off mid-recording.
                File.Delete(xml);
                app.Run("LiveRecordController.OnClickStartStopRecord RecordButton", "bluetooth off");
                Assert.Contains("RecordButton/StartRecordImage: Start recording", app.Screen);
                Assert.Single(Directory.GetFiles(app.Data, "*.xml"));
            }
        }
    }
}
