/*
 * Dialog that sends a typed device name to DeviceHandler. Start fetches the input field and button
 * by the names in the constants. Update then runs every frame and enables the button only while
 * the field holds text. Clicking sends the name and closes the dialog. Close always empties the
 * field, so the dialog opens blank next time.
 */
using Assets.Core;
using Assets.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers
{
    public class DeviceRenameController : DialogControllerBase
    {
        private const string DeviceNameFieldName = "NewNameField";
        private const string DeviceNameButtonName = "RenameBtn";

        private InputField DeviceNameField;
        private Button _renameButton;

        public BluetoothLeMessageHandler DeviceHandler { get; set; }

        public override void Start()
        {
            base.Start();
            this.DeviceNameField = GetComponent<InputField>(DeviceNameFieldName);
            this._renameButton = GetComponent<Button>(DeviceNameButtonName);
        }

        /// <summary>
        /// Acts as a toggle: the same call closes the dialog if it is open and opens it on top if
        /// it is closed.
        /// </summary>
        public void OnShowRenameDialog()
        {
            if (IsEnabled)
            {
                Close();
            }
            else
            {
                ForceOnTop = true;
                ShowDialog();
            }
        }

        public void Update()
        {
            this._renameButton.interactable = !string.IsNullOrEmpty(this.DeviceNameField.text);
        }

        /// <summary>
        /// DeviceHandler must already be assigned, because this method does not set it.
        /// </summary>
        public void OnRenameButtonClick()
        {
            DeviceHandler.SendChangeName(DeviceNameField.text);
            Close();

            DeviceNameField.text = string.Empty;
        }

        public override void Close()
        {
            DeviceNameField.text = string.Empty;
            base.Close();
        }
    }
}
