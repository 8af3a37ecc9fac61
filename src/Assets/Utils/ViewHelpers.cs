/*
 * Static UI helpers that share no state: redrawing child texts, turning a colour into hex, the
 * Unix time as bytes, and colouring a button by an enabled flag.
 */
using Assets.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Utils
{
    public static class ViewHelpers
    {
        public static void RefreshTextToTriggerRendering(MonoBehaviour parent)
        {
            Text[] captions = parent.GetComponentsInChildren<Text>(true);
            foreach (var caption in captions)
            {
                // Appending a space and then trimming it sets the text twice, which makes the Text
                // redraw; any trailing whitespace the text already had is also removed.
                caption.text += " "; caption.text = caption.text.TrimEnd();
            }
        }

        public static string ConvertRgbToHex(this UnityEngine.Color32 color)
        {
            // Each channel becomes two upper-case hex digits, so (255, 0, 16) gives FF0010; alpha
            // is dropped.
            return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        }

        /// <summary>
        /// The seconds since 1970 are cast to int and returned as four bytes in the machine's byte
        /// order.
        /// </summary>
        public static byte[] GetUnixTime()
        {
            // 01.01.1970 00:00:00 UTC are zeros
            return BitConverter.GetBytes((int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
        }

        public static void UpdateButtonColor(Button _button, bool isButtonEnabled, bool isThresholdViolated = false)
        {
            ColorBlock colorBlock = _button.colors;
            if (isButtonEnabled)
            {
                colorBlock.highlightedColor = Constants.EnabledColor;
                colorBlock.disabledColor = colorBlock.normalColor = Constants.EnabledColor;
            }
            else
            {
                colorBlock.highlightedColor = Constants.DisabledColor;
                colorBlock.disabledColor = colorBlock.normalColor = Constants.DisabledColor;
            }
            _button.colors = colorBlock;
            // The child named "header" takes the new normal colour, so its text matches the button
            // state.
            _button.transform.Find("header").GetComponent<Text>().color = _button.colors.normalColor;
        }
    }
}
