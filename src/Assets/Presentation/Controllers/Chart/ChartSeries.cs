/*
 * Keeps one plotted series as parallel lists of points, dot images and connecting line images
 * under a given parent transform. AddDataPoint clones the scene templates named "Dot" and "Line",
 * adds a line once a previous point exists, and then trims old hidden entries from the front.
 * ClearAllData destroys every image and all data. Line images get their colour and pivot here, but
 * their position and length are set by other code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Assets.Model;
using Assets.Utils;

namespace Assets.Presentation.Controllers.Chart
{
    public class ChartSeries
    {
        private readonly Transform _parentTransform;
        /// <summary>
        /// Index k here matches Dots[k], and Lines[k] joins points k and k+1, so Lines normally has
        /// one fewer entry than Dots.
        /// </summary>
        private readonly List<Vector2> _seriesData = new List<Vector2>();
        private readonly List<Image> _dots = new List<Image>();
        private readonly List<Image> _lines = new List<Image>();

        public ChartSeries(Transform parentTransform)
        {
            _parentTransform = parentTransform;
            Sensitivity = 0.1f;
            DotColor = Color.black;
        }

        /// <summary>
        /// Looked up by name on every access; GameObject.Find returns null when no active object
        /// has that name.
        /// </summary>
        private static GameObject OriginalDot
        {
            get
            {
                return GameObject.Find("Dot");
            }
        }

        private static GameObject OriginalLine
        {
            get
            {
                return GameObject.Find("Line");
            }
        }

        public string ChartSeriesName { get; set; }

        public List<Vector2> SeriesData
        {
            get { return _seriesData; }
        }
 
        public List<Image> Dots
        {
            get { return _dots; }
        }
 
        public List<Image> Lines
        {
            get { return _lines; }
        }

        public Func<Xdk, float> CissDataSelector { get; set; }

        public Func<Xdk, float> CissMinSelector { get; set; }

        public Func<Xdk, float> CissMaxSelector { get; set; }

        public Func<Xdk, string> CissUnitSelector { get; set; }

        public Func<SCD, float> ScdDataSelector { get; set; }

        public Func<SCD, float> ScdMinSelector { get; set; }

        public Func<SCD, float> ScdMaxSelector { get; set; }

        public Func<SCD, string> ScdUnitSelector { get; set; }

        public float Sensitivity { get; set; }

        public Color Color { get; set; }

        public Color DotColor { get; set; }

        public DateTime LastMeasurementTime { get; set; }

        public DateTime LastSeriesPoint { get; set; }

        public Vector2 Next { get; set; }

        private void AddLine()
        {
            var line = UnityEngine.Object.Instantiate(OriginalLine).GetComponent<Image>();
            line.color = Color;
            line.transform.SetParent(_parentTransform, false);
            // Pivoting at the middle of the left edge keeps the line's start fixed when it is
            // sized or rotated.
            line.rectTransform.pivot = new Vector2(0, 0.5f);
            _lines.Add(line);
        }

        private void RemoveHiddenChartSeriesData()
        {
            // We remove the oldest hidden chart series data to avoid memory overflow
            if (Lines.Count(x => x.enabled == false) > Constants.NumberOfHiddenChartSeriesDataToKeep)
            {
                // Removes at most one entry per call, and only when the oldest line and dot are
                // both disabled; taking index 0 from all three lists keeps them aligned.
                if(Lines[0].enabled == false && Dots[0].enabled == false)
                {
                    _seriesData.RemoveAt(0);
                    UnityEngine.Object.Destroy(Lines[0].gameObject);
                    UnityEngine.Object.Destroy(Dots[0].gameObject);
                    Lines.RemoveAt(0);
                    Dots.RemoveAt(0);
                }
            }
        }

        private void AddDot(Vector2 point)
        {
            var dot = UnityEngine.Object.Instantiate(OriginalDot).GetComponent<Image>();
            dot.gameObject.SetActive(true);
            dot.color = DotColor;
            // With worldPositionStays false, the dot takes the parent's local space, as the lines do.
            dot.transform.SetParent(_parentTransform, false);
            dot.rectTransform.localPosition = point;
            _dots.Add(dot);
        }

        public void AddDataPoint(Vector2 dataPoint)
        {
            if (SeriesData.Any())
            {
                AddLine();
                // Moving the previous dot after the new line among its siblings makes the dot draw
                // on top of that segment.
                Dots.Last().transform.SetAsLastSibling();
            }
            AddDot(dataPoint);
            _seriesData.Add(dataPoint);
            // Trimming runs after the append, so the count of hidden lines includes the newest
            // state.
            RemoveHiddenChartSeriesData();
        }

        /// <summary>
        /// Only the stored value changes; the last dot image keeps its old position. An empty
        /// series is left as is.
        /// </summary>
        public void UpdateLastPoint(Vector2 dataPoint)
        {
            if (_seriesData.Any())
            {
                _seriesData[_seriesData.Count - 1] = dataPoint;
            }
        }

        public void ClearAllData()
        {
            foreach(var line in Lines)
            {
                UnityEngine.Object.Destroy(line.gameObject);
            }

            foreach (var dot in Dots)
            {
                UnityEngine.Object.Destroy(dot.gameObject);
            }

            // The lists are emptied only after every image has been queued for destruction, so no
            // image is left without a reference.
            _lines.Clear();
            _dots.Clear();
            _seriesData.Clear();
        }
    }
}
