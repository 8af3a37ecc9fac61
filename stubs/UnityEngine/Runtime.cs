// Stand-in for the Unity engine: time, input, resources, preferences and the log. Time advances a
// fixed step each frame; the host sets the touches and the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.1f;

        public static float time => frameCount * deltaTime;

        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly List<Touch> Touches = new List<Touch>();

        public static int touchCount => Touches.Count;

        public static Touch GetTouch(int index) => Touches[index];

        /// <summary>
        /// Host: puts fingers on the screen at these points, or moves the fingers already there.
        /// </summary>
        public static void SetTouches(params Vector2[] positions)
        {
            var phase = Touches.Count == positions.Length ? TouchPhase.Moved : TouchPhase.Began;
            Touches.Clear();
            Touches.AddRange(positions.Select(p => new Touch { position = p, phase = phase }));
        }

        /// <summary>
        /// Host: lifts the fingers; the next frame sees them end.
        /// </summary>
        public static void ReleaseTouches()
        {
            SetPhase(TouchPhase.Ended);
        }

        internal static void EndFrame(bool clear)
        {
            Touches.RemoveAll(t => clear || t.phase == TouchPhase.Ended);
            SetPhase(TouchPhase.Stationary);
        }

        private static void SetPhase(TouchPhase phase)
        {
            for (var i = 0; i < Touches.Count; i++)
            {
                Touches[i] = new Touch { position = Touches[i].position, phase = phase };
            }
        }
    }

    public static class Resources
    {
        private static readonly string Root = FindRoot();

        public static T Load<T>(string path) where T : Object, new() => LoadAll<T>(path).FirstOrDefault();

        /// <summary>
        /// Every file in the folder at the path, or the files named as the path, each as an asset
        /// named after the file.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            var full = Path.Combine(Root, path);
            var folder = Directory.Exists(full) ? full : Path.GetDirectoryName(full);
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, folder == full ? "*" : Path.GetFileName(full) + ".*") : new string[0];
            return files.OrderBy(f => f).Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }

        /// <summary>
        /// src/Assets/Resources, found upward from the running program.
        /// </summary>
        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "src", "Assets", "Resources")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir?.FullName ?? ".", "src", "Assets", "Resources");
        }
    }

    /// <summary>
    /// Kept in memory, loaded once from the data folder's file and written through to it.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> _prefs;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// A relaunch reads the preferences from the file again.
        /// </summary>
        internal static void Unload()
        {
            _loadedFrom = null;
        }

        private static Dictionary<string, int> Read()
        {
            if (_loadedFrom != FilePath)
            {
                _loadedFrom = FilePath;
                _prefs = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
            }
            return _prefs;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host.
        /// </summary>
        public static string persistentDataPath { get; set; }
    }

    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;
    }

    public sealed class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class WWW
    {
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
