/*
 * Builds and drives a fixed set of child controllers for one device's 3D model: gauges, a battery
 * icon, three LEDs and two buttons, each built from the device. UpdateStatus passes each refresh
 * to every child in the order they were added. UpdateControllersBluetoothDevice pushes a
 * replacement device to each child. The model's scene object is shown or hidden through IsEnabled
 * or Hide.
 */
using System.Collections.Generic;
using Assets.Model;
using Assets.Presentation.Controllers.Gauges;
using UnityEngine;

namespace Assets.Presentation.Controllers
{
    /// <summary>
    /// It adds and handles all the 3dModel controllers that show the
    /// information received from the device and update the sprites based on them.
    /// </summary>
    public class Xdk3DModelController : UpdateControllerBase
    {

        private readonly List<IUpdateController> _controllers = new List<IUpdateController>();
        private readonly Sprite[] _gaugeSprites;
        private BluetoothLeDevice _bluetoothDevice;
        private readonly Xdk3DModel _model;

        public Xdk3DModelController(Xdk3DModel model, Sprite[] gaugeSprites, BluetoothLeDevice bluetoothDevice) : 
            base(bluetoothDevice, model.Name)
        {
            _gaugeSprites = gaugeSprites;
            _bluetoothDevice = bluetoothDevice;
            _model = model;
            // Runs last because it reads _bluetoothDevice, _gaugeSprites and _model. Calling it
            // earlier would build the children from unset fields.
            AddControllers();
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // SetActive is called only when the value changes, so setting the same value again
                // does nothing.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    TargetGameObject.SetActive(_isEnabled);
                }
            }
        }


        public void Hide()
        {
            // Unlike the setter, Hide always deactivates the object, even when the flag is already
            // false.
            _isEnabled = false;
            TargetGameObject.SetActive(false);
        }

        public Xdk3DModel Model => _model;

        /// <summary>
        /// Add all the 3Dmodels controllers
        /// </summary>
        protected void AddControllers()
        {
            //gauges
            _controllers.Add(new GyroGaugeController(_bluetoothDevice, _model.Name));
            _controllers.Add(new LightGaugeController(_bluetoothDevice, _gaugeSprites));
            _controllers.Add(new HygrometerGaugeController(_bluetoothDevice, _gaugeSprites));
            _controllers.Add(new NoiseGaugeController(_bluetoothDevice, _gaugeSprites));
            _controllers.Add(new ThermometerGaugeController(_bluetoothDevice));
            _controllers.Add(new ManometerGaugeController(_bluetoothDevice));
            _controllers.Add(new MagnetometerGaugeController(_bluetoothDevice, _gaugeSprites));
            _controllers.Add(new AccelerometerGaugeController(_bluetoothDevice));
            // The device is passed through an `as Xdk` cast, so this controller receives null for
            // any device that is not an Xdk.
            _controllers.Add(new ElectricCurrentGaugeController(_bluetoothDevice as Xdk, _gaugeSprites));

            // Sprites for the Battery
            var sprites = Resources.LoadAll<Sprite>("Sprites/battery_icon");
            // LoadAll returns every sprite in that Resources asset, and the battery controller
            // gets that array instead of the gauge sprites.
            _controllers.Add(new BatteryGaugeController(_bluetoothDevice, sprites));

            //lights
            for (int i = 0; i < 3; i++)
            {
                // Produces Led0, Led1 and Led2 with indexes 0 to 2.
                _controllers.Add(new LedController(_bluetoothDevice, string.Format("Led{0}", i), i));
            }

            //buttons
            _controllers.Add(new ButtonController(_bluetoothDevice, "Button1", 1));
            // Buttons are numbered from 1, unlike the LEDs, which start at 0.
            _controllers.Add(new ButtonController(_bluetoothDevice, "Button2", 2));
        }

        public void UpdateControllersBluetoothDevice(BluetoothLeDevice newDevice)
        {
            _bluetoothDevice = newDevice;
            foreach (var controller in _controllers)
            {
                (controller as UpdateControllerBase).UpdateBluetoothDevice(_bluetoothDevice);
            }
        }

        public override void UpdateStatus()
        {
            // Children update in insertion order: gauges, battery, LEDs, then buttons.
            _controllers.ForEach(controller => controller.UpdateStatus());
        }
    }
}
