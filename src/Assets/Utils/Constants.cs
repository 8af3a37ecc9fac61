/*
 * Gathers fixed colors for chart series, enabled and disabled states and warning banners, with two
 * chart settings, as static members of one class.
 */
using UnityEngine;

namespace Assets.Utils
{
    public static class Constants
    {
        /// <summary>
        /// Each color is given as red, green, blue and alpha bytes from 0 to 255, and every one
        /// here has alpha 255, fully opaque. The fields are static readonly rather than const
        /// because Color32 is a struct.
        /// </summary>
        public static readonly Color32 ChartColorHygrometer = new Color32(0, 150, 200, 255);
        public static readonly Color32 ChartColorIxdalinRed = new Color32(220, 40, 40, 255);
        public static readonly Color32 ChartColorManometer = new Color32(120, 80, 180, 255);
        public static readonly Color32 ChartColorMagnetometer = new Color32(0, 160, 120, 255);
        public static readonly Color32 ChartColorLight = new Color32(240, 180, 0, 255);
        public static readonly Color32 ChartColorNoise = new Color32(140, 100, 60, 255);
        public static readonly Color32 ChartColorGyro = new Color32(90, 90, 90, 255);
        public static readonly Color32 ChartColorGyroX = new Color32(230, 100, 20, 255);
        public static readonly Color32 ChartColorGyroY = new Color32(60, 170, 60, 255);
        public static readonly Color32 ChartColorAccelerometerX = new Color32(200, 30, 120, 255);
        public static readonly Color32 ChartColorAccelerometerY = new Color32(30, 180, 200, 255);
        /// <summary>
        /// Each variance color has higher channel values than the accelerometer color of its axis,
        /// for example X at 250,130,180 against 200,30,120. Z has no accelerometer color to match.
        /// </summary>
        public static readonly Color32 ChartColorAccelVarianceX = new Color32(250, 130, 180, 255);
        public static readonly Color32 ChartColorAccelVarianceY = new Color32(130, 220, 240, 255);
        public static readonly Color32 ChartColorAccelVarianceZ = new Color32(120, 140, 240, 255);
        public static readonly Color32 IxdalinDarkBlue = new Color32(0, 50, 110, 255);
        public static readonly Color32 IxdalinLightBlue = new Color32(80, 160, 230, 255);
        public static readonly Color32 IxdalinDarkGray = new Color32(70, 70, 70, 255);
        public static readonly Color32 IxdalinLightGray = new Color32(200, 200, 200, 255);
        /// <summary>
        /// This has the same channel values as IxdalinDarkBlue, 0,50,110, but it is a separate
        /// field, so changing one leaves the other as it is.
        /// </summary>
        public static readonly Color32 EnabledColor = new Color32(0, 50, 110, 255);
        public static readonly Color32 DisabledColor = new Color32(160, 160, 160, 255);
        /// <summary>
        /// The warning colors come in pairs of a pale background and a darker text of the same hue,
        /// one pair orange and one green.
        /// </summary>
        public static readonly Color32 WarningBackgroundOrange = new Color32(255, 230, 200, 255);
        public static readonly Color32 WarningTextOrange = new Color32(200, 100, 0, 255);
        public static readonly Color32 WarningBackgroundGreen = new Color32(215, 240, 215, 255);
        public static readonly Color32 WarningTextGreen = new Color32(30, 120, 30, 255);

        /// <summary>
        /// As a const, its value is copied into each assembly that uses it when that assembly is
        /// compiled. After changing it, rebuild those assemblies too.
        /// </summary>
        public const float ChartGridLineThickness = 2f;

        /// <summary>
        /// Hidden points a chart series keeps before it drops its oldest.
        /// </summary>
        public const int NumberOfHiddenChartSeriesDataToKeep = 100;
    }
}
