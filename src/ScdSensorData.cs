/*
 * Holds one sensor sample as strings, so a reading or the "nil" marker for an unselected sensor
 * can be stored the same way. The controller builds these for the XML log and reads them back with
 * XmlSerializer when making the CSV.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable()]
[XmlRootAttribute("Sensorlog")]
public class ScdSensorData
{
    /// <summary>
    /// Stored as the UTC text built by the controller, not as a DateTime.
    /// </summary>
    public string Timestamp { get; set; }
    public string AccelerometerX { get; set; }
    public string AccelerometerY { get; set; }
    public string AccelerometerZ { get; set; }

    /// <summary>
    /// Variance fields are filled only for SCD samples.
    /// </summary>
    public string AccelerometerVarianceX { get; set; }
    public string AccelerometerVarianceY { get; set; }
    public string AccelerometerVarianceZ { get; set; }
    public string Light { get; set; }
    public string Temperature { get; set; }
    public string Magnetometer { get; set; }
    public string ManoMeter { get; set; }
    public string Noise { get; set; }
    public string Hygrometer { get; set; }
    public string GyrometerX { get; set; }
    public string GyrometerY { get; set; }
    public string GyrometerZ { get; set; }
}
