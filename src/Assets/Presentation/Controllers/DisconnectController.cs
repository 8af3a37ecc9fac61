/*
 * Shows the disconnect dialog only while the device is ready for notifications or is notifying.
 * Each frame while it is open, it claims the topmost dialog slot. It closes itself once Bluetooth
 * reports Off.
 */
using Assets.Model;
using UnityEngine;

namespace Assets.Presentation.Controllers
{
    public class DisconnectController : DialogControllerBase
    {
        public void OnShowDisconnectScreen()
        {
            if (BluetoothDevice.BluetoothState == BluetoothLeDeviceState.ReadyForNotifications ||
                BluetoothDevice.BluetoothState == BluetoothLeDeviceState.Notifying)
            {
                ForceOnTop = true;
                ShowDialog();
            }
        }

        protected void Update()
        {
            if (IsEnabled)
            {
                LayoutController.TopmostDialog = this;
            }

            // Runs every frame even when the dialog is hidden, so an Off state closes it as soon
            // as it is seen.
            if (BluetoothDevice != null && BluetoothDevice.BluetoothState == BluetoothLeDeviceState.Off)
            {
                Close();
            }
        }
    }
}
