using Assets.Model;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers
{
    /// <summary>
    /// Shows whether one of the LEDs of an Xdk is on. An SCD has no LEDs.
    /// </summary>
    public class LedController : UpdateControllerBase
    {
        private readonly int _index;
        private readonly Text _stateText;

        public LedController(BluetoothLeDevice bluetoothDevice, string name, int index)
            : base(bluetoothDevice, name)
        {
            _index = index;
            _stateText = TargetGameObject.GetComponentInChildren<Text>();
        }

        public override void UpdateStatus()
        {
            if (BluetoothDevice is Xdk)
            {
                _stateText.text = (BluetoothDevice as Xdk).Leds[_index] ? "on" : "off";
            }
        }
    }
}
