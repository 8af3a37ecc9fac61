/*
 * Shows temperature as text for either board, taking the Xdk's environment reading or the SCD's
 * own temperature sensor. The button colour follows the Xdk's environment flag or the SCD's
 * temperature selection bit.
 */
using Assets.Model;
using Assets.Utils;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Gauges
{
    public class ThermometerGaugeController : GaugeController
    {
        private readonly Text _gaugeText;

        public ThermometerGaugeController(BluetoothLeDevice bluetoothDevice)
            : base(bluetoothDevice, null, "ThermometerGauge")
        {
            _gaugeText = TargetGameObject.GetComponentInChildren<Text>();
        }

        public override void UpdateStatus()
        {
            var celsius = BluetoothDevice is Xdk ? (BluetoothDevice as Xdk).Environment.Temperature : (BluetoothDevice as SCD).TemperatureSensor.Celsius;
            ViewHelpers.UpdateButtonColor(_button, BluetoothDevice is Xdk ? (BluetoothDevice as Xdk).IsEnvironmentSelected : (BluetoothDevice as SCD).IsTemperatureSelected);
            // F2 keeps two decimals, so 21.5 reads "21.50 °C".
            _gaugeText.text = string.Format("{0:F2} {1}", celsius.Value, celsius.Unit);
        }
    }
}
