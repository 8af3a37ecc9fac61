/*
 * Builds and tracks chart series for sensor readings, and switches the matching on-screen labels
 * and selection markers on and off. On construction it finds scene objects by name: a selection
 * image for each sensor type, plus the header, value and unit texts used by that type's readout.
 * All accelerometer types share one set of texts, and the gyro axes share another. Two add methods
 * build a ChartSeries from one of two reading shapes, wiring selector lambdas for value, min, max
 * and unit. Each then registers the series under its type and shows its labels and marker. Removal
 * and ClearAll reverse this, keeping shared labels visible while any type using them is still
 * charted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Chart
{
    /// <summary>
    /// A plain class rather than a component, so it gets no Unity callbacks; callers drive it
    /// through the add, remove and clear methods, and all state lives in the dictionaries below,
    /// keyed by ChartSensorType.
    /// </summary>
    public class ChartDataSource
    {
        /// <summary>
        /// Passed unchanged to every ChartSeries constructor, so all series are created under the
        /// same parent.
        /// </summary>
        private readonly Transform _parentTransform;
        /// <summary>
        /// Holds at most one series per type, because both add methods return the existing entry
        /// for a known key. Having a key here is what IsSensorEnabled reports and what
        /// RemoveChartSeries checks when deciding whether shared labels stay visible.
        /// </summary>
        private readonly Dictionary<ChartSensorType, ChartSeries> _series;
        /// <summary>
        /// Filled by Initialize only for types whose selection object was found. The stored Image
        /// can still be null when that object has no Image component, which is why the add methods
        /// check it before enabling it.
        /// </summary>
        private readonly Dictionary<ChartSensorType, Image> _selectionIndicators = new Dictionary<ChartSensorType, Image>();
        /// <summary>
        /// Several types point at the same Text instance here: all six accelerometer types share
        /// one header, and the three gyro axes share another. Removal therefore compares these
        /// references before hiding anything.
        /// </summary>
        private readonly Dictionary<ChartSensorType, Text> _selectionHeaders = new Dictionary<ChartSensorType, Text>();
        /// <summary>
        /// Filled together with the header and value maps in the same switch cases, so the three
        /// label maps always hold the same keys.
        /// </summary>
        private readonly Dictionary<ChartSensorType, Text> _selectionUnits = new Dictionary<ChartSensorType, Text>();
        private readonly Dictionary<ChartSensorType, Text> _selectionValues = new Dictionary<ChartSensorType, Text>();

        /// <summary>
        /// Initialize runs inside the constructor, so the named scene objects must already exist at
        /// that point. GameObject.Find only returns active objects, so anything inactive now is
        /// treated as absent.
        /// </summary>
        public ChartDataSource(Transform parentTransform)
        {
            _parentTransform = parentTransform;
            _series = new Dictionary<ChartSensorType, ChartSeries>();

            Initialize();
        }

        /// <summary>
        /// Returns the dictionary's live value collection rather than a copy. Adding or removing a
        /// series while a caller enumerates it makes the enumeration throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<ChartSeries> Series
        {
            get { return _series.Values.AsEnumerable(); }
        }

        /// <summary>
        /// Public and repeatable: every entry is written through the dictionary indexers, so a
        /// second call overwrites entries by key instead of failing on duplicates.
        /// </summary>
        public void Initialize()
        {
            foreach (ChartSensorType chartSensorType in Enum.GetValues(typeof(ChartSensorType)))
            {
                // Concatenating the enum value gives its name, not its number.
                var sensorName = chartSensorType + "ChartSelection";

                // A type with no selection object gets neither an indicator nor labels, so the add
                // methods later find no entry for it.
                var selector = GameObject.Find(sensorName);
                if (selector == null)
                {
                    continue;
                }

                // GetComponent returns null when the object has no Image, and that null is stored
                // as is.
                var image = selector.GetComponent<Image>();
                _selectionIndicators[chartSensorType] = image;

                // Types with no case here, such as None and the combined accelerometer and gyro
                // types, keep only their indicator entry. Each label lookup chains GetComponent
                // onto GameObject.Find without a null check, so a missing label object throws
                // NullReferenceException during construction.
                switch (chartSensorType)
                {
                    case ChartSensorType.Humidity:
                        _selectionHeaders[chartSensorType] = GameObject.Find("HygrometerHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("HygrometerValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("HygrometerUnitsText").GetComponent<Text>();
                        break;
                    case ChartSensorType.Light:
                        _selectionHeaders[chartSensorType] = GameObject.Find("LightHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("LightValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("LightUnitsText").GetComponent<Text>();
                        break;
                    case ChartSensorType.Magnetometer:
                        _selectionHeaders[chartSensorType] = GameObject.Find("MagnetometerHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("MagnetometerValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("MagnetometerUnitsText").GetComponent<Text>();
                        break;
                    case ChartSensorType.Pressure:
                        _selectionHeaders[chartSensorType] = GameObject.Find("ManometerHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("ManometerValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("ManometerUnitsText").GetComponent<Text>();
                        break;
                    case ChartSensorType.Temperature:
                        _selectionHeaders[chartSensorType] = GameObject.Find("ThermometerHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("ThermometerValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("ThermometerUnitsText").GetComponent<Text>();
                        break;
                    // All six accelerometer types, axis and variance alike, resolve to the same
                    // three Text objects and therefore share one readout.
                    case ChartSensorType.AccelerometerX:
                    case ChartSensorType.AccelerometerY:
                    case ChartSensorType.AccelerometerZ:
                    case ChartSensorType.AccelerometerVarianceX:
                    case ChartSensorType.AccelerometerVarianceY:
                    case ChartSensorType.AccelerometerVarianceZ:
                        _selectionHeaders[chartSensorType] = GameObject.Find("AccelerometerHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("AccelerometerValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("AccelerometerUnitsText").GetComponent<Text>();
                        break;
                    // The three gyro axes likewise resolve to one shared set of Text objects.
                    case ChartSensorType.GyroX:
                    case ChartSensorType.GyroY:
                    case ChartSensorType.GyroZ:
                        _selectionHeaders[chartSensorType] = GameObject.Find("GyrometerHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("GyroValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("GyroUnitsText").GetComponent<Text>();
                        break;
                    case ChartSensorType.Noise:
                        _selectionHeaders[chartSensorType] = GameObject.Find("NoiseHeaderText").GetComponent<Text>();
                        _selectionValues[chartSensorType] = GameObject.Find("NoiseValueText").GetComponent<Text>();
                        _selectionUnits[chartSensorType] = GameObject.Find("NoiseUnitsText").GetComponent<Text>();
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the series with the Ciss selectors. For a type already registered it returns the
        /// existing series without touching labels or marker. It returns null for None and the
        /// combined types. Types with no case throw ArgumentOutOfRangeException, which here
        /// includes the three accelerometer variance types.
        /// </summary>
        public ChartSeries AddChartSeriesForCiss(ChartSensorType type)
        {
            if (_series.ContainsKey(type))
            {
                return _series[type];
            }

            ChartSeries series = null;

            // Left null by TryGetValue when Initialize registered no indicator for the type.
            Image selectorImage;

            _selectionIndicators.TryGetValue(type, out selectorImage);
            // Each case sets name, colours and the four selectors. The lambdas are only stored
            // here and read nothing until they are invoked on a reading object.
            switch (type)
            {
                case ChartSensorType.None:
                    return null;

                case ChartSensorType.Light:

                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Light",
                        Color = Constants.ChartColorLight,
                        
                        CissDataSelector = xdk => xdk.LightSensor.Lux.Value,
                        CissMinSelector = xdk => xdk.LightSensor.Lux.Min,
                        CissMaxSelector = xdk => xdk.LightSensor.Lux.Max,
                        CissUnitSelector = xdk => xdk.LightSensor.Lux.Unit
                    };



                    // These indexers throw KeyNotFoundException when Initialize found no selection
                    // object for the type. The throw comes before the series is added to the map,
                    // so the type stays unregistered.
                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.Temperature:

                    // Sensitivity is set only for some types. Where it is left out, as for light,
                    // humidity, magnetometer and noise, the ChartSeries keeps whatever default it
                    // has.
                    series = new ChartSeries(_parentTransform)
                    {
                        Sensitivity = 0.01f,
                        ChartSeriesName = "Temperature",
                        Color = Constants.ChartColorIxdalinRed,

                        CissDataSelector = xdk => xdk.Environment.Temperature.Value,
                        CissMinSelector = xdk => xdk.Environment.Temperature.Min,
                        CissMaxSelector = xdk => xdk.Environment.Temperature.Max,
                        CissUnitSelector = xdk => xdk.Environment.Temperature.Unit
                    };


                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.Humidity:

                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Humidity",
                        Color = Constants.ChartColorHygrometer,

                        CissDataSelector = xdk => xdk.Environment.Humidity.Value,
                        CissMinSelector = xdk => xdk.Environment.Humidity.Min,
                        CissMaxSelector = xdk => xdk.Environment.Humidity.Max,
                        CissUnitSelector = xdk => xdk.Environment.Humidity.Unit
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.Pressure:
                    // Unlike the other types, the unit is a fixed string rather than one read from
                    // the reading.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Pressure",
                        Color = Constants.ChartColorManometer,
                        Sensitivity = 0.01f,

                        CissDataSelector = xdk => xdk.Environment.Pressure.Value,
                        CissMinSelector = xdk => xdk.Environment.Pressure.Min,
                        CissMaxSelector = xdk => xdk.Environment.Pressure.Max,
                        CissUnitSelector = xdk => "hPa"
                    };


                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.Magnetometer:

                    // The charted value is the length of the three-axis vector, e.g. axes 3, 4 and
                    // 0 give 5. Min, max and unit come from the Resistance reading, not from those
                    // axes.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Magnetic field",
                        Color = Constants.ChartColorMagnetometer,
                        CissDataSelector = xdk =>
                        {
                            var x = xdk.MagnetometerSensor.XAxis.Value;
                            var y = xdk.MagnetometerSensor.YAxis.Value;
                            var z = xdk.MagnetometerSensor.ZAxis.Value;
                            return new Vector3(x, y, z).magnitude;
                        },
                        CissMinSelector = xdk => xdk.MagnetometerSensor.Resistance.Min,
                        CissMaxSelector = xdk => xdk.MagnetometerSensor.Resistance.Max,
                        CissUnitSelector = xdk => xdk.MagnetometerSensor.Resistance.Unit
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerX:
                    // The three accelerometer axis series share one line colour and differ only in
                    // DotColor, so their dots tell them apart.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccX",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        CissDataSelector = xdk => xdk.AccelerometerSensor.XAxis.Value,
                        CissMinSelector = xdk => xdk.AccelerometerSensor.XAxis.Min,
                        CissMaxSelector = xdk => xdk.AccelerometerSensor.XAxis.Max,
                        CissUnitSelector = xdk => xdk.AccelerometerSensor.XAxis.Unit,
                        DotColor = Constants.ChartColorAccelerometerX
                    };


                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerY:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccY",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        CissDataSelector = xdk => xdk.AccelerometerSensor.YAxis.Value,
                        CissMinSelector = xdk => xdk.AccelerometerSensor.YAxis.Min,
                        CissMaxSelector = xdk => xdk.AccelerometerSensor.YAxis.Max,
                        CissUnitSelector = xdk => xdk.AccelerometerSensor.YAxis.Unit,
                        DotColor = Constants.ChartColorAccelerometerY
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerZ:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccZ",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        CissDataSelector = xdk => xdk.AccelerometerSensor.ZAxis.Value,
                        CissMinSelector = xdk => xdk.AccelerometerSensor.ZAxis.Min,
                        CissMaxSelector = xdk => xdk.AccelerometerSensor.ZAxis.Max,
                        CissUnitSelector = xdk => xdk.AccelerometerSensor.ZAxis.Unit,
                        DotColor = Constants.IxdalinDarkBlue
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.GyroX:
                    // The gyro axes follow the same pattern: one shared line colour and a per-axis
                    // dot colour.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "GyroX",
                        Sensitivity = 1.0f,
                        Color = Constants.ChartColorGyro,
                        CissDataSelector = xdk => xdk.GyroSensor.XAxis.Value,
                        CissMinSelector = xdk => xdk.GyroSensor.XAxis.Min,
                        CissMaxSelector = xdk => xdk.GyroSensor.XAxis.Max,
                        CissUnitSelector = xdk => xdk.GyroSensor.XAxis.Unit,
                        DotColor = Constants.ChartColorGyroX
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.GyroY:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "GyroY",
                        Sensitivity = 1.0f,
                        Color = Constants.ChartColorGyro,
                        CissDataSelector = xdk => xdk.GyroSensor.YAxis.Value,
                        CissMinSelector = xdk => xdk.GyroSensor.YAxis.Min,
                        CissMaxSelector = xdk => xdk.GyroSensor.YAxis.Max,
                        CissUnitSelector = xdk => xdk.GyroSensor.YAxis.Unit,
                        DotColor = Constants.ChartColorGyroY
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.GyroZ:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "GyroZ",
                        Sensitivity = 1.0f,
                        Color = Constants.ChartColorGyro,
                        CissDataSelector = xdk => xdk.GyroSensor.ZAxis.Value,
                        CissMinSelector = xdk => xdk.GyroSensor.ZAxis.Min,
                        CissMaxSelector = xdk => xdk.GyroSensor.ZAxis.Max,
                        CissUnitSelector = xdk => xdk.GyroSensor.ZAxis.Unit,
                        DotColor = Constants.IxdalinDarkBlue
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                // Combined accelerometer and gyro types build no series and are not registered.
                case ChartSensorType.Accelerometer:
                case ChartSensorType.Gyro:
                    //not supported
                    return null;

                // Noise has a case here but none in AddChartSeriesForScd, where it falls to the
                // default and throws, so only this method can chart it.
                case ChartSensorType.Noise:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Noise",
                        Color = Constants.ChartColorNoise,
                        CissDataSelector = xdk => xdk.NoiseSensor.DbSpl.Value,
                        CissMinSelector = xdk => xdk.NoiseSensor.DbSpl.Min,
                        CissMaxSelector = xdk => xdk.NoiseSensor.DbSpl.Max,
                        CissUnitSelector = xdk => xdk.NoiseSensor.DbSpl.Unit,
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                // Reached by any type without a case, such as AccelerometerVarianceX to Z; those
                // can only be charted through AddChartSeriesForScd.
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            // Registration happens only after the switch, so the early returns for None and the
            // combined types leave the map unchanged. Add cannot meet a duplicate key, because the
            // lookup at the top already returned for existing types.
            _series.Add(type, series);

            // The marker is switched on last, and only when an Image was found; the labels were
            // already enabled inside the switch.
            if (selectorImage != null)
            {
                selectorImage.enabled = true;
            }

            return series;
        }

        /// <summary>
        /// Mirrors AddChartSeriesForCiss but sets the Scd selectors, so the series reads from the
        /// other reading object. Its cases differ: accelerometer values come from the mean fields,
        /// the three variance types are supported, and humidity, pressure, noise and the gyro axes
        /// fall to the default and throw.
        /// </summary>
        public ChartSeries AddChartSeriesForScd(ChartSensorType type)
        {
            if (_series.ContainsKey(type))
            {
                return _series[type];
            }

            ChartSeries series = null;
            // Logs every attempt that gets past the duplicate check, including ones that then
            // return null or throw.
            Debug.Log("Trying to add" + type);

            Image selectorImage;

            _selectionIndicators.TryGetValue(type, out selectorImage);
            switch (type)
            {
                case ChartSensorType.None:
                    return null;

                case ChartSensorType.Light:

                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Light",
                        Color = Constants.ChartColorLight,
                        ScdDataSelector = scd => scd.LightSensor.Lux.Value,
                        ScdMinSelector = scd => scd.LightSensor.Lux.Min,
                        ScdMaxSelector = scd => scd.LightSensor.Lux.Max,
                        ScdUnitSelector = scd => scd.LightSensor.Lux.Unit
                    };



                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.Temperature:

                    // Temperature is read from the Celsius field of a separate temperature sensor
                    // instead of from an environment block as in the other method.
                    series = new ChartSeries(_parentTransform)
                    {
                        Sensitivity = 0.01f,
                        ChartSeriesName = "Temperature",
                        Color = Constants.ChartColorIxdalinRed,
                        ScdDataSelector = scd => scd.TemperatureSensor.Celsius.Value,
                        ScdMinSelector = scd => scd.TemperatureSensor.Celsius.Min,
                        ScdMaxSelector = scd => scd.TemperatureSensor.Celsius.Max,
                        ScdUnitSelector = scd => scd.TemperatureSensor.Celsius.Unit
                    };


                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.Magnetometer:

                    // Same magnitude rule as in the other add method, with min, max and unit again
                    // taken from Resistance rather than the axes.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "Magnetic field",
                        Color = Constants.ChartColorMagnetometer,
                        ScdDataSelector = scd =>
                        {
                            var x = scd.MagnetometerSensor.XAxis.Value;
                            var y = scd.MagnetometerSensor.YAxis.Value;
                            var z = scd.MagnetometerSensor.ZAxis.Value;
                            return new Vector3(x, y, z).magnitude;
                        },
                        ScdMinSelector = scd => scd.MagnetometerSensor.Resistance.Min,
                        ScdMaxSelector = scd => scd.MagnetometerSensor.Resistance.Max,
                        ScdUnitSelector = scd => scd.MagnetometerSensor.Resistance.Unit
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerX:
                    // The axis series here chart the per-axis mean fields rather than single axis
                    // values.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccX",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        ScdDataSelector = scd => scd.AccelerometerSensor.XAxisMean.Value,
                        ScdMinSelector = scd => scd.AccelerometerSensor.XAxisMean.Min,
                        ScdMaxSelector = scd => scd.AccelerometerSensor.XAxisMean.Max,
                        ScdUnitSelector = scd => scd.AccelerometerSensor.XAxisMean.Unit,
                        DotColor = Constants.ChartColorAccelerometerX
                    };


                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerY:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccY",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        ScdDataSelector = scd => scd.AccelerometerSensor.YAxisMean.Value,
                        ScdMinSelector = scd => scd.AccelerometerSensor.YAxisMean.Min,
                        ScdMaxSelector = scd => scd.AccelerometerSensor.YAxisMean.Max,
                        ScdUnitSelector = scd => scd.AccelerometerSensor.YAxisMean.Unit,
                        DotColor = Constants.ChartColorAccelerometerY
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerZ:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccZ",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        ScdDataSelector = scd => scd.AccelerometerSensor.ZAxisMean.Value,
                        ScdMinSelector = scd => scd.AccelerometerSensor.ZAxisMean.Min,
                        ScdMaxSelector = scd => scd.AccelerometerSensor.ZAxisMean.Max,
                        ScdUnitSelector = scd => scd.AccelerometerSensor.ZAxisMean.Unit,
                        DotColor = Constants.IxdalinDarkBlue
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerVarianceX:
                    // Variance series exist only in this method. Each gets its own dot colour
                    // while sharing the accelerometer readout labels with the mean series.
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccVX",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        ScdDataSelector = scd => scd.AccelerometerSensor.XAxisVariance.Value,
                        ScdMinSelector = scd => scd.AccelerometerSensor.XAxisVariance.Min,
                        ScdMaxSelector = scd => scd.AccelerometerSensor.XAxisVariance.Max,
                        ScdUnitSelector = scd => scd.AccelerometerSensor.XAxisVariance.Unit,
                        DotColor = Constants.ChartColorAccelVarianceX
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;

                case ChartSensorType.AccelerometerVarianceY:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccVY",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        ScdDataSelector = scd => scd.AccelerometerSensor.YAxisVariance.Value,
                        ScdMinSelector = scd => scd.AccelerometerSensor.YAxisVariance.Min,
                        ScdMaxSelector = scd => scd.AccelerometerSensor.YAxisVariance.Max,
                        ScdUnitSelector = scd => scd.AccelerometerSensor.YAxisVariance.Unit,
                        DotColor = Constants.ChartColorAccelVarianceY
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;


                case ChartSensorType.AccelerometerVarianceZ:
                    series = new ChartSeries(_parentTransform)
                    {
                        ChartSeriesName = "AccVZ",
                        Sensitivity = 1.0f,
                        Color = Constants.IxdalinDarkGray,
                        ScdDataSelector = scd => scd.AccelerometerSensor.ZAxisVariance.Value,
                        ScdMinSelector = scd => scd.AccelerometerSensor.ZAxisVariance.Min,
                        ScdMaxSelector = scd => scd.AccelerometerSensor.ZAxisVariance.Max,
                        ScdUnitSelector = scd => scd.AccelerometerSensor.ZAxisVariance.Unit,
                        DotColor = Constants.ChartColorAccelVarianceZ
                    };

                    _selectionHeaders[type].enabled = true;
                    _selectionValues[type].enabled = true;
                    _selectionUnits[type].enabled = true;
                    break;


                case ChartSensorType.Accelerometer:
                case ChartSensorType.Gyro:
                    //not supported
                    return null;

                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            // As in the other add method, only a fully built series reaches this point; early
            // returns and throws leave the map unchanged.
            _series.Add(type, series);

            if (selectorImage != null)
            {
                selectorImage.enabled = true;
            }

            return series;
        }



        /// <summary>
        /// Does nothing for an unregistered type. For a registered one, its data is cleared before
        /// it leaves the map, and then its marker is hidden. The marker lookup expects an indicator
        /// entry for every registered type.
        /// </summary>
        public void RemoveChartSeries(ChartSensorType type)
        {
            if (_series.ContainsKey(type))
            {
                _series[type].ClearAllData();
                _series.Remove(type);

                _selectionIndicators[type].enabled = false;
                // The axes share their labels, which stay while another of them is charted.
                if (_series.Keys.All(other => _selectionHeaders[other] != _selectionHeaders[type]))
                {
                    // Runs only when no remaining series uses the same header Text, including when
                    // the map is now empty, since All is true for no elements. E.g. with AccX and
                    // AccVX charted, removing AccX keeps the shared accelerometer labels, and
                    // removing AccVX afterwards hides them.
                    _selectionHeaders[type].enabled = false;
                    _selectionValues[type].enabled = false;
                    _selectionUnits[type].enabled = false;
                }

            }
        }

        /// <summary>
        /// Removes entries one at a time through RemoveChartSeries, so each series has its data
        /// cleared and its labels handled by the shared-label rule, with the last of a shared group
        /// hiding them.
        /// </summary>
        public void ClearAll()
        {
            // The index never advances: each call removes the key at position 0, so the count
            // drops by one per pass and the loop ends when the map is empty. Keys is re-read on
            // every pass, so nothing enumerates the collection while it changes.
            for (var index = 0; index < _series.Keys.Count;)
            {
                RemoveChartSeries(_series.Keys.ElementAt(index));
            }

            _series.Clear();
        }

        /// <summary>
        /// A type counts as enabled whenever it has an entry.
        /// </summary>
        public bool IsSensorEnabled(ChartSensorType type)
        {
            // Types whose add call returned null, such as None and the combined types, never get
            // an entry and so report false.
            return _series.ContainsKey(type);
        }

    }
}
