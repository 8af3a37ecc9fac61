/*
 * Base for sprite-based gauges: it holds the sprite set and the gauge's button, and maps a sensor
 * reading onto a sprite index.
 */
using System;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Gauges
{
    using Model;

    public abstract class GaugeController : UpdateControllerBase
    {
        protected readonly Sprite[] Sprites;
        protected Button _button;
        
        protected GaugeController(BluetoothLeDevice bluetoothDevice, Sprite[] sprites, String gaugeName)
            : base(bluetoothDevice, gaugeName)
        {
            Sprites = sprites;
            _button = TargetGameObject.GetComponent<Button>();
        }

        protected float ScaleValue(float val, float min, float max)
        {
            return ScaleValue(val, min, max, Sprites.Length - 1);
        }

        /// <summary>
        /// Offsets the limited value from min and floors its share of the range times scaleMax. For
        /// example, val 50, min 0 and max 100 with five sprites (scaleMax 4) give 2.
        /// </summary>
        protected float ScaleValue(float val, float min, float max, float scaleMax)
        {
            var limited = val.Limit(min, max);
            return Mathf.FloorToInt((limited - min) * scaleMax / (max - min));
        }
    }
}
