/*
 * Drives the sensor logging dialog for an SCD device: choosing which sensors to log, starting,
 * stopping and erasing the device log, downloading it, and converting the newest log to CSV and
 * mailing it. Each frame, Update refreshes button labels and warnings from device state through
 * UpdateUiStatus, and while a download is flagged it polls the transfer status. The log button's
 * label also serves as the state that OnLogButtonClick dispatches on, so the strings set in
 * UpdateUiStatus and the ones tested there must match exactly. Download progress is carried across
 * frames in recordedPacketNumber, howmanyidles and the x scale of the progress image, and
 * ResetProgressBar clears all three.
 */
using System;
using System.Collections;
using System.IO;
using Assets.Core;
using Assets.Model;
using Assets.Presentation.Renderers;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Assets.Presentation.Controllers {
    /// <summary>
    /// Dialog controller that casts its BluetoothDevice to SCD in many methods, so those methods
    /// assume an SCD is attached once the dialog has been opened through OnShowLogScreen.
    /// </summary>
    public class LogController : DialogControllerBase
    {
        [SerializeField]
        private GameObject mDownloadConfirmationPanel;
        [SerializeField]
        private GameObject mBackgroundPanel;
        [SerializeField]
        private GameObject mProgressbarPanel;
        [SerializeField]
        private GameObject mProgressValueImage;
        [SerializeField]
        private GameObject mProgressbarBackgroundImage;
        [SerializeField]
        private GameObject mStartLogWarningPanel;
        [SerializeField]
        private GameObject mStopLogWarningPanel;
        [SerializeField]
        private GameObject mEraseLogWarningPanel;

        /// <summary>
        /// True while the progress bar is shown; the Ongoing case uses it to show the bar only
        /// once, and Update uses it to skip hiding when nothing is shown.
        /// </summary>
        private bool mShowProgressBar;
        private float mTimeLeft = 0f;

        [SerializeField]
        private Button logButton;
        private GameObject WarningODR;
        [SerializeField]
        private Sprite InfoIcon;
        [SerializeField]
        private Sprite WarningIcon;
        [SerializeField]
        private GameObject ColoredWarningPanel;
        /// <summary>
        /// Warning currently on screen; ShowColoredWarning compares against it so the same warning
        /// is not redrawn on every frame.
        /// </summary>
        private ColoredWarningType CurrentWarningDisplayed;

        [SerializeField]
        private Button downloadButton;
        
        [SerializeField] private Dropdown TemperatureSelection;
        [SerializeField] private Dropdown LightSelection;
        [SerializeField] private Dropdown MagnetometerSelection;
        [SerializeField] private Dropdown AccelerometerSelection;
        private float periodToCheckprogress = 5f;
        private float timeElapsedToCheck = 5f;
        /// <summary>
        /// Set by StartDownloadOfLogData and cleared by HideDownloadProgressDisplay; while it is
        /// true, Update calls CheckAndUpdateDownloadStatus every frame.
        /// </summary>
        private bool _isDownloadInAction;
        /// <summary>
        /// Packet number already counted into the progress bar, so each poll adds only the packets
        /// received since the previous poll.
        /// </summary>
        private int recordedPacketNumber;
        /// <summary>
        /// Number of polls that found the transfer Idle during a download; once it passes 5000, the
        /// progress display is dropped.
        /// </summary>
        private int howmanyidles;
        private enum ColoredWarningType { None, Experimental, LoggingInProgress, EraseFirst };
        public BluetoothLeMessageHandler DeviceHandler { get; set; }
        /// <summary>
        /// Set when the user confirms Stop and cleared on Erase, so the dialog keeps offering Erase
        /// after a user-confirmed stop whatever AvailableMemory reports.
        /// </summary>
        private bool _isUserStoppedLogging;
        BinaryToCsvConverter binaryToCsvConverter = new BinaryToCsvConverter();
        /// <summary>
        /// Opens the dialog only when the device is an SCD in the ReadyForNotifications or
        /// Notifying state, and otherwise shows a toast. Because &amp;&amp; binds tighter than ||,
        /// a null device or any other state takes the toast branch. It requests a config read, then
        /// fills the labels and dropdowns before showing the dialog.
        /// </summary>
        public  void OnShowLogScreen()
        {
            var scd = BluetoothDevice as SCD;
            CurrentWarningDisplayed = ColoredWarningType.None;
            if (scd == null || scd.BluetoothState !=  BluetoothLeDeviceState.ReadyForNotifications
             && scd.BluetoothState != BluetoothLeDeviceState.Notifying)
            {
                ToastMessage.ShowToast("Please connect to a device first.", 4);
            }
            else
            {
                ForceOnTop = true;
                this.DeviceHandler.RequestSteConfigRead();
                UpdateUiStatus();
                DisplaySensorLogSelectionStates();
                ShowDialog();
            }
        }
        /// <summary>
        /// Runs every frame. While the dialog is enabled and the device is connected, it keeps the
        /// dialog topmost and refreshes it from device state. On disconnect it hides every panel,
        /// clears the stop flag and closes the dialog. The download poll runs whether or not the
        /// dialog is enabled.
        /// </summary>
        protected void Update()
        {
            if (IsEnabled)
            {
                if (BluetoothDevice.BluetoothState != BluetoothLeDeviceState.Disconnected)
                {
                    LayoutController.TopmostDialog = this;
                    this.UpdateUiStatus();
                }
                else
                { 
                    IsEnabled = false;
                    _isUserStoppedLogging = false;
                    if (mShowProgressBar)
                    {
                        this.HideDownloadProgressDisplay();
                    }
                    mBackgroundPanel.SetActive(false);
                    mDownloadConfirmationPanel.SetActive(false);
                    mStartLogWarningPanel.SetActive(false);
                    mStopLogWarningPanel.SetActive(false);
                    mEraseLogWarningPanel.SetActive(false);
                    Close();
                }
            }
            if (_isDownloadInAction && BluetoothDevice.BluetoothState != BluetoothLeDeviceState.Disconnected)
            {
                CheckAndUpdateDownloadStatus();
            }
        }

        /// <summary>
        /// Picks one of three button states in priority order. A logging device gives Stop logging.
        /// A user stop, or an AvailableMemory other than 720896, gives Erase with download enabled.
        /// Otherwise the button reads Start logging and is enabled only if at least one sensor
        /// dropdown is nonzero. The sensor dropdowns are editable only in the Start state.
        /// </summary>
        private void UpdateUiStatus()
        {
            var scd = (SCD)BluetoothDevice;
      
            if (scd.IsLogging)
            {
                var logText = logButton.GetComponentInChildren<Text>();
                logText.text = "Stop logging";
                this.ShowColoredWarning(ColoredWarningType.LoggingInProgress);
                // Disable download button when logging is ongoing
                this.downloadButton.interactable = false;
                this.UpdateSensorsAccesibility(false);
            }
            else if (this._isUserStoppedLogging || scd.AvailableMemory != 720896)
            {
                var logText = logButton.GetComponentInChildren<Text>();
                logText.text = "Erase";
                this.ShowColoredWarning(ColoredWarningType.EraseFirst);
                this.downloadButton.interactable = true;
                this.UpdateSensorsAccesibility(false);
            }
            else
            {
                if (TemperatureSelection.value == 0 && AccelerometerSelection.value == 0 && MagnetometerSelection.value == 0 && LightSelection.value == 0)  
                {
                    logButton.interactable = false;
                    if (CurrentWarningDisplayed != ColoredWarningType.None){
                        this.HideColoredWarning();
                    } 
                }
                else 
                {
                    logButton.interactable = true;
                    // Accelerometer dropdown values 4 and 5 show the Experimental warning.
                    if(AccelerometerSelection.value > 3)
                    {
                        ShowColoredWarning(ColoredWarningType.Experimental);
                    }
                    else if (CurrentWarningDisplayed != ColoredWarningType.None)
                    { //hide the warning if it's shown.
                        this.HideColoredWarning();
                    }
                }
                var logText = logButton.GetComponentInChildren<Text>();
                logText.text = "Start logging";
                this.downloadButton.interactable = false;
                this.UpdateSensorsAccesibility(true);
            }
        }

        private void UpdateSensorsAccesibility(bool enable)
        {
            TemperatureSelection.interactable = enable;
            MagnetometerSelection.interactable = enable;
            LightSelection.interactable = enable;
            AccelerometerSelection.interactable = enable;
        }

        /// <summary>
        /// Loads the dropdowns from the device configuration. The accelerometer value is the ODR
        /// enum plus one, the inverse of the mapping in UpdateStartLogParameters; for example, ODR
        /// 2 shows as dropdown 3, and 0 means not logged. Light uses 1 for L800Ms and 2 for any
        /// other rate.
        /// </summary>
        private void DisplaySensorLogSelectionStates()
        {
            var scd = (SCD)BluetoothDevice;

            TemperatureSelection.value = scd.IsTemperatureLogEnabled ? 1 : 0;
            MagnetometerSelection.value = scd.IsMagnetoMeterLogEnabled ? 1 : 0;
            AccelerometerSelection.value = scd.IsAcceleroMeterLogEnabled ? (byte)scd.OutputDataRate.AcceleroMeterDataRate +1 : 0;
            
            if (!scd.IsLightLogEnabled)
            {
                LightSelection.value = 0;
            }
            else if (scd.OutputDataRate.LightSensorDataRate == LightSensorOdr.L800Ms)
            {
                LightSelection.value = 1;
            }
            else
            {
                LightSelection.value = 2;
            }
        }

        /// <summary>
        /// Chooses the confirmation panel by comparing the button's label with the exact strings
        /// set in UpdateUiStatus; any other label, such as Stop logging, opens the stop warning.
        /// The colored warning is hidden while a confirmation is open.
        /// </summary>
        public void OnLogButtonClick(Button logButton)
        {
            if (logButton.GetComponentInChildren<Text>().text == "Start logging")
            {
                this.ShowStartLogWarning(true);
            }
            else if (logButton.GetComponentInChildren<Text>().text == "Erase")
            {
                this.ShowEraseLogWarning(true);
            }
            else
            {
                this.ShowStopLogWarning(true);
            }

            this.HideColoredWarning();
        }

        /// <summary>
        /// Starts PrepareBulkDataTransfer by its name as a string, so renaming that method also
        /// requires changing this string. It then shows the confirmation panel and resets the
        /// parser's bulk transfer status for this device.
        /// </summary>
        public  void OnDownloadButtonClick()
        {
            StartCoroutine("PrepareBulkDataTransfer");
            mBackgroundPanel.SetActive(true);
            mDownloadConfirmationPanel.SetActive(true);
            XdkParser.ResetBulkDataTransferStatus((SCD)BluetoothDevice);
        }

        public  void CloseDownloadPopUp()
        {
            mBackgroundPanel.SetActive(false);
            mDownloadConfirmationPanel.SetActive(false);
        }

        /// <summary>
        /// Hides the panel and writes the dropdown choices into the config buffer before
        /// StartLogging is called.
        /// </summary>
        public void OnStartLogWarningOkClick()
        {
            this.ShowStartLogWarning(false);
            this.UpdateStartLogParameters();
            this.DeviceHandler.StartLogging();
        }

        /// <summary>
        /// Translates the four dropdowns into SteConfigDatatoWrite. Each sensor's mask bit is set
        /// or cleared in byte 30 and byte 4, and byte 5 is packed with the light range in the high
        /// nibble and the accelerometer ODR in the low nibble. A dropdown value outside the listed
        /// cases leaves that sensor's bits unchanged.
        /// </summary>
        private void UpdateStartLogParameters()
        {
            var scd = (SCD)BluetoothDevice;
            switch (TemperatureSelection.value)
            {
                case 0:
                    // Byte 30 holds the logging enable bits and byte 4 the sensor enable bits,
                    // with the same SensorEnableMaskValue mask per sensor.
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] & ~(byte)SensorEnableMaskValue.TemperatureMask);
                    scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] & ~(byte)SensorEnableMaskValue.TemperatureMask);
                    break;
                case 1:
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] | (byte)SensorEnableMaskValue.TemperatureMask);
                    if (!scd.IsTemperatureSelected) scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] | (byte)SensorEnableMaskValue.TemperatureMask);
                    break;
            }

            switch (MagnetometerSelection.value)
            {
                case 0:
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] & ~(byte)SensorEnableMaskValue.MagnetometerMask);
                    scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] & ~(byte)SensorEnableMaskValue.MagnetometerMask);
                    break;
                case 1:
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] | (byte)SensorEnableMaskValue.MagnetometerMask);
                    if (!scd.IsMagnetoMeterSelected) scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] | (byte)SensorEnableMaskValue.MagnetometerMask);
                    break;
            }

            // Defaults used when a dropdown value matches no case.
            byte accelerometerOdr = 4;
            byte lightRange = 0;

            switch (AccelerometerSelection.value)
            {
                case 0:
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] & ~(byte)SensorEnableMaskValue.AcceleroMeterMask);
                    scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] & ~(byte)SensorEnableMaskValue.AcceleroMeterMask);
                    accelerometerOdr = 4;
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    if (!scd.IsAcceleroMeterSelected) scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] | (byte)SensorEnableMaskValue.AcceleroMeterMask);
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] | (byte)SensorEnableMaskValue.AcceleroMeterMask);
                    // Dropdown values 1 to 5 map to ODR 0 to 4; for example, dropdown 3 gives ODR
                    // 2.
                    accelerometerOdr = (byte) (AccelerometerSelection.value - 1);
                    break;
            }

            switch (LightSelection.value)
            {

                case 0:
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] & ~(byte)SensorEnableMaskValue.LightSensorMask);
                    // Unlike the other sensors, the light enable bit in byte 4 is cleared only
                    // when the device reports light as selected.
                    if (scd.IsLightSelected) scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] & ~(byte)SensorEnableMaskValue.LightSensorMask);
                    lightRange = (byte) LightSensorRanges.LS_25Klux;
                    break;
                case 1:
                    if (!scd.IsLightSelected) scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] | (byte)SensorEnableMaskValue.LightSensorMask);
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] | (byte)SensorEnableMaskValue.LightSensorMask);
                    lightRange = (byte) LightSensorRanges.LS_120Lux;
                    break;
                case 2:
                    if (!scd.IsLightSelected) scd.SteConfigDatatoWrite[4] = (byte)(scd.SteConfigDatatoWrite[4] | (byte)SensorEnableMaskValue.LightSensorMask);
                    scd.SteConfigDatatoWrite[30] = (byte)(scd.SteConfigDatatoWrite[30] | (byte)SensorEnableMaskValue.LightSensorMask);
                    lightRange = (byte) LightSensorRanges.LS_25Klux;
                    break;

            }
            // Example: accelerometer dropdown 3 and light dropdown 1 give (LS_120Lux << 4) | 2.
            // The cast to byte keeps only the low eight bits, so a light range must fit in four
            // bits for the packing to hold.
            scd.SteConfigDatatoWrite[5] = (byte)((lightRange << 4) | accelerometerOdr);
        }

        public void OnStartLogWarningCancelClick()
        {
            this.ShowStartLogWarning(false);
        }

        /// <summary>
        /// Marks the stop as user-made before sending it, so the next UpdateUiStatus shows Erase.
        /// </summary>
        public void OnStopLogWarningOkClick()
        {
            this.ShowStopLogWarning(false);
            this._isUserStoppedLogging = true;
            this.DeviceHandler.StopLogging();
        }

        public void OnStopLogWarningCancelClick()
        {
            this.ShowStopLogWarning(false);
        }

        /// <summary>
        /// Clears the stop flag so the Start state can return once AvailableMemory equals 720896,
        /// then requests the flash erase.
        /// </summary>
        public void OnEraseWarningButtonOkClick(bool show)
        {
            this.ShowEraseLogWarning(false);
            this._isUserStoppedLogging = false;
            this.DeviceHandler.RequestEraseOfFlashForScd();
        }
        public void OnEraseWarningCancelClick()
        {
            this.ShowEraseLogWarning(false);
        }

        private  void ShowStartLogWarning(bool show)
        {
            mStartLogWarningPanel.SetActive(show);
            mBackgroundPanel.SetActive(show);
        }

        private void ShowStopLogWarning(bool show)
        {
            mStopLogWarningPanel.SetActive(show);
            mBackgroundPanel.SetActive(show);
        }

        private void ShowEraseLogWarning(bool show)
        {
            mEraseLogWarningPanel.SetActive(show);
            mBackgroundPanel.SetActive(show);
        }

        /// <summary>
        /// Resets the bar and sets the transfer status to Idle before requesting the transfer, so a
        /// Finished or Error left from an earlier transfer is not handled by the next poll. Setting
        /// _isDownloadInAction then makes Update poll every frame.
        /// </summary>
        public  void StartDownloadOfLogData()
        {
            var scd = (SCD)BluetoothDevice;
            CloseDownloadPopUp();
            ResetProgressBar();
            scd.LogFileTransfer.Status = FileDownloadStatus.Idle;
            this.DeviceHandler.RequestStartBulkDataTransfer();
            _isDownloadInAction = true;
            ShowProgressBar();
        }

        private  void ShowProgressBar()
        { 
            mProgressbarPanel.SetActive(true);
            mProgressbarBackgroundImage.SetActive(true);
            mShowProgressBar = true;
        }

        /// <summary>
        /// Polled from Update during a download. A lost connection, Finished or Error ends the
        /// download display, and Finished also runs SendMail. The status is set back to Idle after
        /// Finished or Error is handled, so the same result is not processed twice.
        /// </summary>
        private  void CheckAndUpdateDownloadStatus()
        {
            if (BluetoothDevice.BluetoothState == BluetoothLeDeviceState.Notifying ||
                BluetoothDevice.BluetoothState == BluetoothLeDeviceState.ReadyForNotifications)
            {

                var scd = (SCD)BluetoothDevice;
                Debug.Log("LogFileTransferstatus is Kvt:" + scd.LogFileTransfer.Status);
                switch (scd.LogFileTransfer.Status)
                {
                    case FileDownloadStatus.Finished:
                        this.DeviceHandler.RequestStopBulkDataTransfer();
                        HideDownloadProgressDisplay();
                        SendMail();
                        scd.LogFileTransfer.Status = FileDownloadStatus.Idle;
                        break;
                    case FileDownloadStatus.Error:
                        ToastMessage.ShowToast("Error while downloading", 4);
                        this.DeviceHandler.RequestStopBulkDataTransfer();
                        HideDownloadProgressDisplay();
                        scd.LogFileTransfer.Status = FileDownloadStatus.Idle;
                        break;
                    case FileDownloadStatus.Ongoing:
                        if (scd.LogFileTransfer.NumberOfPackets > 0)
                        {
                            if (mShowProgressBar == false)
                            {
                                this.ShowProgressBar();
                            }

                            // Grows the bar by the share of newly received packets: with 200
                            // packets, current 50 and recorded 0, x rises by 50 * 100 / 200 = 25.
                            // The factor 140 is used instead when AvailableMemory differs from
                            // 720896.
                            if (scd.AvailableMemory == 720896){
                                mProgressValueImage.transform.localScale += new Vector3(((scd.LogFileTransfer.CurrentPacketNumber- recordedPacketNumber) * 100f) / scd.LogFileTransfer.NumberOfPackets, 0, 0);
                            }
                            else{
                            mProgressValueImage.transform.localScale += new Vector3( ((scd.LogFileTransfer.CurrentPacketNumber- recordedPacketNumber) * 140f) / scd.LogFileTransfer.NumberOfPackets,0,0);
                            }
                            Debug.Log("Scale" + mProgressValueImage.transform.localScale + "Current=" + scd.LogFileTransfer.CurrentPacketNumber + " Recorded=" + recordedPacketNumber + " FreeBytestotal=" + 720896 + " Available memory=" + scd.AvailableMemory + " Total Packets=" + scd.LogFileTransfer.NumberOfPackets);
                            Debug.Log(mProgressValueImage.transform.localScale + " Recorded no.:" + recordedPacketNumber + " CurrentPacketNumber:" + scd.LogFileTransfer.CurrentPacketNumber);
                            recordedPacketNumber = scd.LogFileTransfer.CurrentPacketNumber;
                        }
                        break;
                    case FileDownloadStatus.Idle:
                        if (_isDownloadInAction )
                        {
                            Debug.Log("How many times was I in idle? Kvt" + howmanyidles);
                            // Idle polls count up once per frame; after more than 5000 of them the
                            // display is hidden, which ends the download.
                            if (howmanyidles > 5000)
                            {
                                HideDownloadProgressDisplay();
                            }
                            else
                            {
                                howmanyidles = howmanyidles + 1;
                            }
                        }
                        break;
                }
            }
            else
            {
                HideDownloadProgressDisplay();
            }
        }

        /// <summary>
        /// Clears both flags before the reset, which stops the per-frame polling in Update.
        /// </summary>
        void HideDownloadProgressDisplay()
        {
            _isDownloadInAction = false;
            mShowProgressBar = false;
            ResetProgressBar();
        }

        IEnumerator ShowProgress()
        {
            mTimeLeft -= Time.deltaTime;
                mProgressValueImage.transform.localScale += new Vector3(Time.deltaTime * 100f / 120f, 0, 0);
            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// Asks for the transfer status and waits one second for a reply. If no download is running
        /// but the status is Error, it stops the transfer.
        /// </summary>
        IEnumerator PrepareBulkDataTransfer()
        {
            DeviceHandler.RequestBulkTransferStatus();
            yield return new WaitForSeconds(1);
            var scd = (SCD)BluetoothDevice;
            if (!_isDownloadInAction && scd.LogFileTransfer.Status == FileDownloadStatus.Error)
            {
                DeviceHandler.RequestStopBulkDataTransfer();
            }
        }

        /// <summary>
        /// Hides the bar and zeroes its x scale and both counters. A bar whose x truncates to
        /// exactly 100 counts as a complete download and shows a toast before the reset, so the
        /// scale must not be zeroed anywhere else before this runs.
        /// </summary>
        private  void ResetProgressBar()
        {
            mProgressbarBackgroundImage.SetActive(false);
            mProgressbarPanel.SetActive(false);
            if ((int)mProgressValueImage.transform.localScale.x == 100) {
              ToastMessage.ShowToast("Download complete", 3);
            }
            mProgressValueImage.transform.localScale = new Vector3(0, 1, 1); 
            recordedPacketNumber = 0;
            howmanyidles = 0;
        }

        public  void CancelOngoingDownload()
        {
            this.DeviceHandler.RequestStopBulkDataTransfer();
            HideDownloadProgressDisplay();
        }

        /// <summary>
        /// Finds this device's newest binary log by LastWriteTime and converts it to CSV when no
        /// CSV exists or the newest CSV is older. It then passes the newest CSV path to
        /// DeviceHandler.SendMail. It shows a toast and returns early when there is no binary log
        /// or the conversion reports Error.
        /// </summary>
        public void SendMail()
        {
            DirectoryInfo directoryToSearch = new DirectoryInfo(Application.persistentDataPath);
            FileInfo[] binaryFiles = directoryToSearch.GetFiles("SCD_Log_"+ BluetoothDevice.DisplayName + "*.bin");
            if (binaryFiles.Count() == 0)
            {
                ToastMessage.ShowToast("No binary logs available. Please download some data using Logging function.", 6);
                return;
            }
            else
            {
                FileInfo latestBin = binaryFiles.OrderByDescending(a => a.LastWriteTime).First();
                // Find if there is a csv file already
                var existingCsv = this.GetLatestCSV(directoryToSearch);
                if (existingCsv == null || existingCsv.LastWriteTime < latestBin.LastWriteTime)
                {
                    if (this.binaryToCsvConverter.Convert(latestBin.FullName) == FileConversionStatus.Error)
                    {
                        ToastMessage.ShowToast("Could not convert the binary log to CSV.", 6);
                        return;
                    }
                }
                ToastMessage.ShowToast("CSV log file is ready to be sent" , 3);
            }


            // Looked up again because the conversion may have just written a newer CSV.
            var latestCsv = this.GetLatestCSV(directoryToSearch);
            Debug.Log("LatestCSV Kvt:" + latestCsv);
            if (latestCsv == null)
            {
                ToastMessage.ShowToast("Could not find csv file in app folder. Make sure you have not deleted them. Download some data using Logging function", 10);
                return;
            }
            else{
            this.DeviceHandler.SendMail(latestCsv.FullName);
            }

        }
        /// <summary>
        /// Returns the most recently written CSV whose name starts with SCD_Log_ followed by the
        /// device display name, or null when no file matches.
        /// </summary>
        private FileInfo GetLatestCSV(DirectoryInfo directoryToSearch)
        {     
            FileInfo latestCSV = null;
            FileInfo[] CSVFiles = directoryToSearch.GetFiles("SCD_Log_" + BluetoothDevice.DisplayName + "*.csv");
            Debug.Log("List CSVs Kvt:" + CSVFiles);
            if (CSVFiles.Count() > 0)
            {
                latestCSV = CSVFiles.OrderByDescending(a => a.LastWriteTime).First();
            }
            return latestCSV;
        }

        private string EscapeURLFunction(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        /// <summary>
        /// Shows the given warning with its icon, colors and text. It returns early when that
        /// warning is already shown, which keeps the per-frame calls from UpdateUiStatus from
        /// restyling the panel.
        /// </summary>
        private void ShowColoredWarning(ColoredWarningType warningType)
        {
            if (warningType == this.CurrentWarningDisplayed)
            {// No change
                return;
            }
            this.CurrentWarningDisplayed = warningType;
            this.ColoredWarningPanel.SetActive(true);
            switch (warningType)
            {
                case ColoredWarningType.EraseFirst:
                    // GameObject.Find searches only active objects in the scene by name, so the
                    // icon is found only while it is active.
                    GameObject.Find("Icon").GetComponentInChildren<Image>().sprite = this.WarningIcon;
                    ColoredWarningPanel.GetComponent<Image>().color = Constants.WarningBackgroundOrange;
                    ColoredWarningPanel.GetComponentInChildren<Text>().color = Constants.WarningTextOrange;
                    ColoredWarningPanel.GetComponentInChildren<Text>().text = "You can start logging again after erasing the memory";
                    break;
                case ColoredWarningType.LoggingInProgress:
                    GameObject.Find("Icon").GetComponentInChildren<Image>().sprite = this.InfoIcon;
                    ColoredWarningPanel.GetComponent<Image>().color = Constants.WarningBackgroundGreen;
                    ColoredWarningPanel.GetComponentInChildren<Text>().color = Constants.WarningTextGreen;
                    ColoredWarningPanel.GetComponentInChildren<Text>().text = "Device is logging...";
                    break;
                
                case ColoredWarningType.Experimental:
                    GameObject.Find("Icon").GetComponentInChildren<Image>().sprite = this.WarningIcon;
                    ColoredWarningPanel.GetComponent<Image>().color = Constants.WarningBackgroundOrange;
                    ColoredWarningPanel.GetComponentInChildren<Text>().color = Constants.WarningTextOrange;
                    ColoredWarningPanel.GetComponentInChildren<Text>().text = "In this version, the options 3.2 kHz and 6.4 kHz for accelerometer are experimental feature";
                    break;
            }
        }

        /// <summary>
        /// Resetting to None lets the next ShowColoredWarning call redraw even the same warning
        /// type.
        /// </summary>
        private void HideColoredWarning()
        {
            this.CurrentWarningDisplayed = ColoredWarningType.None;
            this.ColoredWarningPanel.SetActive(false);
        }
    }
}
