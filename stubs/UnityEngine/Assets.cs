// Stand-in for the Unity engine: assets, the canvas and immediate-mode GUI. Nothing is drawn; GUI.Box
// keeps the text each frame shows so that the host can print it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class Texture2D : Object
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            _pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            _pixels = colors;
        }

        public void Apply()
        {
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleCenter, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }

        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }

        public Font font { get; set; }

        public bool wordWrap { get; set; }

        public TextAnchor alignment { get; set; }

        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// The texts of the boxes drawn in the last frame.
        /// </summary>
        public static readonly List<string> Drawn = new List<string>();

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Drawn.Add(text);
        }
    }
}
