/*
 * Records live readings from a connected sensor device into an in-memory XML log while recording
 * is on, saves that log to a file when recording stops, and can later turn the newest log into a
 * CSV file and hand it to the device handler for mailing. StartRecording creates the XML document,
 * UpdateLiveSensorLogData adds one sample per call, and StopRecording attaches and saves it. These
 * share the fields _logDocument, _rootElement and _logFileName, so the three must run in that
 * order. SendMail finds files by a name prefix built from the device type and DisplayName, which
 * matches the names StartRecording gives them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Core;
using Assets.Model;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Xml.Serialization;

public class LiveRecordController : MonoBehaviour
{
    /// <summary>
    /// Handler that receives the final CSV path in SendMail.
    /// </summary>
    public BluetoothLeMessageHandler DeviceHandler;
    /// <summary>
    /// True between StartRecording and StopRecording; it gates sampling in UpdateLiveSensorLogData
    /// and the disconnect check in Update.
    /// </summary>
    private bool mIsRecording;

    public BluetoothLeDevice Device; //Device can be XDK or SCD

    [SerializeField]
    private GameObject mStartRecordImage;
    [SerializeField]
    private GameObject mStopRecordImage;
    [SerializeField]
    private GameObject RecordConfirmationPanel;
    [SerializeField]
    private GameObject BackgroundBlurPanel;

    // XML Logging parameters
    private XmlDocument _logDocument;
    /// <summary>
    /// Root "Sensorlog" element that collects one child per sample. It is attached to _logDocument
    /// only in StopRecording, just before saving.
    /// </summary>
    private XmlElement _rootElement;
    /// <summary>
    /// File name chosen in StartRecording and reused by StopRecording, so the save goes to the name
    /// fixed when recording began.
    /// </summary>
    private string _logFileName;

    void Start()
    {
       
    }

    void Update()
    {
        // Checked every frame so a recording whose device drops is saved instead of left open.
        // StopRecording clears mIsRecording, so this fires once.
        if (mIsRecording && (Device.BluetoothState == BluetoothLeDeviceState.Disconnected))
        {
            StopRecording();
        }
    }

    /// <summary>
    /// Toggles on mIsRecording. The button argument is not read, so the images are switched through
    /// UpdateRecordButtonImage instead.
    /// </summary>
    public void OnClickStartStopRecord(Button recordButton)
    {
        if(!mIsRecording)
        {
            StartRecording();
        }
        else
        {
            StopRecording();
        }                             
    }     

    /// <summary>
    /// Confirm and cancel both just hide the confirmation and blur panels.
    /// </summary>
    public void OnConfirmRecordClick()
    {
        ShowMessageBox(false);
    }

    public void OnCancelRecordClick()
    {
        ShowMessageBox(false);
    }

    /// <summary>
    /// Builds one sample from the device's current sensor values and appends it to the log, but
    /// only while recording. Each reading is written with the invariant culture, and any sensor
    /// that is not selected is written as "nil". If Device is neither Xdk nor SCD, only the
    /// timestamp is set.
    /// </summary>
    public void UpdateLiveSensorLogData()
    {
        if(mIsRecording)
        {
            ScdSensorData data = new ScdSensorData();

            // Set time stamp in UTC
            data.Timestamp = DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + " UTC";
            // Xdk devices report plain axis values and no variances, so the variance fields stay
            // null for them.
            if (Device is Xdk)
            {
                Xdk device = Device as Xdk;
                if (device.IsAcceleroMeterSelected)
                {
                    data.AccelerometerX = device.AccelerometerSensor.XAxis.Value.ToString(CultureInfo.InvariantCulture);
                    data.AccelerometerY = device.AccelerometerSensor.YAxis.Value.ToString(CultureInfo.InvariantCulture);
                    data.AccelerometerZ = device.AccelerometerSensor.ZAxis.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // Chained assignment sets all three axes to "nil".
                    data.AccelerometerZ = data.AccelerometerY = data.AccelerometerX = "nil";
                }

                // On Xdk one environment flag controls both temperature and light.
                if (device.IsEnvironmentSelected)
                {
                    data.Temperature = device.Environment.Temperature.Value.ToString(CultureInfo.InvariantCulture);
                    data.Light = device.LightSensor.Lux.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    data.Temperature = "nil";
                    data.Light = "nil";
                }

                if (device.IsMagnetoMeterSelected)
                {
                    // Only the length of the magnetometer vector is logged; for example, axes (3,
                    // 4, 0) give "5".
                    data.Magnetometer = new Vector3(device.MagnetometerSensor.XAxis.Value, device.MagnetometerSensor.YAxis.Value, device.MagnetometerSensor.ZAxis.Value).magnitude.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    data.Magnetometer = "nil";
                }
            }
            else if (Device is SCD)
            {
                SCD device = Device as SCD;

                if (device.IsAcceleroMeterSelected)
                {
                    // SCD reports a mean per axis, which goes into the same AccelerometerX/Y/Z
                    // fields that Xdk uses.
                    data.AccelerometerX = device.AccelerometerSensor.XAxisMean.Value.ToString(CultureInfo.InvariantCulture);
                    data.AccelerometerY = device.AccelerometerSensor.YAxisMean.Value.ToString(CultureInfo.InvariantCulture);
                    data.AccelerometerZ = device.AccelerometerSensor.ZAxisMean.Value.ToString(CultureInfo.InvariantCulture);

                    // Per-axis variances exist only for SCD and become extra CSV columns later.
                    data.AccelerometerVarianceX = device.AccelerometerSensor.XAxisVariance.Value.ToString(CultureInfo.InvariantCulture);
                    data.AccelerometerVarianceY = device.AccelerometerSensor.YAxisVariance.Value.ToString(CultureInfo.InvariantCulture);
                    data.AccelerometerVarianceZ = device.AccelerometerSensor.ZAxisVariance.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // The chained assignment marks all six accelerometer fields "nil" at once.
                    data.AccelerometerX = data.AccelerometerY = data.AccelerometerZ
                        = data.AccelerometerVarianceX = data.AccelerometerVarianceY = data.AccelerometerVarianceZ = "nil";
                }

                if (device.IsTemperatureSelected)
                {
                    data.Temperature = device.TemperatureSensor.Celsius.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    data.Temperature = "nil";
                }

                if (device.IsLightSelected)
                {
                    data.Light = device.LightSensor.Lux.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    data.Light = "nil";
                }

                if (device.IsMagnetoMeterSelected)
                {
                    data.Magnetometer = new Vector3(device.MagnetometerSensor.XAxis.Value, device.MagnetometerSensor.YAxis.Value, device.MagnetometerSensor.ZAxis.Value).magnitude.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    data.Magnetometer = "nil";
                }
            }

            // Appends the sample under _rootElement, which StartRecording must already have
            // created.
            AddSensorDataToXmlElement(data);
        }
    }

    #region Helper methods

    private void StartRecording()
    {
        mIsRecording = true;
        UpdateRecordButtonImage(true);

        // A new document per recording, so samples from an earlier recording never end up in this
        // file.
        _logDocument = new XmlDocument();
        // The name follows the pattern CISS_Rec_ or SCD_Rec_, then DisplayName, then the UTC start
        // time as yyyyMMdd_HHmmss, then "_UTC.xml". SendMail and GetLatestCSV search on this
        // prefix.
        _logFileName = (Device is Xdk ? "CISS_Rec_" : "SCD_Rec_") + Device.DisplayName + "_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_UTC.xml";
        // The root is created but not appended yet; samples accumulate under it in memory until
        // StopRecording.
        _rootElement = _logDocument.CreateElement("Sensorlog");
    }

    private void StopRecording()
    {
        UpdateRecordButtonImage(false);
        mIsRecording = false;
        // Attaching the root here is what makes the collected samples part of the saved document.
        _logDocument.AppendChild(_rootElement);

        // Saved under the app's persistent data folder, the same folder that SendMail later
        // searches.
        string path = Path.Combine(Application.persistentDataPath, _logFileName);
        _logDocument.Save(path);
        Assets.Utils.ToastMessage.ShowToast("xml log file saved at " + path, 5);
    }

    private void ShowMessageBox(bool show)
    {
        // The confirmation panel and the blur background are always shown or hidden together.
        RecordConfirmationPanel.SetActive(show);
        BackgroundBlurPanel.SetActive(show);
    }

    private void UpdateRecordButtonImage(bool isRecording)
    {
        // Exactly one of the start and stop images is active at a time.
        mStartRecordImage.SetActive(!isRecording);
        mStopRecordImage.SetActive(isRecording);
    }
    #endregion

    #region XML Logging

    private void AddSensorDataToXmlElement(ScdSensorData sensorData)
    {
        // The sample element is named after the ScdSensorData type, which is the item name the
        // list serializer expects in ConvertXmlToCsv.
        XmlElement node = _logDocument.CreateElement(typeof(ScdSensorData).Name);

        // Create common sensor nodes
        XmlElement timestampNode = _logDocument.CreateElement("Timestamp");
        timestampNode.InnerText = sensorData.Timestamp;

        XmlElement temperatureNode = _logDocument.CreateElement("Temperature");
        temperatureNode.InnerText = sensorData.Temperature;

        XmlElement lightNode = _logDocument.CreateElement("Light");
        lightNode.InnerText = sensorData.Light;

        XmlElement magnetometerNode = _logDocument.CreateElement("Magnetometer");
        magnetometerNode.InnerText = sensorData.Magnetometer;

        // Child order is timestamp, then the accelerometer fields, then temperature, light and
        // magnetometer.
        node.AppendChild(timestampNode);

        // Create child node for SCD and XDK
        if (Device is Xdk)
        {
            // For Xdk only the three axis values are written.
            XmlElement accelerometerXNode = _logDocument.CreateElement("AccelerometerX");
            accelerometerXNode.InnerText = sensorData.AccelerometerX;

            XmlElement accelerometerYNode = _logDocument.CreateElement("AccelerometerY");
            accelerometerYNode.InnerText = sensorData.AccelerometerY;

            XmlElement accelerometerZNode = _logDocument.CreateElement("AccelerometerZ");
            accelerometerZNode.InnerText = sensorData.AccelerometerZ;

            node.AppendChild(accelerometerXNode);
            node.AppendChild(accelerometerYNode);
            node.AppendChild(accelerometerZNode);
        }
        else if (Device is SCD)
        {
            // For SCD the three means are written first and then the three variances.
            XmlElement accelerometerXMeanNode = _logDocument.CreateElement("AccelerometerX");
            accelerometerXMeanNode.InnerText = sensorData.AccelerometerX;

            XmlElement accelerometerYMeanNode = _logDocument.CreateElement("AccelerometerY");
            accelerometerYMeanNode.InnerText = sensorData.AccelerometerY;

            XmlElement accelerometerZMeanNode = _logDocument.CreateElement("AccelerometerZ");
            accelerometerZMeanNode.InnerText = sensorData.AccelerometerZ;

            XmlElement accelerometerXVarianceNode = _logDocument.CreateElement("AccelerometerVarianceX");
            accelerometerXVarianceNode.InnerText = sensorData.AccelerometerVarianceX;

            XmlElement accelerometerYVarianceNode = _logDocument.CreateElement("AccelerometerVarianceY");
            accelerometerYVarianceNode.InnerText = sensorData.AccelerometerVarianceY;

            XmlElement accelerometerZVarianceNode = _logDocument.CreateElement("AccelerometerVarianceZ");
            accelerometerZVarianceNode.InnerText = sensorData.AccelerometerVarianceZ;

            node.AppendChild(accelerometerXMeanNode);
            node.AppendChild(accelerometerYMeanNode);
            node.AppendChild(accelerometerZMeanNode);
            node.AppendChild(accelerometerXVarianceNode);
            node.AppendChild(accelerometerYVarianceNode);
            node.AppendChild(accelerometerZVarianceNode);
        }

        // The common nodes are created before the branch but appended after it, so they come last
        // in each sample.
        node.AppendChild(temperatureNode);
        node.AppendChild(lightNode);
        node.AppendChild(magnetometerNode);

        // Adds the finished sample to the root, which stays in memory until StopRecording saves
        // it.
        _rootElement.AppendChild(node);
    }
    #endregion

    #region Mailer

    public void SendMail()
    {
        // Find the latest updated xml log file
        DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath);
        // The prefix is chosen the same way as in StartRecording: SCD gets SCD_Rec_ and any other
        // device gets CISS_Rec_, followed by the DisplayName.
        string fileWildCard = (Device is SCD ? "SCD_Rec_" : "CISS_Rec_") + Device.DisplayName + "*.xml";
        var messageFiles = directory.GetFiles(fileWildCard);

        if (messageFiles.Count() == 0)
        {
            Assets.Utils.ToastMessage.ShowToast("No xml logs available. Please record some data using record button to get latest logs.", 6);
        }
        else
        {
            // The newest XML log is picked by last write time.
            var latestUpdatedFile = messageFiles.OrderByDescending(a => a.LastWriteTime).First();

            // Convert the updated xml file to csv file
            var latestCsvUpdatedFile = GetLatestCSV(directory);

            // The XML is converted only when no CSV exists or the newest CSV is older than the
            // newest XML, so a CSV that is already current is reused.
            if (latestCsvUpdatedFile == null || (latestCsvUpdatedFile.LastWriteTime < latestUpdatedFile.LastWriteTime))
            {
                ConvertXmlToCsv(latestUpdatedFile.FullName);
            }

            Assets.Utils.ToastMessage.ShowToast("CSV log file is ready to be sent", 3);
        }

        // Searched again because the conversion above may have just created the file; if no XML
        // existed, an older CSV can still be sent.
        var latestCsvFile = GetLatestCSV(directory);
        if (latestCsvFile == null)
        {
            Assets.Utils.ToastMessage.ShowToast("Could not find csv file in app folder. Make sure you have not deleted them. Record data using record button", 10);
            return;
        }
        // Only the path is passed on; sending is left to DeviceHandler.
        DeviceHandler.SendMail(latestCsvFile.FullName);
    }

    private FileInfo GetLatestCSV(DirectoryInfo directoryToSearch)
    {
        FileInfo latestCsv = null;

        // Uses the same prefix rule as SendMail but with a .csv extension.
        var file_names = (Device is SCD ? "SCD_Rec_" : "CISS_Rec_") + Device.DisplayName + "*.csv";
        var messageFiles = directoryToSearch.GetFiles(file_names);

        // Returns the newest CSV by last write time, or null when none matches.
        if (messageFiles.Count() > 0)
            latestCsv = messageFiles.OrderByDescending(a => a.LastWriteTime).First();

        return latestCsv;
    }

    private void ConvertXmlToCsv(string xmlPath)
    {
        // Overrides the root name so the "Sensorlog" element that StopRecording saves can be read
        // back as a list.
        XmlRootAttribute xRoot = new XmlRootAttribute();
        xRoot.ElementName = "Sensorlog";
        xRoot.IsNullable = true;

        using (StreamReader reader = new StreamReader(xmlPath))
        {
            // Each ScdSensorData child under the root becomes one list item.
            List<ScdSensorData> convertedObject =
                (List<ScdSensorData>)new XmlSerializer(typeof(List<ScdSensorData>), xRoot).Deserialize(reader);

            List<string> csv = new List<string>();

            // Each header cell ends with a comma, so every line ends with a trailing comma, and
            // the data rows follow the same pattern.
            string headers = "Timestamp" + ',';
            if (Device is Xdk)
            {
                headers += "AccelerometerX" + ',' + "AccelerometerY" + ',' + "AccelerometerZ" + ',';
            }
            else if (Device is SCD)
            {
                headers += "AccelerometerX" + ',' + "AccelerometerY" + ',' + "AccelerometerZ" + ',' +
                    "AccelerometerVarianceX" + ',' + "AccelerometerVarianceY" + ',' + "AccelerometerVarianceZ" + ',';
            }

            // The order is Light, Temperature, Magnetometer, which matches the order of the row
            // cells below, not the order in the XML.
            string commonHeaders = "Light" + ',' + "Temperature" + ',' + "Magnetometer" + ',';
            csv.Add(headers + commonHeaders);

            foreach (ScdSensorData d in convertedObject)
            {
                // The same three axis cells are used for both device types.
                string accelerometerData = d.AccelerometerX + ',' + d.AccelerometerY + ',' + d.AccelerometerZ + ',';


                // The variance cells are added only for SCD, matching its extra header columns.
                if (Device is SCD)
                {
                    accelerometerData += d.AccelerometerVarianceX + ',' + d.AccelerometerVarianceY + ',' + d.AccelerometerVarianceZ + ',';
                }

                // Values are copied as stored, so "nil" for an unselected sensor passes straight
                // into the CSV.
                csv.Add(d.Timestamp + ',' +
                     accelerometerData +
                     d.Light + ',' +
                     d.Temperature + ',' +
                     d.Magnetometer + ',');
            }

            // The CSV takes the XML file's base name, so the two stay paired and the latest-file
            // comparison in SendMail works.
            string csvPath = Path.Combine(Application.persistentDataPath, Path.GetFileNameWithoutExtension(xmlPath) + ".csv");

            // Overwrites any existing CSV with the same name.
            File.WriteAllLines(csvPath, csv.ToArray());
        }
    }
    #endregion
}
