/*
 * Lets UI buttons toggle single sensor enable bits in byte 4 of an SCD device's pending
 * configuration, then asks the message handler to send the configuration update.
 * StartScdSensorController must be called first to supply the device and the handler;
 * UpdateBluetoothDevice replaces only the device.
 */
using Assets.Core;
using Assets.Model;
using Assets.Presentation.Controllers;
using Assets.Presentation.Renderers;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SCDSensorsController : MonoBehaviour
{
    private BluetoothLeDevice _bluetoothLeDevice;
    private const int MagnetometerIndex = 0;
    private const int LightIndex = 1;
    private const int TemperatureIndex = 2;
    private const int AccelerometerIndex = 3;
    private BluetoothLeMessageHandler _handler;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void StartScdSensorController(BluetoothLeDevice bluetoothDevice, BluetoothLeMessageHandler handler)
    {
        _bluetoothLeDevice = bluetoothDevice;
        _handler = handler;
    }

    public void UpdateBluetoothDevice(BluetoothLeDevice bluetoothDevice)
    {
        _bluetoothLeDevice = bluetoothDevice;
    }


    /// <summary>
    /// Ignores the click when the device is not an SCD or any dialog is topmost, and refuses with a
    /// toast while the device is logging. XOR flips one mask bit, so pressing index 0 twice
    /// restores the magnetometer bit; an unknown index changes no bit but still requests the
    /// update.
    /// </summary>
    public void ToggleSensor(int index)
    {
        if (!(_bluetoothLeDevice is SCD) || GetComponent<UiController>().TopmostDialog != null)
        {
            return;
        }

        var scd = (SCD) _bluetoothLeDevice;
        if (scd.IsLogging)
        {
            ToastMessage.ShowToast("Sensors can not be updated while logging. Please stop logging first.", 8);
            return;
        }

        switch (index)
        {
            case MagnetometerIndex:
                scd.SteConfigDatatoWrite[4] ^= (byte)SensorEnableMaskValue.MagnetometerMask;
                break;

            case LightIndex:
                scd.SteConfigDatatoWrite[4] ^= (byte)SensorEnableMaskValue.LightSensorMask;
                break;

            case TemperatureIndex:
                scd.SteConfigDatatoWrite[4] ^= (byte)SensorEnableMaskValue.TemperatureMask;
                break;

            case AccelerometerIndex:
                scd.SteConfigDatatoWrite[4] ^= (byte)SensorEnableMaskValue.AcceleroMeterMask;
                break;
        }

        _handler.RequestSteConfigUpdate();
    }
}
