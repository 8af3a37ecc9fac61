/*
 * Wires the scene once in Start, then polls each frame in Update to enable the handler and refresh
 * the 3D model. Each device the handler raises through DeviceCreated passes through
 * UpdateBluetoothDevice to the dialogs, the live record, the SCD sensor view and the model's
 * controllers, so every view reads the same device.
 */
using System.Linq;
using Assets.Core;
using Assets.Model;
using Assets.Presentation.Controllers;
using UnityEngine;

namespace Assets.Presentation.Renderers
{
    /// <summary>
    /// The start, on the scene's root object. It hands every part the device, the layout and the
    /// handler, shows the EULA and the introduction help, and lets the handler look for the board
    /// only once the EULA is accepted.
    /// </summary>
    public class UiController : MonoBehaviour, ILayoutController
    {
        private const string ModelName = "XdkModel";

        private BluetoothLeMessageHandler _handler;
        private DialogControllerBase[] _dialogs;
        private LiveRecordController _liveRecord;
        private SCDSensorsController _scdSensors;
        private Xdk3DModelController _modelController;

        public IXdkLayoutChild TopmostDialog { get; set; }

        /// <summary>
        /// Shows the view of that type and hides the others but those visible until explicitly
        /// closed.
        /// </summary>
        public void Show<T>() where T : class, IXdkLayoutChild
        {
            foreach (var dialog in _dialogs)
            {
                // A dialog stays visible if it is of type T, or if it was already visible and
                // marked VisibleUntilExplicitlyClosed; every other dialog is hidden.
                dialog.IsEnabled = dialog is T || (dialog.IsEnabled && dialog.VisibleUntilExplicitlyClosed);
            }
        }

        private void Start()
        {
            _handler = GetComponent<BluetoothLeMessageHandler>();
            // Disabled so the handler stays idle until Update sees an accepted EULA.
            _handler.enabled = false;
            _handler.DeviceCreated += UpdateBluetoothDevice;
            _liveRecord = GetComponent<LiveRecordController>();
            _liveRecord.DeviceHandler = _handler;
            _handler.ReadingsReceived += _liveRecord.UpdateLiveSensorLogData;
            // Passing true includes inactive children, so dialogs hidden in the scene still get
            // wired.
            _dialogs = GetComponentsInChildren<DialogControllerBase>(true);
            foreach (var dialog in _dialogs)
            {
                dialog.LayoutController = this;
            }
            // First throws if no such dialog is among the children.
            _dialogs.OfType<LogController>().First().DeviceHandler = _handler;
            _dialogs.OfType<DeviceRenameController>().First().DeviceHandler = _handler;
            _scdSensors = GetComponent<SCDSensorsController>();
            _scdSensors.StartScdSensorController(_handler.Device, _handler);
            _modelController = new Xdk3DModelController(new Xdk3DModel(ModelName), Resources.LoadAll<Sprite>("Sprites/Gauges"), _handler.Device);
            // Runs after the model controller is built, because UpdateBluetoothDevice passes the
            // device on to it.
            UpdateBluetoothDevice(_handler.Device);

            if (PlayerPrefs.GetInt("DontShowAgain") != 1)
            {
                _dialogs.OfType<HelpController>().First().ShowHelp(HelpOption.Introduction);
            }
            if (PlayerPrefs.GetInt("EulaResult") != 1)
            {
                _dialogs.OfType<EulaController>().First().ShowEula();
            }
        }

        private void Update()
        {
            if (!_handler.enabled)
            {
                // Polled each frame, so accepting the EULA enables the handler on the next frame;
                // once it is enabled the check stops.
                _handler.enabled = PlayerPrefs.GetInt("EulaResult") == 1;
            }
            _modelController.UpdateStatus();
        }

        private void UpdateBluetoothDevice(BluetoothLeDevice device)
        {
            foreach (var dialog in _dialogs)
            {
                dialog.BluetoothDevice = device;
            }
            _liveRecord.Device = device;
            _scdSensors.UpdateBluetoothDevice(device);
            _modelController.UpdateControllersBluetoothDevice(device);
        }
    }
}
