using Assets.Model;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers
{
    /// <summary>
    /// Shows whether button 1 or 2 of an Xdk is pressed. An SCD has no buttons.
    /// </summary>
    public class ButtonController : UpdateControllerBase
    {
        private readonly int _number;
        private readonly Text _stateText;

        public ButtonController(BluetoothLeDevice bluetoothDevice, string name, int number)
            : base(bluetoothDevice, name)
        {
            _number = number;
            _stateText = TargetGameObject.GetComponentInChildren<Text>();
        }

        public override void UpdateStatus()
        {
            if (BluetoothDevice is Xdk)
            {
                _stateText.text = (BluetoothDevice as Xdk).Buttons[_number - 1] ? "pressed" : "released";
            }
        }
    }
}
