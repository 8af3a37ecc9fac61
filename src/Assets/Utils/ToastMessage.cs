using System.Collections;
using UnityEngine;

namespace Assets.Utils
{
    /// <summary>
    /// Shows one centred text notice through IMGUI. ShowToast needs an instance on a GameObject
    /// named "MessageBoxObject".
    /// </summary>
    public class ToastMessage : MonoBehaviour
    {
        /// <summary>
        /// These are static, so every instance shares the flag and text, and a new toast replaces
        /// the shown text.
        /// </summary>
        private static bool m_ShowMessageBox = false;
        private static string m_MessagetoShow = string.Empty;
        public Font m_FontToUse;
        private GUIStyle m_guiStyle = new GUIStyle();

        public ToastMessage()
        {
        }

        // Use this for initialization
        public void Start()
        {
            m_guiStyle.fontSize = 32;
            m_guiStyle.font = m_FontToUse;
            m_guiStyle.normal.textColor = UnityEngine.Color.black;
            m_guiStyle.wordWrap = true;
            m_guiStyle.alignment = TextAnchor.MiddleCenter;
            m_guiStyle.normal.background = GetTexture(2, 2, UnityEngine.Color.clear);
        }

        public static void ShowToast(string message, int seconds)
        {
            // Throws if no object has that name or if the object lacks this component.
            GameObject.Find("MessageBoxObject").GetComponent<ToastMessage>().Show(message, seconds);
        }

        private void Show(string message, int seconds)
        {
            m_MessagetoShow = message;
            // The shown toast's timer stops, so that it can't hide this one when it runs out.
            StopAllCoroutines();
            StartCoroutine(ShowMessage(seconds));
        }

        private IEnumerator ShowMessage(float delay)
        {
            // A delay of zero or less skips the loop, so the box is hidden again at once.
            m_ShowMessageBox = true;
            float time = 0;
            while (time < delay)
            {
                // Fades from white toward clear. At time 2 of a 4 second toast the colour is the
                // midpoint. The previous frame's texture is released before it is replaced.
                Destroy(m_guiStyle.normal.background);
                m_guiStyle.normal.background = GetTexture(2, 2, UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.clear, time / delay));
                yield return null;
                // Time grows only after the yield, so the first frame is drawn fully white.
                time = time + Time.deltaTime;
            }

            m_ShowMessageBox = false;
            m_MessagetoShow = string.Empty;
        }

        private void OnGUI()
        {
            if (m_ShowMessageBox)
            {
                // The box is inset 200 pixels from each side, is 100 pixels high and starts at
                // half the screen height.
                GUI.Box(new Rect(200, Screen.height / 2, Screen.width - 400, 100), m_MessagetoShow, m_guiStyle);
            }
        }

        private Texture2D GetTexture(int width, int height, Color color)
        {
            Color[] pix = new Color[width * height];

            // Make background texture color
            for (int i = 0; i < pix.Length; ++i)
            {
                pix[i] = color;
            }

            // Create a new texture with background graphic
            Texture2D result = new Texture2D(width, height);
            result.SetPixels(pix);
            result.Apply();

            return result;
        }
    }
}
