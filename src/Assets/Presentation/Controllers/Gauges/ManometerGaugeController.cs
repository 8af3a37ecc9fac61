/*
 * Shows the Xdk's pressure as text only, with null sprites passed to the base. It colours the
 * gauge button by the environment selection flag, and for an SCD it leaves the gauge untouched.
 */
using Assets.Model;
using Assets.Utils;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Gauges
{
    public class ManometerGaugeController : GaugeController
    {
        private readonly Text _gaugeText;

        public ManometerGaugeController(BluetoothLeDevice bluetoothDevice)
            : base(bluetoothDevice, null, "ManometerGauge")
        {
            _gaugeText = TargetGameObject.GetComponentInChildren<Text>();
        }

        public override void UpdateStatus()
        {
            // SCD devices have no manometer, so nothing on this gauge is updated.
            if (BluetoothDevice is SCD)
            {
                return;
            }
            var pressure = (BluetoothDevice as Xdk).Environment.Pressure;
            ViewHelpers.UpdateButtonColor(_button, (BluetoothDevice as Xdk).IsEnvironmentSelected);
            // There is no format specifier, so a pressure of 1013 reads "1013 hPa".
            _gaugeText.text = string.Format("{0} {1}", pressure.Value, pressure.Unit);
        }
    }
}
