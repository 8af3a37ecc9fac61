/*
 * Plots live sensor readings from the current device object (an Xdk or an SCD) as line series
 * inside a dialog, and keeps header colours and value texts beside the chart up to date.
 * InitializeSeries, reached through Show or OnSwitchSource, creates and clears the data source and
 * resets the time axis that the other methods read. Each frame, Update first drops series whose
 * sensor groups are deselected. It then pans for one touch, pinch-zooms for two, or otherwise
 * appends one point per series unless paused. After that, RescaleAll maps the points into chart
 * pixels and UpdateLabels refreshes the grid and value texts. The visible range
 * (_currentMin/_currentMax), the rolling window width and the pause bookkeeping are shared by
 * every step.
 */
using Assets.Model;
using Assets.Plugins.Android;
using Assets.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

#pragma warning disable 0618

namespace Assets.Presentation.Controllers.Chart
{
    /// <summary>
    /// Dialog controller that owns the chart: the background grid, the data source with its series,
    /// the visible data range, and the touch state used for panning and zooming.
    /// </summary>
    public class ChartController : DialogControllerBase
    {
        // other consts
        private const float RandomMagnitude = 10f;
        /// <summary>
        /// Fraction passed to Vector2.Lerp when moving range bounds. At 0.5 a bound covers half the
        /// remaining distance per call, so a max of 10 chasing 20 becomes 15, then 17.5.
        /// </summary>
        private const float MinMaxLerpSpeed = 0.5f;

        /// <summary>
        /// Background grid and axis labels; InitiateChartDisplay rebuilds it for the current chart
        /// size.
        /// </summary>
        private readonly ChartGrid _grid = new ChartGrid();

        //--- status
        private bool _autoScaleY = true;

        /// <summary>
        /// Upper corner of the visible range in data units, x in seconds since measurement start
        /// and y in sensor units; all drawing and panning is relative to it and _currentMin.
        /// </summary>
        private Vector2 _currentMax;
        /// <summary>
        /// Lower corner of the visible range; together with _currentMax it defines the span that
        /// pixel mapping divides by.
        /// </summary>
        private Vector2 _currentMin;
        private ChartDataSource _dataSource;
        /// <summary>
        /// Origin of the x axis; new points get x = seconds since this moment minus paused time.
        /// </summary>
        private DateTime _globalMeasurmentStart;
        private bool _isPaused;
        /// <summary>
        /// Total time spent paused, summed over all pauses since InitializeSeries last reset it.
        /// </summary>
        private TimeSpan _pauseDuration;
        /// <summary>
        /// Moment the current pause began; read when the chart resumes.
        /// </summary>
        private DateTime _pauseStart;
        private bool _rollingWindowEnabled = true;
        /// <summary>
        /// Width in seconds of the x window kept while rolling is enabled; RescaleAll keeps
        /// _currentMin.x at least _currentMax.x minus this.
        /// </summary>
        private float _rollingWindowWidth;

        /// <summary>
        /// Previous position of the second finger; Vector2.zero marks that no pinch is in progress.
        /// </summary>
        private Vector2 _touchOnePrevPos = Vector2.zero;
        /// <summary>
        /// Previous position of the first finger, shared by pan and pinch; Vector2.zero marks that
        /// a gesture has to start over.
        /// </summary>
        private Vector2 _touchZeroPrevPos = Vector2.zero;
        private bool isCalledFirstTime;
        private bool isGridDrawn;

        /// <summary>
        /// Size of this chart's own RectTransform, used as the pixel extent when mapping data to
        /// positions and touch movement to data units.
        /// </summary>
        private Vector2 ScreenSize
        {
            get { return ((RectTransform) transform).sizeDelta; }
        }

        /// <summary>
        /// Marks the dialog as staying open, shows it, then builds the grid and series before
        /// colouring the header texts.
        /// </summary>
        public void Show()
        {
            VisibleUntilExplicitlyClosed = true;
            ShowDialog();

            InitiateChartDisplay();
            SetValueColors();
        }

        /// <summary>
        /// ResizeChartPanel runs first so that ScreenSize already reflects the resized panel when
        /// the grid is generated.
        /// </summary>
        private void InitiateChartDisplay()
        {
            // create background grid
            ResizeChartPanel();

            // Clears labels from an earlier showing so that reopening the dialog does not add a
            // second set.
            if (_grid.VLabels.Count > 0 || _grid.HLabels.Count > 0)
            {
                _grid.ClearGrid();
            }
            _grid.Generate(ScreenSize);
            // Starts from empty series and a fresh time origin each time the chart is shown.
            InitializeSeries();
        }

        /// <summary>
        /// Colours each sensor header text and writes a coloured axis legend for the gyro and
        /// accelerometer panels.
        /// </summary>
        private void SetValueColors()
        {
            GameObject.Find("HygrometerHeaderText").GetComponent<Text>().color = Constants.ChartColorHygrometer;
            GameObject.Find("ThermometerHeaderText").GetComponent<Text>().color = Constants.ChartColorIxdalinRed;
            GameObject.Find("ManometerHeaderText").GetComponent<Text>().color = Constants.ChartColorManometer;
            GameObject.Find("MagnetometerHeaderText").GetComponent<Text>().color = Constants.ChartColorMagnetometer;
            GameObject.Find("LightHeaderText").GetComponent<Text>().color = Constants.ChartColorLight;
            GameObject.Find("NoiseHeaderText").GetComponent<Text>().color = Constants.ChartColorNoise;

            // Unity rich-text tags colour each axis label; ConvertRgbToHex supplies the hex digits
            // written after '#'.
            GameObject.Find("GyroUnitsText").GetComponent<Text>().text =
                string.Format("<color=#{0}><size=15>X:</size></color>\n<color=#{1}><size=15>Y:</size></color>\n<color=#{2}><size=15>Z:  </size></color>",
                    Constants.ChartColorGyroX.ConvertRgbToHex(),
                    Constants.ChartColorGyroY.ConvertRgbToHex(),
                    Constants.IxdalinDarkBlue.ConvertRgbToHex());

            // The Xdk legend has three axis lines; the SCD legend has six, mean X/Y/Z then
            // variance X/Y/Z, matching the order written by UpdateScdLabels.
            if (BluetoothDevice is Xdk)
            {
                GameObject.Find("AccelerometerUnitsText").GetComponent<Text>().text =
                string.Format("<color=#{0}><size=15>X:</size></color>\n<color=#{1}><size=15>Y:</size></color>\n<color=#{2}><size=15>Z:  </size></color>",
                    Constants.ChartColorAccelerometerX.ConvertRgbToHex(),
                    Constants.ChartColorAccelerometerY.ConvertRgbToHex(),
                    Constants.IxdalinDarkBlue.ConvertRgbToHex());
            }
            else if (BluetoothDevice is SCD)
            {
                GameObject.Find("AccelerometerUnitsText").GetComponent<Text>().text =
                 string.Format("<color=#{0}><size=15>Mean X:</size></color>\n<color=#{1}><size=15>Mean Y:</size></color>\n<color=#{2}><size=15>Mean Z:  </size></color>\n" +
                 "<color=#{3}><size=15>Variance X:</size></color>\n<color=#{4}><size=15>Variance Y:</size></color>\n<color=#{5}><size=15>Variance Z:  </size></color>",
                     Constants.ChartColorAccelerometerX.ConvertRgbToHex(),
                     Constants.ChartColorAccelerometerY.ConvertRgbToHex(),
                     Constants.IxdalinDarkBlue.ConvertRgbToHex(),
                      Constants.ChartColorAccelVarianceX.ConvertRgbToHex(),
                     Constants.ChartColorAccelVarianceY.ConvertRgbToHex(),
                     Constants.ChartColorAccelVarianceZ.ConvertRgbToHex());
            }
        }

     
        /// <summary>
        /// Flips the paused state; UpdateGraphRunningStatus then records the pause start or adds
        /// the elapsed pause.
        /// </summary>
        public void OnPauseResume()
        {
            _isPaused = !_isPaused;
            UpdateGraphRunningStatus();
        }

        /// <summary>
        /// Requires _isPaused to be set before the call. Example: paused at 10:00:00 and resumed at
        /// 10:00:05 adds 5 s to _pauseDuration, so AddNewDataPoint continues x where the chart
        /// stopped.
        /// </summary>
        private void UpdateGraphRunningStatus()
        {
            UpdateButtonStatus();
            if (_isPaused)
            {
                _pauseStart = DateTime.Now;
            }
            else
            {
                // Pause time adds up over several pauses so that new x values continue from where
                // the chart stopped. OnStop and OnStart change the state only when it differs.
                _pauseDuration += DateTime.Now - _pauseStart;
            }
        }

        /// <summary>
        /// The guard keeps a second stop from moving _pauseStart forward, which would lose the time
        /// already paused.
        /// </summary>
        public void OnStop()
        {
            if (_isPaused)
            {
                return;
            }
            _isPaused = true;
            UpdateGraphRunningStatus();
        }

        public void OnStart()
        {
            if (!_isPaused)
            {
                return;
            }
            _isPaused = false;
            UpdateGraphRunningStatus();
        }

        /// <summary>
        /// Only the flag and the buttons change; RescaleAll reads the flag on its next call.
        /// </summary>
        public void OnToggleAutoscale()
        {
            _autoScaleY = !_autoScaleY;
            UpdateButtonStatus();
        }

        /// <summary>
        /// Captures the width currently shown, so the rolling window keeps the present zoom instead
        /// of the default width. Example: min.x 3 and max.x 13 give a width of 10.
        /// </summary>
        public void OnToggleRollingWindow()
        {
            _rollingWindowEnabled = !_rollingWindowEnabled;
            _rollingWindowWidth = _currentMax.x - _currentMin.x;
            UpdateButtonStatus();
        }

        /// <summary>
        /// Re-running InitializeSeries clears every series and restarts the time axis and pause
        /// totals.
        /// </summary>
        public void OnSwitchSource()
        {
            UpdateButtonStatus();
            InitializeSeries();
        }


        /// <summary>
        /// enables or disables the chart series passed as argument
        /// </summary>
        public void ToggleSensor(string sensor)
        {
            // Stores the sensor string on the device before toggling the matching series.
            BluetoothDevice.DummyValuetoDisplay = sensor;
            toggleSensor(sensor);
        }

        /// <summary>
        /// disables a chart series
        /// </summary>
        public void DisableSensor(string sensor)
        {
            toggleSensor(sensor, forceDisabled: true);
        }

        /// <summary>
        /// enables a chart series
        /// </summary>
        public void EnableSensor(string sensor)
        {
            toggleSensor(sensor, forceEnabled: true);
        }

        /// <summary>
        /// Does nothing while the dialog is not enabled. The string must match a ChartSensorType
        /// name exactly, because Enum.Parse is case-sensitive and throws ArgumentException
        /// otherwise.
        /// </summary>
        private void toggleSensor(string sensor, bool forceDisabled = false, bool forceEnabled = false)
        {
            if (!IsEnabled)
            {
                return;
            }

            Debug.Log("Toogle chart series: " + sensor);
            var sensorType = (ChartSensorType)Enum.Parse(typeof(ChartSensorType), sensor);
            var charts = new List<ChartSensorType>();

            // special case for x, y, z components for accelerometer and gyroskop
            if (sensorType == ChartSensorType.Accelerometer)
            {
                // Accelerometer expands to its three axis series, and to the three variance series
                // as well when the device is an SCD.
                charts.Add(ChartSensorType.AccelerometerX);
                charts.Add(ChartSensorType.AccelerometerY);
                charts.Add(ChartSensorType.AccelerometerZ);
                if (BluetoothDevice is SCD)
                {
                    charts.Add(ChartSensorType.AccelerometerVarianceX);
                    charts.Add(ChartSensorType.AccelerometerVarianceY);
                    charts.Add(ChartSensorType.AccelerometerVarianceZ);
                }
                else
                {
                    charts.Remove(ChartSensorType.AccelerometerVarianceX);
                    charts.Remove(ChartSensorType.AccelerometerVarianceY);
                    charts.Remove(ChartSensorType.AccelerometerVarianceZ);
                }
            }
            else if (sensorType == ChartSensorType.Gyro)
            {
                charts.Add(ChartSensorType.GyroX);
                charts.Add(ChartSensorType.GyroY);
                charts.Add(ChartSensorType.GyroZ);
            }
            else
            {
                charts.Add(sensorType);
            }
            // enable / disable charts
            foreach (var chart in charts)
            {
                // Without a force flag each series flips its state; a force flag sets it.
                var isEnabled = _dataSource.IsSensorEnabled(chart);
                // With no flag, an enabled series is disabled and a disabled one is enabled.
                // forceDisabled is tested first, so it wins when both flags are set.
                if ((isEnabled && !forceEnabled) || forceDisabled)
                {
                    disableChart(chart);
                }
                else if (!isEnabled || forceEnabled)
                {
                    enableChart(chart);
                }
            }

            // The y unit joins the units of all remaining series and skips empty ones, so units
            // "a" and "b" give "(a, b)".
            _grid.UnitX = "Time (s)";
            if (BluetoothDevice is Xdk)
            {
                _grid.UnitY = "(" + string.Join(", ", _dataSource.Series.Select(x => x.CissUnitSelector(BluetoothDevice as Xdk)).Where(x => !string.IsNullOrEmpty(x)).ToArray()) + ")";
            }
            else
            {
                _grid.UnitY = "(" + string.Join(", ", _dataSource.Series.Select(x => x.ScdUnitSelector(BluetoothDevice as SCD)).Where(x => !string.IsNullOrEmpty(x)).ToArray()) + ")";
            }
            // Refreshes grid labels and value texts so the new axis units appear at once.
            UpdateLabels();
        }

        /// <summary>
        /// Removes the series of this type from the data source; UpdateSensorSelections calls this
        /// for each deselected type on every frame.
        /// </summary>
        private void disableChart(ChartSensorType chartType)
        {
            _dataSource.RemoveChartSeries(chartType);
        }

        /// <summary>
        /// Adds a series through the device-specific factory on the data source and widens the
        /// visible range so the series' expected minimum and maximum fit. x max becomes at least 1
        /// s and x min is reset to 0.
        /// </summary>
        private void enableChart(ChartSensorType chartType)
        {
            ChartSeries series = null;
            if (BluetoothDevice is Xdk)
            {
                var device = BluetoothDevice as Xdk;
                // A null series means no series exists for this type, so the visible range is left
                // unchanged.
                series = _dataSource.AddChartSeriesForCiss(chartType);
                // A type without a series of its own (None) leaves the chart as it is.
                if (series == null)
                {
                    return;
                }
                BluetoothDevice.DummyValuetoDisplay = "Noise sensor enabled";
                 // rescale display
                _currentMax = new Vector2(
                Mathf.Max(_currentMax.x, 1f),
                Math.Max(_currentMax.y, series.CissMaxSelector(device)));

                // x min returns to 0, so after enabling a series the view shows from the start of
                // the measurement until the rolling window narrows it.
                _currentMin = new Vector2(
                0f,
                Math.Min(_currentMin.y, series.CissMinSelector(device)));
            }
            else if (BluetoothDevice is SCD)
            {
                var device = BluetoothDevice as SCD;
                series = _dataSource.AddChartSeriesForScd(chartType);
                if (series == null)
                {
                    return;
                }
                BluetoothDevice.DummyValuetoDisplay = "Noise sensor enabled";
                // rescale display
                _currentMax = new Vector2(
                Mathf.Max(_currentMax.x, 1f),
                Math.Max(_currentMax.y, series.ScdMaxSelector(device)));

                _currentMin = new Vector2(
                0f,
                Math.Min(_currentMin.y, series.ScdMinSelector(device)));
            }
        }

        /// <summary>
        /// The data source is created once on first use and then reused, so later calls only clear
        /// it. Both range corners start at (0, 1), so the span is zero until AddNewDataPoint moves
        /// them apart.
        /// </summary>
        private void InitializeSeries()
        {
            _dataSource = _dataSource ?? new ChartDataSource(transform);
            _dataSource.ClearAll();

            _globalMeasurmentStart = DateTime.Now;
            // Setting _pauseStart to the new origin keeps pause bookkeeping consistent if the
            // chart is already paused.
            _pauseStart = _globalMeasurmentStart;
            _pauseDuration = TimeSpan.Zero;
            _currentMin = Vector2.up;
            _currentMax = Vector2.up;
            // Rolling window width returns to the default of RandomMagnitude seconds.
            _rollingWindowWidth = RandomMagnitude;
            RescaleAll(ScreenSize);
            UpdateLabels();
        }

        /// <summary>
        /// Fits the view to every stored point of every series and resets the rolling width. With
        /// no points at all the range is left unchanged.
        /// </summary>
        public void OnReset()
        {
            var points = new List<Vector2>();
            foreach (var series in _dataSource.Series)
            {
                points.AddRange(series.SeriesData);
            }
            if (points.Count == 0)
            {
                return;
            }
            _currentMin = new Vector2(points.Min(v => v.x), points.Min(v => v.y));
            _currentMax = new Vector2(points.Max(v => v.x), points.Max(v => v.y));
            _rollingWindowWidth = RandomMagnitude;
            RescaleAll(ScreenSize);
            UpdateLabels();
        }

        /// <summary>
        /// The play button shows the action available: "Start chart" while paused and "Stop chart"
        /// while running. Exactly one of the two rolling-window images is visible, the Off image
        /// while rolling is enabled.
        /// </summary>
        private void UpdateButtonStatus()
        {
            if (_isPaused)
            {
                GameObject.Find("ButtonPlay").GetComponent<Image>().color = Constants.IxdalinLightBlue;
                GameObject.Find("ButtonPlay").GetComponentInChildren<Text>().text = "Start chart";
            }
            else
            {
                GameObject.Find("ButtonPlay").GetComponent<Image>().color = Constants.IxdalinDarkBlue;
                GameObject.Find("ButtonPlay").GetComponentInChildren<Text>().text = "Stop chart";
            }
            GameObject.Find("ButtonRollingWindowOff").GetComponent<Image>().enabled = _rollingWindowEnabled;
            GameObject.Find("ButtonRollingWindowOn").GetComponent<Image>().enabled = !_rollingWindowEnabled;
        }

        /// <summary>
        /// Calls the base Start so the dialog's own setup runs, then sets the button states to
        /// match the initial flags.
        /// </summary>
        private void Start()
        {
            base.Start();
            UpdateButtonStatus();
        }

        /// <summary>
        /// Sensor selections are applied every frame, even while the dialog is disabled. One touch
        /// pans, two touches zoom, and any other count, including three or more, appends data
        /// unless paused.
        /// </summary>
        private void Update()
        {
            // chart event handling
            UpdateSensorSelections();
            if (!IsEnabled)
            {
                return;
            }

            var screenSize = ScreenSize;
            if (Input.touchCount == 1) // in touch, both in handheld and in editor for mouse
            {
                HandlePan(screenSize);
                RescaleAll(screenSize);
                UpdateLabels();
            }
            else if (Input.touchCount == 2) // two fingers, only zoom on android
            {
                HandlePinchToZoom(screenSize);
                RescaleAll(screenSize);
                UpdateLabels();
            }
            else
            {
                // normal mode adding points
                if (_isPaused)
                {
                    return;
                }
                // New points are only added while no one or two finger gesture is active, so
                // panning or zooming holds the data still.
                AddNewDataPoint();
                RescaleAll(screenSize);
                UpdateLabels();
            }
        }

        // check if sensor types are disaled in options and update chart display
        private void UpdateSensorSelections()
        {
            if (_dataSource == null)
            {
                return;
            }

            if (!IsAcceleroMeterSelected())
            {
                // Relies on ChartSensorType declaring AccelerometerX through
                // AccelerometerVarianceZ consecutively, so every type in between is removed.
                for (var axis = ChartSensorType.AccelerometerX; axis <= ChartSensorType.AccelerometerVarianceZ; axis++)
                {
                    disableChart(axis);
                }
            }
            if (!IsMagnetoMeterSelected())
            {
                disableChart(ChartSensorType.Magnetometer);
            }

            if (BluetoothDevice is Xdk)
            {
                var device = BluetoothDevice as Xdk;
                if (!device.IsEnvironmentSelected)
                {
                    disableChart(ChartSensorType.Humidity);
                    disableChart(ChartSensorType.Temperature);
                    disableChart(ChartSensorType.Pressure);
                    disableChart(ChartSensorType.Light);
                    disableChart(ChartSensorType.Noise);
                }
                if (!device.IsGyroScopeSelected)
                {
                    // Same reliance on GyroX through GyroZ being consecutive enum values.
                    for (var axis = ChartSensorType.GyroX; axis <= ChartSensorType.GyroZ; axis++)
                    {
                        disableChart(axis);
                    }
                }

            }
            else if (BluetoothDevice is SCD)
            {
                var device = BluetoothDevice as SCD;

                if (!device.IsLightSelected)
                {
                    disableChart(ChartSensorType.Light);
                }

                if (!device.IsTemperatureSelected)
                {
                    disableChart(ChartSensorType.Temperature);
                }
            }
        }

        /// <summary>
        /// Sets the parent panel's right offset per device type, then sizes the chart to fill the
        /// parent from its own anchored position. Example: a parent 1000 wide with
        /// anchoredPosition.x 50 gives a chart 950 wide.
        /// </summary>
        private void ResizeChartPanel()
        {
            var rt = transform.GetComponent<RectTransform>();
            if (rt != null)
            {
                var parent_rt = transform.parent.GetComponent<RectTransform>();

                if (BluetoothDevice is SCD)
                {
                    parent_rt.offsetMax = new Vector2(-60, parent_rt.offsetMax.y);
                }
                else
                {
                    parent_rt.offsetMax = new Vector2(-360, parent_rt.offsetMax.y);
                }

                var x = parent_rt.rect.width - rt.anchoredPosition.x;
                var y = parent_rt.rect.height - rt.anchoredPosition.y;
                rt.sizeDelta = new Vector2(x, y);
            }
        }

        /// <summary>
        /// The frame in which either finger lands, or in which no earlier positions exist, only
        /// records positions. Later frames zoom by prevOffSet / currOffset, so spreading the
        /// fingers from 100 to 200 pixels apart gives scale 0.5 and halves the span.
        /// </summary>
        private void HandlePinchToZoom(Vector2 screenSize)
        {
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            if (touchOne.phase == TouchPhase.Began || touchZero.phase == TouchPhase.Began || _touchZeroPrevPos == Vector2.zero || _touchOnePrevPos == Vector2.zero)
            {
                // change not ready yet, stop
                _touchZeroPrevPos = touchZero.position;
                _touchOnePrevPos = touchOne.position;
                return;
            }

            // Pinch centre in pixels, averaged over the current and previous frames to reduce
            // jitter.
            var pinchScreen = ((touchOne.position + touchZero.position) / 2f + (_touchOnePrevPos + _touchZeroPrevPos) / 2f) / 2f;
            var prevOffSet = (_touchZeroPrevPos - _touchOnePrevPos).magnitude;
            var currOffset = (touchZero.position - touchOne.position).magnitude;
            var scale = prevOffSet / currOffset;

            // scale towards center between fingers
            var pinchBot = pinchScreen + (screenSize - pinchScreen) * scale;
            var pinchTop = pinchScreen * (1 - scale);
            var mapping = new Vector2(1 / screenSize.x, 1 / screenSize.y);
            // Both ends are computed from the span before the pinch.
            var span = _currentMax - _currentMin;
            _currentMax = Vector2.Scale(Vector2.Scale(pinchBot, span), mapping) + _currentMin;
            _currentMin = Vector2.Scale(Vector2.Scale(pinchTop, span), mapping) + _currentMin;

            _touchOnePrevPos = touchOne.position;
            _touchZeroPrevPos = touchZero.position;
            // The rolling window adopts the zoomed width, so the next RescaleAll keeps this zoom
            // instead of snapping back.
            _rollingWindowWidth = _currentMax.x - _currentMin.x;
        }

        /// <summary>
        /// Shifts the range opposite to the finger so the content follows it. Pixels are converted
        /// to data units using the current span over the chart size.
        /// </summary>
        private void HandlePan(Vector2 screenSize)
        {
            var touch = Input.GetTouch(0);

            // Lifting or cancelling the touch clears the previous position, so the next touch
            // starts a new drag instead of jumping.
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                // end of drag
                _touchZeroPrevPos = Vector2.zero;
                return;
            }
            if (touch.phase == TouchPhase.Began || _touchZeroPrevPos == Vector2.zero)
            {
                // start of new drag
                _touchZeroPrevPos = touch.position;
                return;
            }

            // Example: 20 s over 1000 px is 0.02 s per pixel. A finger moving 100 px right gives
            // dif.x = -2, so the view moves 2 s earlier.
            var mapping = Vector2.Scale(_currentMax - _currentMin, new Vector2(1 / screenSize.x, 1 / screenSize.y));
            var dif = Vector2.Scale(_touchZeroPrevPos - touch.position, mapping);
            _currentMin += dif;
            _currentMax += dif;
            _touchZeroPrevPos = touch.position;
        }

        /// <summary>
        /// Reads each series' current value from the device through its device-specific selector
        /// and appends it as a point, or moves the last point instead. The visible bounds then ease
        /// toward the new point.
        /// </summary>
        private void AddNewDataPoint()
        {
            // Subtracting paused time makes x continue where it stopped instead of jumping by the
            // length of the pause.
            var now = DateTime.Now - _pauseDuration;
            foreach (var chartSeries in _dataSource.Series)
            {
                var newY = 0f;
                if (BluetoothDevice is Xdk)
                {
                    newY = chartSeries.CissDataSelector(BluetoothDevice as Xdk);
                }
                else
                {
                    newY = chartSeries.ScdDataSelector(BluetoothDevice as SCD);
                }
                // X is seconds since the measurement start with paused time removed.
                var newPoint = new Vector2((float)(now - _globalMeasurmentStart).TotalSeconds, newY);

                var lastDataPoint = chartSeries.SeriesData.LastOrDefault();
                var updatedLastPoint = false;
                // A reading within Sensitivity of the last point, on a series with more than 2
                // points, moves the last point when the last addition was less than a second ago.
                // Example: Sensitivity 0.5, last y 20.0 and new y 20.3 move the last point.
                // LastSeriesPoint is only set on additions, so a flat stretch still gains a point
                // about every second.
                if (chartSeries.SeriesData.Count > 2 && Mathf.Abs(lastDataPoint.y - newY) < chartSeries.Sensitivity)
                {
                    if (DateTime.Now.AddSeconds(-1) < chartSeries.LastSeriesPoint)
                    {
                        chartSeries.UpdateLastPoint(newPoint);
                        updatedLastPoint = true;
                    }
                }

                if (!updatedLastPoint)
                {
                    chartSeries.AddDataPoint(newPoint);
                    chartSeries.LastSeriesPoint = DateTime.Now;
                }

                // update extremes of chart
                _currentMax = Vector2.Lerp(
                    _currentMax,
                    new Vector2(Mathf.Max(_currentMax.x, newPoint.x), Mathf.Max(_currentMax.y, newPoint.y)),
                    MinMaxLerpSpeed);
                _currentMin = Vector2.Lerp(
                    _currentMin,
                    new Vector2(Mathf.Min(_currentMin.x, newPoint.x), Mathf.Min(_currentMin.y, newPoint.y)),
                    MinMaxLerpSpeed);
            }
        }

        /// <summary>
        /// Grid labels are drawn from the current range first, then the device-specific value texts
        /// are refreshed.
        /// </summary>
        private void UpdateLabels()
        {
            _grid.UpdateLabels(_currentMin, _currentMax);
            if (BluetoothDevice is Xdk)
            {
                UpdateXdkLabels();
            }
            else if (BluetoothDevice is SCD)
            {
                UpdateScdLabels();
            }
        }

        /// <summary>
        /// Environment and light panels show min, max and current value, each with its unit on its
        /// own line. Magnetometer shows the three axes plus the vector magnitude; accelerometer and
        /// gyro show the three axes only.
        /// </summary>
        private void UpdateXdkLabels()
        {
            var dev = BluetoothDevice as Xdk;
            if (dev != null)
            {
                GameObject.Find("HygrometerValueText").GetComponent<Text>().text =
                    $"{dev.Environment.Humidity.Min} {dev.Environment.Humidity.Unit}{Environment.NewLine}{dev.Environment.Humidity.Max} {dev.Environment.Humidity.Unit}{Environment.NewLine}{dev.Environment.Humidity.Value} {dev.Environment.Humidity.Unit}{Environment.NewLine}";

                GameObject.Find("ThermometerValueText").GetComponent<Text>().text =
                    $"{dev.Environment.Temperature.Min} {dev.Environment.Temperature.Unit}{Environment.NewLine}{dev.Environment.Temperature.Max} {dev.Environment.Temperature.Unit}{Environment.NewLine}{dev.Environment.Temperature.Value} {dev.Environment.Temperature.Unit}{Environment.NewLine}";

                GameObject.Find("ManometerValueText").GetComponent<Text>().text =
                    $"{dev.Environment.Pressure.Min} {dev.Environment.Pressure.Unit}{Environment.NewLine}{dev.Environment.Pressure.Max} {dev.Environment.Pressure.Unit}{Environment.NewLine}{dev.Environment.Pressure.Value} {dev.Environment.Pressure.Unit}{Environment.NewLine}";

                // Magnitude is sqrt(x² + y² + z²) of the three current axis values.
                GameObject.Find("MagnetometerValueText").GetComponent<Text>().text =
                    $"{dev.MagnetometerSensor.XAxis.Value}{Environment.NewLine}{dev.MagnetometerSensor.YAxis.Value}{Environment.NewLine}{dev.MagnetometerSensor.ZAxis.Value}{Environment.NewLine}{new Vector3(dev.MagnetometerSensor.XAxis.Value, dev.MagnetometerSensor.YAxis.Value, dev.MagnetometerSensor.ZAxis.Value).magnitude}{Environment.NewLine}";

                GameObject.Find("LightValueText").GetComponent<Text>().text =
                    $"{dev.LightSensor.Lux.Min} {dev.LightSensor.Lux.Unit}{Environment.NewLine}{dev.LightSensor.Lux.Max} {dev.LightSensor.Lux.Unit}{Environment.NewLine}{dev.LightSensor.Lux.Value} {dev.LightSensor.Lux.Unit}{Environment.NewLine}";

                GameObject.Find("AccelerometerValueText").GetComponent<Text>().text =
                    $"{dev.AccelerometerSensor.XAxis.Value}{Environment.NewLine}{dev.AccelerometerSensor.YAxis.Value}{Environment.NewLine}{dev.AccelerometerSensor.ZAxis.Value}{Environment.NewLine}";

                GameObject.Find("GyroValueText").GetComponent<Text>().text =
                   $"{dev.GyroSensor.XAxis.Value}{Environment.NewLine}{dev.GyroSensor.YAxis.Value}{Environment.NewLine}{dev.GyroSensor.ZAxis.Value}{Environment.NewLine}";

                // The noise panel shows only the current value and its unit.
                GameObject.Find("NoiseValueText").GetComponent<Text>().text = dev.NoiseSensor.DbSpl.Value + " " + dev.NoiseSensor.DbSpl.Unit + Environment.NewLine;
            }
        }

        /// <summary>
        /// SCD fills only the thermometer, magnetometer, light and accelerometer panels. The
        /// accelerometer text lists means then variances, six lines in the legend's order.
        /// </summary>
        private void UpdateScdLabels()
        {
            var dev = BluetoothDevice as SCD;
            if (dev != null)
            {
                GameObject.Find("ThermometerValueText").GetComponent<Text>().text =
                    $"{dev.TemperatureSensor.Celsius.Min} {dev.TemperatureSensor.Celsius.Unit}{Environment.NewLine}{dev.TemperatureSensor.Celsius.Max} {dev.TemperatureSensor.Celsius.Unit}{Environment.NewLine}{dev.TemperatureSensor.Celsius.Value} {dev.TemperatureSensor.Celsius.Unit}{Environment.NewLine}";

                GameObject.Find("MagnetometerValueText").GetComponent<Text>().text =
                    $"{dev.MagnetometerSensor.XAxis.Value}{Environment.NewLine}{dev.MagnetometerSensor.YAxis.Value}{Environment.NewLine}{dev.MagnetometerSensor.ZAxis.Value}{Environment.NewLine}{new Vector3(dev.MagnetometerSensor.XAxis.Value, dev.MagnetometerSensor.YAxis.Value, dev.MagnetometerSensor.ZAxis.Value).magnitude}{Environment.NewLine}";

                GameObject.Find("LightValueText").GetComponent<Text>().text =
                    $"{dev.LightSensor.Lux.Min} {dev.LightSensor.Lux.Unit}{Environment.NewLine}{dev.LightSensor.Lux.Max} {dev.LightSensor.Lux.Unit}{Environment.NewLine}{dev.LightSensor.Lux.Value} {dev.LightSensor.Lux.Unit}{Environment.NewLine}";
                
                GameObject.Find("AccelerometerValueText").GetComponent<Text>().text =
                    $"{dev.AccelerometerSensor.XAxisMean.Value}{Environment.NewLine}{dev.AccelerometerSensor.YAxisMean.Value}{Environment.NewLine}{dev.AccelerometerSensor.ZAxisMean.Value}{Environment.NewLine}" +
                    $"{dev.AccelerometerSensor.XAxisVariance.Value}{Environment.NewLine}{dev.AccelerometerSensor.YAxisVariance.Value}{Environment.NewLine}{dev.AccelerometerSensor.ZAxisVariance.Value}{Environment.NewLine}";
            }
        }

        /// <summary>
        /// Runs in three stages: the rolling window narrows x, auto-scale eases y toward the
        /// visible points, and then each line and dot image is clipped and placed in chart pixels.
        /// </summary>
        private void RescaleAll(Vector2 screenSize)
        {
            // rescale x axis
            if (_rollingWindowEnabled)
            {
                // Only raises min.x. Example: max.x 25 and width 10 give at least 15; a min.x
                // already at 18 stays.
                _currentMin.x = Math.Max(_currentMin.x, _currentMax.x - _rollingWindowWidth);
            }

            // rescale y axis
            if (_autoScaleY)
            {
                // Auto-scale uses only the points inside the current x range. With none visible
                // the y range stays as it is.
                var seriesPoints =
                    _dataSource.Series.SelectMany(s => s.SeriesData.Where(v => v.x >= _currentMin.x && v.x <= _currentMax.x)).ToList();
                if (seriesPoints.Any())
                {
                    var prevMax = seriesPoints.Max(v => v.y);
                    var prevMin = seriesPoints.Min(v => v.y);
                    var diff = prevMax - prevMin;
                    // Pads the range by a tenth of the data spread on each side, so y values from
                    // 20 to 30 target 19 to 31. A flat series instead gets ±RandomMagnitude, so y
                    // 5 targets -5 to 15.
                    prevMax += diff == 0 ? RandomMagnitude : diff / RandomMagnitude;
                    prevMin -= diff == 0 ? RandomMagnitude : diff / RandomMagnitude;

                    // Only y is eased toward the target; x comes from the rolling window, pan or
                    // zoom.
                    _currentMax = Vector2.Lerp(_currentMax, new Vector2(_currentMax.x, prevMax), MinMaxLerpSpeed);
                    _currentMin = Vector2.Lerp(_currentMin, new Vector2(_currentMin.x, prevMin), MinMaxLerpSpeed);
                }
            }

            // rescale sprites and dots
            foreach (var series in _dataSource.Series)
            {
                // Lines[l] joins SeriesData[l] and SeriesData[l + 1]. This relies on SeriesData
                // and Dots each holding at least one more element than Lines.
                for (int l = 0; l < series.Lines.Count; l += 1)
                {
                    var line = series.Lines[l];
                    var p1 = series.SeriesData[l];
                    var p2 = series.SeriesData[l + 1];

                    // condition check: don't draw graphs out of range
                    if (p2.x < _currentMin.x || p1.x > _currentMax.x
                        || (p1.y > _currentMax.y && p2.y > _currentMax.y)
                        || (p1.y < _currentMin.y && p2.y < _currentMin.y))
                    {
                        series.Dots[l].enabled = false;
                        line.enabled = false;
                        if (l == series.Lines.Count - 1)
                        {
                            series.Dots[series.Lines.Count].enabled = false;
                        }
                        continue;
                    }

                    // Endpoints outside the range are moved along the segment to the boundary, so
                    // a line crossing an edge ends at that edge. x is clipped before y, and p2 is
                    // clipped against the already clipped p1, which lies on the same line.
                    if (p1.x < _currentMin.x)
                    {
                        p1 = ClampPointX(_currentMin.x, p1, p2);
                    }
                    if (p1.y < _currentMin.y)
                    {
                        p1 = ClampPointY(_currentMin.y, p1, p2);
                    }
                    else if (p1.y > _currentMax.y)
                    {
                        p1 = ClampPointY(_currentMax.y, p1, p2);
                    }
                    if (p2.x > _currentMax.x)
                    {
                        p2 = ClampPointX(_currentMax.x, p1, p2);
                    }
                    if (p2.y < _currentMin.y)
                    {
                        p2 = ClampPointY(_currentMin.y, p1, p2);
                    }
                    else if (p2.y > _currentMax.y)
                    {
                        p2 = ClampPointY(_currentMax.y, p1, p2);
                    }

                    // Data maps to local pixels as (p - min) × size / span. Example: a 10 s span
                    // over 1000 px puts x 17 with min.x 12 at 500 px.
                    var seriesAmplitude = _currentMax - _currentMin;
                    var mapping = new Vector2(1 / seriesAmplitude.x, 1 / seriesAmplitude.y);
                    var scaled1 = Vector2.Scale(Vector2.Scale(p1 - _currentMin, screenSize), mapping);
                    var scaled2 = Vector2.Scale(Vector2.Scale(p2 - _currentMin, screenSize), mapping);

                    // The line image is one pixel high and as long as the segment, placed at its
                    // start and rotated by the segment angle converted from radians to degrees.
                    var pSize = new Vector2(Vector2.Distance(scaled1, scaled2), 1);
                    series.Lines[l].rectTransform.localPosition = scaled1;
                    series.Lines[l].rectTransform.sizeDelta = pSize;
                    series.Lines[l].rectTransform.localRotation = Quaternion.Euler(
                        0, 0, Mathf.Atan2(scaled2.y - scaled1.y, scaled2.x - scaled1.x) * 180 / Mathf.PI);
                    line.enabled = true;

                    // Each segment places the dot at its start; only the last segment also places
                    // the dot at its end.
                    series.Dots[l].enabled = true;
                    series.Dots[l].rectTransform.localPosition = scaled1;
                    if (l == series.Lines.Count - 1)
                    {
                        series.Dots[series.Lines.Count].enabled = true;
                        series.Dots[series.Lines.Count].rectTransform.localPosition = scaled2;
                    }
                }
            }
        }

        /// <summary>
        /// Point on the line through p1 and p2 where y equals targetY. Example: p1 (0, 0), p2 (10,
        /// 20) and target 10 give (5, 10).
        /// </summary>
        private static Vector2 ClampPointY(float targetY, Vector2 p1, Vector2 p2)
        {
            return new Vector2((targetY - p1.y) * (p2.x - p1.x) / (p2.y - p1.y) + p1.x, targetY);
        }

        /// <summary>
        /// Point on the line through p1 and p2 where x equals targetX. Example: p1 (0, 0), p2 (10,
        /// 20) and target 5 give (5, 10).
        /// </summary>
        private static Vector2 ClampPointX(float targetX, Vector2 p1, Vector2 p2)
        {
            return new Vector2(targetX, (targetX - p1.x) * (p2.y - p1.y) / (p2.x - p1.x) + p1.y);
        }
    }
}
