/*
 * Every frame, shows this dialog on top while the Bluetooth device is connecting and closes it
 * otherwise.
 */
using Assets.Model;

namespace Assets.Presentation.Controllers {
	public class ConnectController : DialogControllerBase {

		public void OnShowConnectScreen() {
            ForceOnTop = true;
			ShowDialog();
		}

		protected void Update() {
            if (BluetoothDevice != null && BluetoothDevice.BluetoothState == BluetoothLeDeviceState.Connecting) {
				// show connecting screen
				LayoutController.TopmostDialog = this;
				if (!IsEnabled) {
					ShowDialog();
				}
			} else if (IsEnabled) {
				Close();
			}
		}

		public void OnConnectButtonClick() {
			// Leaving the Connecting state makes the next Update close the dialog.
			BluetoothDevice.BluetoothState = BluetoothLeDeviceState.Unknown;
		}
	}
}
