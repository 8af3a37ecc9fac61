/*
 * Builds and labels a chart background grid under the scene object named "Grid". Generate draws
 * six vertical and five horizontal lines with their text labels. UpdateLabels then fills those
 * labels with evenly spaced values between a minimum and a maximum, and ClearGrid destroys
 * everything. Labels are kept in VLabels and HLabels, so UpdateLabels must run after Generate, and
 * ClearGrid should come before a new Generate so that the lists hold a single set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Utils;

namespace Assets.Presentation.Controllers.Chart
{
    public class ChartGrid
    {
        /// <summary>
        /// Cached after the first read of Font, so the resource is loaded once per instance.
        /// </summary>
        private Font _font;
        /// <summary>
        /// Created by CreateUnitLabels during Generate; UpdateLabels writes UnitX and UnitY into
        /// them.
        /// </summary>
        private Text _xUnitLabel;
        private Text _yUnitLabel;
        public ChartGrid()
        {
            VLabels = new List<Text>();
            HLabels = new List<Text>();
        }

        public string UnitX { get; set; }

        public string UnitY { get; set; }

        /// <summary>
        /// Y-axis labels in bottom-to-top order: Generate adds one for every second horizontal line
        /// (i = 0, 2, 4), so there are three.
        /// </summary>
        public List<Text> VLabels { get; private set; }

        /// <summary>
        /// X-axis labels in left-to-right order, one per vertical line, six after Generate.
        /// </summary>
        public List<Text> HLabels { get; private set; }

        public Font Font
        {
            get
            {
                _font = _font ?? Resources.Load<Font>("Fonts/IxdalinSans-Medium");
                return _font;
            }
        }

        /// <summary>
        /// screenSize is the grid's extent in the panel's local units; lines and labels are placed
        /// from the panel origin, and the panel found by name must exist.
        /// </summary>
        public void Generate(Vector2 screenSize)
        {
            var panel = GameObject.Find("Grid");

            // vertical grid (Y)
            var vSize = 5;
            // Only x is used here: a width of 1000 gives lines at x = 0, 200, 400, 600, 800 and
            // 1000, six in all because the loop includes vSize.
            var vSpace = screenSize / vSize;
            
            for (var i = 0; i <= vSize; i++)
            {
                // line
                var gridLine = new GameObject("VGridLine").AddComponent<Image>();
                gridLine.color = Constants.IxdalinLightGray;
                gridLine.transform.SetParent(panel.transform, false);
                gridLine.rectTransform.pivot = new Vector2(0, 0);
                gridLine.rectTransform.localPosition = new Vector2(i * vSpace.x, 0);
                gridLine.rectTransform.sizeDelta = new Vector2(Constants.ChartGridLineThickness, screenSize.y);

                CreateHLabel(panel, i, vSize, vSpace);
            }

            // horizontal grid (X)
            var hSize = 4;
            // Only y is used here: a height of 400 gives lines at y = 0, 100, 200, 300 and 400.
            var hSpace = screenSize / hSize;

            for (var i = 0; i <= hSize; i++)
            {
                // line
                var gridLine = new GameObject("HGridLine").AddComponent<Image>();
                gridLine.color = Constants.IxdalinLightGray;
                gridLine.transform.SetParent(panel.transform, false);
                gridLine.rectTransform.pivot = new Vector2(0, 0);
                gridLine.rectTransform.localPosition = new Vector2(0, i * hSpace.y);
                
                gridLine.rectTransform.sizeDelta = new Vector2(screenSize.x, Constants.ChartGridLineThickness);

                // Only the even-indexed horizontal lines get a label, so UpdateLabels spreads the
                // Y range over three values.
                if (i % 2 == 0)
                {
                    CreateVLabel(panel, i, hSize, hSpace);
                }
            }

            CreateUnitLabels(panel, screenSize);
        }

        private void CreateUnitLabels(GameObject gridPanel, Vector2 screenSize)
        {
            _xUnitLabel = CreateLabel(gridPanel, "hUnit");
            _xUnitLabel.alignment = TextAnchor.LowerRight;
            // The label's bottom-right corner is pinned to the grid's bottom-right, so the X unit
            // text ends at the right edge.
            _xUnitLabel.rectTransform.pivot = new Vector2(1, 0);
            _xUnitLabel.rectTransform.localPosition = new Vector2(screenSize.x, 0);

            _yUnitLabel = CreateLabel(gridPanel, "vUnit");
            _yUnitLabel.alignment = TextAnchor.UpperRight;
            _yUnitLabel.rectTransform.pivot = new Vector2(1, 1);
            _yUnitLabel.rectTransform.localPosition = new Vector2(0, screenSize.y);
            // A quarter turn makes the Y unit read along the vertical axis at the top-left corner.
            _yUnitLabel.rectTransform.rotation = Quaternion.Euler(0, 0, 90);
        }

        public void ClearGrid()
        {
            var panel = GameObject.Find("Grid");
            // Destroy takes effect at the end of the frame, so the children linger briefly, while
            // the label lists are emptied at once.
            foreach (Transform child in panel.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            VLabels.Clear();
            HLabels.Clear();
        }

        public void UpdateLabels(Vector2 min, Vector2 max)
        {
            var hSize = HLabels.Count;
            var width = max.x - min.x;
            // Dividing by one less than the label count puts min on the first label and max on the
            // last: six labels over 0..10 read 0, 2, 4, 6, 8 and 10.
            var hStep = width / (hSize - 1);

            var vSize = VLabels.Count;
            var height = max.y - min.y;
            var vStep = height / (vSize - 1);

            for (var i = 0; i < hSize; i++)
            {
                var value = min.x + (i * hStep);
                // The "F" format prints fixed-point with the current culture's default number of
                // decimals.
                HLabels[i].text = string.Format("{0:F}", value);
            }

            for (var i = 0; i < vSize; i++)
            {
                var value = min.y + (i * vStep);
                VLabels[i].text = string.Format("{0:F}", value);
            }

            _xUnitLabel.text = UnitX;
            _yUnitLabel.text = UnitY;
        }

        private void CreateHLabel(GameObject gridPanel, int i, int size, Vector2 space)
        {
            var label = CreateLabel(gridPanel, "HLabel");
            // The end labels align to the outer edges so they stay inside the grid, and the middle
            // labels center on their line.
            label.alignment = i == 0 ? TextAnchor.UpperLeft : i == size ? TextAnchor.UpperRight : TextAnchor.UpperCenter;
            label.rectTransform.pivot = new Vector2(i == 0 ? 0 : i == size ? 1 : 0.5f, 1);
            label.rectTransform.localPosition = new Vector2(i * space.x, 0);

            HLabels.Add(label);
        }

        private void CreateVLabel(GameObject gridPanel, int i, int size, Vector2 space)
        {
            var label = CreateLabel(gridPanel, "VLabel");
            label.alignment = i == 0 ? TextAnchor.LowerLeft : i == size ? TextAnchor.LowerRight : TextAnchor.LowerCenter;
            label.rectTransform.pivot = new Vector2(i == 0 ? 0 : i == size ? 1 : 0.5f, 0);
            label.rectTransform.localPosition = new Vector2(0, i * space.y);
            // A quarter turn makes the text run along the Y axis beside its horizontal line.
            label.rectTransform.rotation = Quaternion.Euler(0, 0, 90);

            VLabels.Add(label);
        }

        /// <summary>
        /// Shared setup for every grid label: a 300 by 40 box in the grid colour and font, parented
        /// without keeping its world position so it uses the panel's local space.
        /// </summary>
        private Text CreateLabel(GameObject gridPanel, string id)
        {
            var label = new GameObject(id).AddComponent<Text>();
            label.color = Constants.IxdalinLightGray;
            label.font = Font;
            label.fontSize = 20;
            label.transform.SetParent(gridPanel.transform, false);
            label.rectTransform.sizeDelta = new Vector2(300, 40);
            return label;
        }
    }
}
