/*
 * Base for controllers that each tie one named scene object to a Bluetooth LE device. Subclasses
 * implement UpdateStatus, and the device reference can be replaced later without looking the
 * object up again.
 */
using Assets.Model;
using UnityEngine;

namespace Assets.Presentation.Controllers
{
    public abstract class UpdateControllerBase : IUpdateController
    {
        protected UpdateControllerBase(BluetoothLeDevice bluetoothDevice, string gameObjectName)
        {
            _bluetoothDevice = bluetoothDevice;
            // Looked up once, by name; Unity's GameObject.Find returns null when no active object
            // has that name.
            _targetGameObject = GameObject.Find(gameObjectName);
        }

        protected BluetoothLeDevice BluetoothDevice => _bluetoothDevice;

        private BluetoothLeDevice _bluetoothDevice;

        private readonly GameObject _targetGameObject;

        protected GameObject TargetGameObject => _targetGameObject;


        public abstract void UpdateStatus();
        
        public void UpdateBluetoothDevice(BluetoothLeDevice updatedBluetoothDevice)
        {
            _bluetoothDevice = updatedBluetoothDevice;
        }
    }
}
