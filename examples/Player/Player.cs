// The host's part, as the engine and a scene would play it: builds the scene's objects with the
// names, components and references the scripts look up, runs frames and takes typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Core;
using Assets.Plugins.Android;
using Assets.Presentation.Controllers;
using Assets.Presentation.Controllers.Chart;
using Assets.Presentation.Renderers;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Examples
{
    /// <summary>
    /// Plays the host for the scripts: builds the objects they look up by name, then runs
    /// FramesPerInput frames after construction and after each input, so their Update reacts before
    /// the next input is read.
    /// </summary>
    public class Player
    {
        public const int FramesPerInput = 10;

        // Methods that a button calls: it must be on screen and interactable to be pressed.
        private static readonly Dictionary<string, string> WiredButtons = new Dictionary<string, string>
        {
            { "EulaController.OnAcceptButtonClick", "AcceptButton" },
            { "ConnectController.OnConnectButtonClick", "ConnectButton" },
            { "HelpController.OnNextButtonClick", "NextButton" },
            { "HelpController.OnPreviousButtonClick", "PreviousButton" },
            { "DeviceRenameController.OnRenameButtonClick", "RenameBtn" },
            { "LogController.OnLogButtonClick", "LogButton" },
            { "LogController.OnDownloadButtonClick", "DownloadButton" }
        };

        /// <summary>
        /// Keys are dropdown object names and LogController field names at once, since
        /// BuildLogDialog builds and injects one dropdown per key. Show indexes these arrays with
        /// dropdown.value, so a value must stay within its option count.
        /// </summary>
        private static readonly Dictionary<string, string[]> DropdownOptions = new Dictionary<string, string[]>
        {
            { "TemperatureSelection", new[] { "Off", "On" } },
            { "MagnetometerSelection", new[] { "Off", "On" } },
            { "LightSelection", new[] { "Off", "800 ms (120 lux)", "100 ms (25 klux)" } },
            { "AccelerometerSelection", new[] { "Off", "400 Hz", "800 Hz", "1.6 kHz", "3.2 kHz", "6.4 kHz" } }
        };

        private readonly TextWriter _output;

        public Player(string board, string dataDirectory, TextWriter output)
        {
            _output = output;
            EngineLoop.Reset();
            // The folder must exist before it becomes persistentDataPath: XdkParser appends
            // downloaded logs under it, and File.AppendAllText does not create folders.
            Directory.CreateDirectory(dataDirectory);
            Application.persistentDataPath = dataDirectory;
            // The board is placed before the scene's first frames, because the handler's first
            // Update initializes the plugin and scans.
            BluetoothLePlugin.PlaceBoard(board);
            BuildScene();
            RunFrames(FramesPerInput);
        }

        /// <summary>
        /// Whether frames take their time on the clock, as the chart's time axis reads it.
        /// </summary>
        public bool RealTime { get; set; }

        public T Find<T>() where T : Component
        {
            // The first match in EngineLoop.Objects order; null when no object has a T.
            return EngineLoop.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// One typed input, then the frames that follow it.
        /// </summary>
        public void Run(string line)
        {
            // Splits at the first space only, so the rest keeps its own spaces: "set NewNameField
            // My board" gives "set" and "NewNameField My board".
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    // An empty line, "show" and "frames" return before the trailing frames: show
                    // prints the state as it is, and frames runs exactly the count given.
                    case "":
                        return;
                    case "show":
                        Show();
                        return;
                    case "frames":
                        RunFrames(int.Parse(rest));
                        return;
                    case "touch":
                        // Invariant culture, so "0.5" parses the same on every machine.
                        var numbers = rest.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                        // Numbers pair up as x and y, and an odd last one is dropped: "touch 10 20
                        // 30" gives one touch at (10, 20).
                        Input.SetTouches(Enumerable.Range(0, numbers.Length / 2).Select(i => new Vector2(numbers[2 * i], numbers[2 * i + 1])).ToArray());
                        break;
                    case "release":
                        Input.ReleaseTouches();
                        break;
                    case "set":
                        Set(rest);
                        break;
                    // "bluetooth" with any other rest falls through to Call as a method name.
                    case "bluetooth" when rest == "off":
                        BluetoothLePlugin.SwitchBluetoothOff();
                        break;
                    default:
                        Call(words[0], rest);
                        break;
                }
            }
            catch (Exception e)
            {
                // Methods called through reflection throw TargetInvocationException, so the inner
                // exception is printed. An error never ends the player; the frames below still
                // run.
                var inner = (e as TargetInvocationException)?.InnerException ?? e;
                _output.WriteLine("Error: " + inner.GetType().Name + ": " + inner.Message);
            }
            RunFrames(FramesPerInput);
        }

        private void RunFrames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                EngineLoop.RunFrame();
                if (RealTime)
                {
                    // Sleeps for the frame's time so the clock advances as the chart reads it; the
                    // cast truncates to whole milliseconds.
                    Thread.Sleep((int)(Time.deltaTime * 1000));
                }
            }
        }

        /// <summary>
        /// Calls a public method of a scene component, as a wired button or field would.
        /// </summary>
        private void Call(string target, string argument)
        {
            // "LogController.OnLogButtonClick": the type's short name first, the method's name
            // last.
            var names = target.Split('.');
            var type = typeof(UiController).Assembly.GetTypes().FirstOrDefault(t => t.Name == names[0]);
            var component = type == null ? null : EngineLoop.Objects.Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
            // Overloads are not told apart: the first public method of that name wins.
            // IsSpecialName keeps property and event accessors out.
            var method = component?.GetType().GetMethods().FirstOrDefault(m => m.Name == names.Last() && !m.IsSpecialName);
            if (method == null)
            {
                _output.WriteLine("No component and method " + target + " in the scene; see the README for the inputs.");
                return;
            }
            string button;
            // Only the methods listed in WiredButtons need their button usable; any other method
            // is called directly.
            if (WiredButtons.TryGetValue(target, out button) && !IsUsable(FindObject(button).GetComponent<Button>()))
            {
                _output.WriteLine(button + " can't be pressed now.");
                return;
            }
            // Every parameter gets the same argument text, converted to its type; a method without
            // parameters ignores it.
            var arguments = method.GetParameters().Select(p => ConvertArgument(argument, p.ParameterType)).ToArray();
            method.Invoke(component, arguments);
        }

        /// <summary>
        /// String as is, enum by member name, component by the name of the object holding it,
        /// anything else through Convert.ChangeType in invariant culture.
        /// </summary>
        private static object ConvertArgument(string argument, Type type)
        {
            if (type == typeof(string))
            {
                return argument;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, argument);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return FindObject(argument).GetComponent(type);
            }
            return Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Edits a control: the object's name is the longest start of the text that names one, and
        /// the rest is the value.
        /// </summary>
        private void Set(string text)
        {
            // Tries the spaces from last to first and takes the longest start that names an
            // object, so names with spaces work: "Scrollbar Vertical 1" gives "Scrollbar Vertical"
            // and "1". Indexes start at 1, so 0 means no name was found.
            var split = Enumerable.Range(1, Math.Max(0, text.Length - 1)).Reverse().Where(i => text[i] == ' ').FirstOrDefault(i => FindObject(text.Substring(0, i)) != null);
            if (split == 0)
            {
                _output.WriteLine("set takes an object's name and a value.");
                return;
            }
            var target = FindObject(text.Substring(0, split));
            var value = text.Substring(split + 1);
            var control = target.GetComponent<Selectable>();
            if (!IsUsable(control))
            {
                _output.WriteLine(target.name + " can't be edited now.");
                return;
            }
            if (control is Dropdown)
            {
                // The value is an option's text or, if it is none, its index: "100 ms (25 klux)"
                // and "2" pick the same option.
                var index = Array.IndexOf(DropdownOptions[target.name], value);
                ((Dropdown)control).value = index >= 0 ? index : int.Parse(value);
            }
            else if (control is Scrollbar)
            {
                ((Scrollbar)control).value = float.Parse(value, CultureInfo.InvariantCulture);
                // Setting the value here raises nothing, so the controller's handler is called
                // after it, as the scene's value-changed wiring would.
                Find<EulaController>().OnVerticalScrollBarValueChanged((Scrollbar)control);
            }
            else if (control is Toggle)
            {
                ((Toggle)control).isOn = value == "on" || value == "true";
                Find<HelpController>().OnDontShowAgainToggle((Toggle)control);
            }
            else
            {
                ((InputField)control).text = value;
            }
        }

        /// <summary>
        /// Prints every text, picture and control value on screen, and the toast.
        /// </summary>
        private void Show()
        {
            foreach (var shown in EngineLoop.Objects.Where(IsOnScreen))
            {
                // The parent's name is included because names such as "Text", "value" and "state"
                // repeat under many parents; a root object prints as "/name".
                var label = shown.transform.parent?.name + "/" + shown.name + ": ";
                var text = shown.GetComponent<Text>();
                var image = shown.GetComponent<Image>();
                var dropdown = shown.GetComponent<Dropdown>();
                var input = shown.GetComponent<InputField>();
                var control = shown.GetComponent<Selectable>();
                if (text != null && text.enabled && text.text.Length > 0)
                {
                    // Both newline forms become " | ", the line is cut at 100 characters, and the
                    // colour is added only when it is not white.
                    var line = text.text.Trim().Replace(Environment.NewLine, " | ").Replace("\n", " | ");
                    _output.WriteLine(label + (line.Length > 100 ? line.Substring(0, 100) + "…" : line) + (text.color.Equals(Color.white) ? string.Empty : " " + Rgb(text.color)));
                }
                if (image != null && image.enabled && image.sprite != null)
                {
                    _output.WriteLine(label + "[" + image.sprite.name + "]");
                }
                if (dropdown != null)
                {
                    // Every dropdown the scene builds is named by a DropdownOptions key, so this
                    // lookup finds its options.
                    _output.WriteLine(label + DropdownOptions[shown.name][dropdown.value]);
                }
                if (input != null)
                {
                    _output.WriteLine(label + "\"" + input.text + "\"");
                }
                if (control != null && !control.interactable)
                {
                    _output.WriteLine(label + "(locked)");
                }
            }
            var chart = Find<ChartController>();
            // Read through reflection from the private field "_dataSource", so renaming that field
            // breaks this line; it is null until the chart has a data source.
            var source = (ChartDataSource)typeof(ChartController).GetField("_dataSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart);
            // Only series with at least one dot are listed, since Last() needs one.
            foreach (var series in IsOnScreen(chart.gameObject) && source != null ? source.Series.Where(s => s.Dots.Any()) : Enumerable.Empty<ChartSeries>())
            {
                _output.WriteLine($"Chart/Series {series.ChartSeriesName}: {Rgb(series.Color)}, {series.SeriesData.Count} points ({series.Dots.Count(d => d.enabled)} on screen), last at {series.Dots.Last().rectTransform.localPosition}");
            }
            foreach (var box in GUI.Drawn)
            {
                _output.WriteLine("Toast: " + box);
            }
        }

        private static string Rgb(Color color)
        {
            // Channels from 0 to 1 scale to 0 to 255 without decimals: (1, 0.2, 0) prints as "(r
            // 255, g 51, b 0)".
            return FormattableString.Invariant($"(r {color.r * 255:F0}, g {color.g * 255:F0}, b {color.b * 255:F0})");
        }

        private static bool IsUsable(Selectable control)
        {
            return control != null && control.interactable && IsOnScreen(control.gameObject);
        }

        /// <summary>
        /// Hidden when a Canvas on the object or any ancestor is disabled, as Dialog hides, or when
        /// the object is inactive in the hierarchy, as Panel hides.
        /// </summary>
        private static bool IsOnScreen(GameObject gameObject)
        {
            for (var transform = gameObject.transform; transform != null; transform = transform.parent)
            {
                var canvas = transform.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
            }
            return gameObject.activeInHierarchy;
        }

        private static GameObject FindObject(string name)
        {
            // The first object with that name, null when none.
            return EngineLoop.Objects.FirstOrDefault(o => o.name == name);
        }

        /// <summary>
        /// Names, nesting and injected fields are what the scripts look up, so renaming an object
        /// here breaks its script's lookup.
        /// </summary>
        private static void BuildScene()
        {
            var root = Add("UI", null);
            ((RectTransform)root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // The handler comes first, so that each frame's readings reach the views in that frame.
            root.AddComponent<BluetoothLeMessageHandler>();
            root.AddComponent<UiController>();
            root.AddComponent<SCDSensorsController>();
            var record = root.AddComponent<LiveRecordController>();
            var recordButton = Add("RecordButton", root);
            recordButton.AddComponent<Button>();
            Inject(record, "mStartRecordImage", Label(Add("StartRecordImage", recordButton), "Start recording"));
            Inject(record, "mStopRecordImage", Panel("StopRecordImage", recordButton, "Stop recording"));
            Inject(record, "RecordConfirmationPanel", Panel("RecordConfirmationPanel", root, null));
            Inject(record, "BackgroundBlurPanel", Panel("BackgroundBlurPanel", root, null));
            Add("MessageBoxObject", root).AddComponent<ToastMessage>().m_FontToUse = Resources.Load<Font>("Fonts/IxdalinSans-Medium");

            var model = Add("XdkModel", root);
            foreach (var gauge in new[] { "AccelerometerGauge", "GyroGauge", "LightGauge", "HygrometerGauge", "NoiseGauge", "ThermometerGauge", "ManometerGauge", "MagnetometerGauge", "ElectricCurrentGauge", "BatteryStatusGauge" })
            {
                var button = Control(gauge, model, null);
                button.AddComponent<Image>();
                Label(Add("value", button), string.Empty);
                // Each gauge is a button with a picture, a "value" label and a "header" label.
                Label(Add("header", button), gauge.Replace("Gauge", string.Empty));
            }
            Label(Add("GyroText", model), string.Empty);
            Label(Add("PositionValueLabel", model), string.Empty);
            foreach (var part in new[] { "Led0", "Led1", "Led2", "Button1", "Button2" })
            {
                Label(Add("state", Add(part, model)), string.Empty);
            }

            BuildChart(Add("ChartArea", root));

            var eula = Dialog<EulaController>("EulaDialog", root);
            Label(Add("EulaText", eula), "End-user licence agreement. Scroll to its end to accept it.");
            Add("Scrollbar Vertical", eula).AddComponent<Scrollbar>();
            // Starts locked, so "EulaController.OnAcceptButtonClick" is refused until the button
            // turns interactable.
            Control("AcceptButton", eula, "Accept").GetComponent<Button>().interactable = false;

            var help = Dialog<HelpController>("HelpDialog", root).GetComponent<HelpController>();
            Add("ImageToShow", help.gameObject).AddComponent<Image>();
            Label(Add("label", Control("DontShowAgainToggle", help.gameObject, null, typeof(Toggle))), "Don't show again");
            var navigation = Add("NavigationAreaPanel", help.gameObject);
            Add("PaginationPanel", navigation);
            Picture(Panel("NavigationDotImage", navigation, null), "Sprites/navigation_dot");
            Picture(Panel("NavigationActiveDotImage", navigation, null), "Sprites/navigation_dot_active");
            // Public fields are set directly; non-public ones go through Inject.
            help._NextButton = Control("NextButton", help.gameObject, "Next").GetComponent<Button>();
            help._PreviousButton = Control("PreviousButton", help.gameObject, "Previous").GetComponent<Button>();

            var connect = Dialog<ConnectController>("ConnectDialog", root);
            Label(Add("Text", connect), "Connecting to the board…");
            Control("ConnectButton", connect, "Cancel");
            Label(Add("Text", Dialog<DisconnectController>("DisconnectDialog", root)), "Connected. Disconnect from the board?");
            var rename = Dialog<DeviceRenameController>("RenameDialog", root);
            Label(Add("Text", rename), "New name of the board:");
            Control("NewNameField", rename, null, typeof(InputField));
            Control("RenameBtn", rename, "Rename");
            Label(Add("ImprintText", Add("ImprintPanel", Dialog<ImprintController>("ImprintDialog", root))), "Imprint");

            BuildLogDialog(Dialog<LogController>("LogDialog", root));
        }

        private static void BuildChart(GameObject area)
        {
            ((RectTransform)area.transform).sizeDelta = new Vector2(Screen.width, 900);
            var chart = Dialog<ChartController>("Chart", area);
            Add("Grid", chart);
            Add("Dot", chart).AddComponent<Image>();
            Add("Line", chart).AddComponent<Image>();
            foreach (var sensor in new[] { "Hygrometer", "Thermometer", "Manometer", "Magnetometer", "Light", "Accelerometer", "Gyro", "Noise" })
            {
                // The header of Gyro is named "GyrometerHeaderText", while its value and units
                // texts use "Gyro". All of these texts start disabled.
                Label(Add((sensor == "Gyro" ? "Gyrometer" : sensor) + "HeaderText", chart), sensor).GetComponent<Text>().enabled = false;
                Label(Add(sensor + "ValueText", chart), string.Empty).GetComponent<Text>().enabled = false;
                Label(Add(sensor + "UnitsText", chart), string.Empty).GetComponent<Text>().enabled = false;
            }
            foreach (ChartSensorType type in Enum.GetValues(typeof(ChartSensorType)))
            {
                // None, Accelerometer and Gyro have no selection image.
                if (type != ChartSensorType.None && type != ChartSensorType.Accelerometer && type != ChartSensorType.Gyro)
                {
                    Add(type + "ChartSelection", chart).AddComponent<Image>().enabled = false;
                }
            }
            Control("ButtonPlay", chart, string.Empty).AddComponent<Image>();
            Add("ButtonRollingWindowOff", chart).AddComponent<Image>();
            Add("ButtonRollingWindowOn", chart).AddComponent<Image>();
        }

        private static void BuildLogDialog(GameObject log)
        {
            var controller = log.GetComponent<LogController>();
            Inject(controller, "logButton", Control("LogButton", log, "Start logging").GetComponent<Button>());
            Inject(controller, "downloadButton", Control("DownloadButton", log, "Download").GetComponent<Button>());
            foreach (var dropdown in DropdownOptions.Keys)
            {
                Inject(controller, dropdown, Control(dropdown, log, null, typeof(Dropdown)).GetComponent<Dropdown>());
            }
            Inject(controller, "mBackgroundPanel", Panel("BackgroundPanel", log, null));
            Inject(controller, "mDownloadConfirmationPanel", Panel("DownloadConfirmationPanel", log, "Download the board's log?"));
            var progress = Panel("ProgressbarPanel", log, "Downloading…");
            Inject(controller, "mProgressbarPanel", progress);
            Inject(controller, "mProgressValueImage", Picture(Add("ProgressValueImage", progress), null));
            Inject(controller, "mProgressbarBackgroundImage", Panel("ProgressbarBackgroundImage", log, null));
            Inject(controller, "mStartLogWarningPanel", Panel("StartLogWarningPanel", log, "Start logging with this configuration?"));
            Inject(controller, "mStopLogWarningPanel", Panel("StopLogWarningPanel", log, "Stop logging?"));
            Inject(controller, "mEraseLogWarningPanel", Panel("EraseLogWarningPanel", log, "Erase the board's log memory?"));
            var warning = Picture(Panel("ColoredWarningPanel", log, null), null);
            Picture(Add("Icon", warning), null);
            Label(Add("WarningText", warning), string.Empty);
            Inject(controller, "ColoredWarningPanel", warning);
            Inject(controller, "InfoIcon", Resources.Load<Sprite>("Sprites/info_icon"));
            Inject(controller, "WarningIcon", Resources.Load<Sprite>("Sprites/warning_icon"));
        }

        private static GameObject Add(string name, GameObject parent)
        {
            var added = new GameObject(name);
            // False keeps the local position rather than the world one; a null parent makes a root
            // object.
            added.transform.SetParent(parent?.transform, false);
            return added;
        }

        /// <summary>
        /// A dialog: hidden through its Canvas until it is shown.
        /// </summary>
        private static GameObject Dialog<T>(string name, GameObject parent) where T : DialogControllerBase, new()
        {
            var dialog = Add(name, parent);
            dialog.AddComponent<Canvas>().enabled = false;
            dialog.AddComponent<T>();
            return dialog;
        }

        /// <summary>
        /// A button, or another control, with an optional caption.
        /// </summary>
        private static GameObject Control(string name, GameObject parent, string caption, Type type = null)
        {
            var control = Add(name, parent);
            // The component type is known only at run time, so AddComponent is made generic
            // through reflection; Button when no type is given.
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type ?? typeof(Button)).Invoke(control, null);
            if (caption != null)
            {
                Label(Add("Text", control), caption);
            }
            return control;
        }

        /// <summary>
        /// An object that starts inactive, with an optional text.
        /// </summary>
        private static GameObject Panel(string name, GameObject parent, string text)
        {
            var panel = Add(name, parent);
            panel.SetActive(false);
            if (text != null)
            {
                Label(Add("Text", panel), text);
            }
            return panel;
        }

        private static GameObject Label(GameObject gameObject, string text)
        {
            gameObject.AddComponent<Text>().text = text;
            return gameObject;
        }

        private static GameObject Picture(GameObject gameObject, string sprite)
        {
            // A null sprite name leaves the picture empty, and Show skips it.
            gameObject.AddComponent<Image>().sprite = sprite == null ? null : Resources.Load<Sprite>(sprite);
            return gameObject;
        }

        /// <summary>
        /// Sets a [SerializeField] reference, as the scene would.
        /// </summary>
        private static void Inject(object target, string field, object value)
        {
            // Finds only non-public instance fields visible on the target's own type; a name that
            // matches none makes this throw.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
