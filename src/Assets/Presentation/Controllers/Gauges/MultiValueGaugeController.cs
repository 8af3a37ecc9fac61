using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers.Gauges
{
    /// <summary>
    /// A gauge that shows one of its sprites, picked by where the reading lies in its range, and the
    /// reading as text. The sprites are those named by the pattern, ordered by the number after it.
    /// </summary>
    public abstract class MultiValueGaugeController<T> : GaugeController
    {
        private readonly Image _gaugeImage;
        private readonly Text _gaugeText;

        protected MultiValueGaugeController(BluetoothLeDevice bluetoothDevice, IEnumerable<Sprite> sprites, string spriteNamePattern, string gaugeName)
            : base(bluetoothDevice, sprites.Where(s => s.name.StartsWith(spriteNamePattern))
                .OrderBy(s => int.Parse(s.name.Substring(spriteNamePattern.Length))).ToArray(), gaugeName)
        {
            _gaugeImage = TargetGameObject.GetComponent<Image>();
            _gaugeText = TargetGameObject.GetComponentInChildren<Text>();
        }

        protected abstract Func<BluetoothLeDevice, SensorValue<T>> SensorSelector { get; }

        protected abstract string GaugeTextWithUnit();

        protected abstract float ScaleValue(SensorValue<T> sensorValue);

        /// <summary>
        /// The selected reading may be null where the board lacks the sensor; ScaleValue and
        /// GaugeTextWithUnit then decide what is shown.
        /// </summary>
        public override void UpdateStatus()
        {
            _gaugeImage.sprite = Sprites[(int)ScaleValue(SensorSelector(BluetoothDevice))];
            _gaugeText.text = GaugeTextWithUnit();
        }
    }
}
