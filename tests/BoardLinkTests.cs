/*
 * Drives the app through the player with a simulated board, one App per test, and checks
 * connecting, cancelling, renaming, SCD sensor switches, the log screen and log download against
 * both the printed screen and the board object in BluetoothLePlugin.Board. Each test types player
 * commands with App.Run, which returns only what those lines printed, and reads the whole screen
 * with App.Screen, which runs "show". BluetoothLePlugin.Board is static, and App's assembly
 * attribute makes the tests run one at a time.
 */
using System.IO;
using System.Linq;
using Assets.Model;
using Assets.Plugins.Android;
using Assets.Presentation.Controllers;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BoardLinkTests
    {
        /// <summary>
        /// Runs once per board kind; the second argument is the model type that app.Device must
        /// have once connected.
        /// </summary>
        [Theory]
        [InlineData("Xdk", typeof(Xdk))]
        [InlineData("SCD", typeof(SCD))]
        public void ConnectsToTheBoardInRangeAndHandsItsModelOn(string board, System.Type model)
        {
            using (var app = new App(board))
            {
                // These are App.Connect's lines without its "frames 20", so the device is still
                // connecting and its state and message can be checked before any frame runs.
                app.Run("set Scrollbar Vertical 0", "EulaController.OnAcceptButtonClick");
                Assert.Equal(BluetoothLeDeviceState.Connecting, app.Device.BluetoothState);
                Assert.Contains("Connecting to the board", app.Screen);

                // The same twenty frames App.Connect runs are enough to reach the Notifying state.
                app.Run("frames 20");
                Assert.IsType(model, app.Device);
                Assert.Equal(BluetoothLePlugin.Board.Name, app.Device.DisplayName);
                Assert.Equal(BluetoothLeDeviceState.Notifying, app.Device.BluetoothState);
                // The mode check applies to SCD boards only, comparing the board's stored mode
                // with the enum value cast to int.
                if (app.Device is SCD)
                {
                    Assert.Equal((int)ModeSelection.ShortTemExperiment, BluetoothLePlugin.Board.Mode);
                }
                // Once connected, the connect dialog is closed, and the log and live-record
                // controllers hold the very same device instance.
                Assert.False(app.Get<ConnectController>().IsEnabled);
                Assert.Same(app.Device, app.Get<LogController>().BluetoothDevice);
                Assert.Same(app.Device, app.Get<LiveRecordController>().Device);
            }
        }

        [Fact]
        public void CancellingWhileConnectingStopsTheConnection()
        {
            using (var app = new App("Xdk"))
            {
                // The connect button is pressed while the connection the EULA started is still
                // pending, and thirty frames, more than Connect's twenty, pass after it.
                app.Run("set Scrollbar Vertical 0", "EulaController.OnAcceptButtonClick", "ConnectController.OnConnectButtonClick", "frames 30");
                Assert.Equal(BluetoothLeDeviceState.Unknown, app.Device.BluetoothState);
                Assert.False(app.Get<ConnectController>().IsEnabled);
                // The Z-axis reading staying at zero shows that no sensor values were taken in
                // after the cancel.
                Assert.Equal(0, ((Xdk)app.Device).AccelerometerSensor.ZAxis.Value);
            }
        }

        [Fact]
        public void RenameSendsTheNewNameToTheBoardAndClearsTheField()
        {
            using (var app = new App("Xdk").Connect())
            {
                app.Run("DeviceRenameController.OnShowRenameDialog");
                // With the name field empty the rename button cannot be pressed, and the player
                // prints this refusal instead of calling the handler.
                Assert.Contains("RenameBtn can't be pressed now.", app.Run("DeviceRenameController.OnRenameButtonClick"));
                // The set command keeps the space, so the whole "XDK lab" reaches the board, the
                // device name and then an emptied field.
                app.Run("set NewNameField XDK lab", "DeviceRenameController.OnRenameButtonClick");
                Assert.Equal("XDK lab", BluetoothLePlugin.Board.Name);
                Assert.Equal("XDK lab", app.Device.DisplayName);
                Assert.Equal(string.Empty, GameObject.Find("NewNameField").GetComponent<InputField>().text);
                Assert.False(app.Get<DeviceRenameController>().IsEnabled);
            }
        }

        [Fact]
        public void ScdSensorSwitchFlipsItsBitOnTheBoardUnlessADialogIsOnTopOrTheBoardLogs()
        {
            using (var app = new App("SCD").Connect())
            {
                // Switch 1 is checked through byte 4 of the board configuration, and the light
                // flag on the model goes false with it.
                app.Run("SCDSensorsController.ToggleSensor 1");
                Assert.Equal(0x0B, BluetoothLePlugin.Board.Configuration[4]);
                Assert.False(((SCD)app.Device).IsLightSelected);
                Assert.Equal(BluetoothLeDeviceState.Notifying, app.Device.BluetoothState);

                // With the log screen on top, the same toggle must leave byte 4 as it was.
                app.Run("LogController.OnShowLogScreen", "SCDSensorsController.ToggleSensor 1");
                Assert.Equal(0x0B, BluetoothLePlugin.Board.Configuration[4]);

                // Starts logging from the log dialog and closes it, so only the logging state can
                // block the next toggle; byte 4 is read after the start.
                app.Run("set TemperatureSelection On", "LogController.OnLogButtonClick LogButton", "LogController.OnStartLogWarningOkClick", "LogController.Close");
                var logging = BluetoothLePlugin.Board.Configuration[4];
                Assert.Contains("Toast: Sensors can not be updated while logging", app.Run("SCDSensorsController.ToggleSensor 2", "show"));
                Assert.Equal(logging, BluetoothLePlugin.Board.Configuration[4]);
            }
        }

        [Fact]
        public void LogScreenShowsTheBoardsConfigurationThenStartsStopsAndErasesTheLog()
        {
            using (var app = new App("SCD"))
            {
                // Board is the simulated board; its configuration is written before connecting, so
                // the log dialog opens with these bytes.
                var board = BluetoothLePlugin.Board;
                board.Configuration[30] = 0x0D;
                board.Configuration[5] = 0x13;
                // The selections asserted below are what the dialog shows for the bytes set above.
                app.Connect().Run("LogController.OnShowLogScreen");
                var screen = app.Screen;
                Assert.Contains("LogDialog/TemperatureSelection: On", screen);
                Assert.Contains("LogDialog/MagnetometerSelection: Off", screen);
                Assert.Contains("LogDialog/LightSelection: 800 ms (120 lux)", screen);
                Assert.Contains("LogDialog/AccelerometerSelection: 3.2 kHz", screen);
                Assert.Contains("3.2 kHz and 6.4 kHz for accelerometer are experimental", screen);
                // The experimental accelerometer rate also turns the warning panel orange.
                Assert.Equal((Color)Constants.WarningBackgroundOrange, GameObject.Find("ColoredWarningPanel").GetComponent<Image>().color);

                // Each press of the log button opens a warning panel that the matching OK handler
                // confirms; the button then cycles from start to stop to erase, as its label
                // checks show.
                app.Run("set AccelerometerSelection 400 Hz", "set LightSelection Off", "LogController.OnLogButtonClick LogButton", "LogController.OnStartLogWarningOkClick");
                Assert.True(board.IsLogging);
                Assert.Equal(new byte[] { 0x09, 0x00 }, board.Configuration.Skip(4).Take(2));
                Assert.Equal(0x09, board.Configuration[30]);
                Assert.Contains("ColoredWarningPanel/WarningText: Device is logging...", app.Screen);

                app.Run("LogController.OnLogButtonClick LogButton", "LogController.OnStopLogWarningOkClick");
                Assert.False(board.IsLogging);
                Assert.Contains("LogButton/Text: Erase", app.Screen);
                // The erase confirmation takes "true" as its argument; afterwards the board log is
                // empty and the warning text is gone.
                app.Run("LogController.OnLogButtonClick LogButton", "LogController.OnEraseWarningButtonOkClick true");
                Assert.Empty(board.Log);
                screen = app.Screen;
                Assert.Contains("LogButton/Text: Start logging", screen);
                Assert.DoesNotContain("WarningText", screen);
            }
        }

        [Fact]
        public void LogScreenAsksForAConnectionBeforeOneAndAfterItClosesOnDisconnect()
        {
            using (var app = new App("SCD"))
            {
                // "show" runs in the same Run call, so the toast is part of the returned text.
                Assert.Contains("Toast: Please connect to a device first.", app.Run("LogController.OnShowLogScreen", "show"));
                // Bluetooth goes off while the start-log warning is open; transform.Find is used
                // for the panel because it finds inactive children too.
                app.Connect().Run("LogController.OnShowLogScreen", "LogController.OnLogButtonClick LogButton", "bluetooth off");
                Assert.False(app.Get<LogController>().IsEnabled);
                Assert.False(GameObject.Find("LogDialog").transform.Find("StartLogWarningPanel").gameObject.activeSelf);
                Assert.Contains("Toast: Please connect to a device first.", app.Run("LogController.OnShowLogScreen", "show"));
                Assert.False(app.Get<LogController>().IsEnabled);
            }
        }

        [Fact]
        public void DownloadShowsProgressSavesTheLogAndMailsItAsCsv()
        {
            using (var app = new App("SCD").Connect())
            {
                // Logs for 100 frames with temperature and magnetometer on, stops the log, then
                // presses download.
                app.Run("LogController.OnShowLogScreen", "set TemperatureSelection On", "set MagnetometerSelection On", "LogController.OnLogButtonClick LogButton",
                    "LogController.OnStartLogWarningOkClick", "frames 100", "LogController.OnLogButtonClick LogButton",
                    "LogController.OnStopLogWarningOkClick", "LogController.OnDownloadButtonClick");
                // The download is started directly, and two frames in, the progress bar's scale is
                // already above zero.
                app.Get<LogController>().StartDownloadOfLogData();
                EngineLoop.RunFrame();
                EngineLoop.RunFrame();
                Assert.True(GameObject.Find("ProgressValueImage").transform.localScale.x > 0);

                // Ten more frames finish the transfer, remove the progress panel and print the
                // mail line.
                var printed = app.Run("frames 10");
                Assert.Null(GameObject.Find("ProgressbarPanel"));
                // Single fails unless exactly one log file matches the name pattern; the bin file
                // holds one line per packet.
                var bin = Directory.GetFiles(app.Data, "SCD_Log_SCD_Board_*_UTC.bin").Single();
                Assert.Equal(((SCD)app.Device).LogFileTransfer.NumberOfPackets, File.ReadAllLines(bin).Length);
                var csv = File.ReadAllLines(Path.ChangeExtension(bin, ".csv"));
                Assert.Contains("Mail: new message with attachment " + Path.ChangeExtension(bin, ".csv"), printed);
                // The csv's closing count of temperature packets must equal its number of
                // Temperature rows.
                Assert.Contains("Total temperature sensor packet count: " + csv.Count(l => l.StartsWith("Temperature,")), csv);
                Assert.True(csv.Count(l => l.StartsWith("Magnetometer,")) >= 9);
            }
        }

        [Fact]
        public void DownloadOfAnEmptyLogIsToastedAsAnError()
        {
            using (var app = new App("SCD").Connect())
            {
                // With no log recorded, the download button cannot be pressed; starting the
                // download directly then toasts an error and writes no bin file.
                Assert.Contains("DownloadButton can't be pressed now.", app.Run("LogController.OnShowLogScreen", "LogController.OnDownloadButtonClick"));
                Assert.Contains("Toast: Error while downloading", app.Run("LogController.StartDownloadOfLogData", "show"));
                Assert.Empty(Directory.GetFiles(app.Data, "*.bin"));
            }
        }
    }
}
