/*
 * Picks a stamp format and a scale for a drawing. The drawing's width and height are read as
 * integers from the plain text of the first two Robotexts of its bounding rectangle element.
 * Scales are tried in the given order, and for each scale every format in the given order. The
 * first pair whose drawing zone, multiplied by the scale, covers the drawing in both directions
 * wins. The file name is the format plus ".json". Line weights and the colour are fixed values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VelviNix.SheetConfigurator
{
    public class StampElementsConfiguration
    {
        public string StampFormat { get; }
        public double StampScale { get; }
        public string StampJsonFileName => GetStampJsonFileName();

        private string GetStampJsonFileName()
        {
            return $"{StampFormat}.json";
        }

        /// <summary>
        /// A new dictionary is built on each access. Each entry lists the zone width first and its
        /// height second.
        /// </summary>
        public static Dictionary<string, List<int>> StampDrawingZoneSizes => GetDrawingZoneSizes();

        private static Dictionary<string, List<int>> GetDrawingZoneSizes()
        {
            return new Dictionary<string, List<int>>
            {
                {"A0_A", new List<int> {969, 821}},
                {"A0_B", new List<int> {621, 1169}},
                {"A1_A", new List<int> {621, 574}},
                {"A1_B", new List<int> {374, 821}},
                {"A2_A_a", new List<int> {559, 345}},
                {"A2_A_b", new List<int> {374, 400}},
                {"A3_A_a", new List<int> {385, 222}},
                {"A3_A_b", new List<int> {200, 277}}
            };
        }

        public double ThickLinesWeight => 0.40;
        public double ThinLinesWeight => 0.18;
        public Color ElementsColor => Color.Black;

        public StampElementsConfiguration(Element drawingBoundingRectangle, List<string> stampPossibleFormats, List<int> stampPossibleScales)
        {
            // For a null element, or one whose Id differs, the constructor returns with
            // StampFormat null, so StampJsonFileName becomes just ".json".
            if (drawingBoundingRectangle == null || drawingBoundingRectangle.Id != "drawingBoundingRectangle")
            {
                return;
            }

            // Convert.ToInt32 throws a FormatException if either text is not a whole number, and
            // indexing fails if fewer than two Robotexts exist.
            var drawingWidth = Convert.ToInt32(drawingBoundingRectangle.Robotexts[0].TextObject.PlainText);
            var drawingHeight = Convert.ToInt32(drawingBoundingRectangle.Robotexts[1].TextObject.PlainText);

            foreach (var stampScale in stampPossibleScales)
            {
                foreach (var format in stampPossibleFormats)
                {
                    // A format name missing from the zone table throws KeyNotFoundException.
                    var drawingZoneSize = StampDrawingZoneSizes[format];
                    var stampWidth = drawingZoneSize[0];
                    var stampHeight = drawingZoneSize[1];

                    // Example: for a 1500 x 900 drawing with scales [1, 2] and formats [A1_A,
                    // A0_A], scale 1 fits neither format. At scale 2, A1_A gives 1242 < 1500, but
                    // A0_A gives 1938 x 1642, so A0_A at scale 2 is chosen.
                    if (stampWidth * stampScale >= drawingWidth && stampHeight * stampScale >= drawingHeight)
                    {
                        StampFormat = format;
                        StampScale = stampScale;
                        break;
                    }
                }

                // The inner break leaves only the format loop, so this check stops the scale loop
                // once a format is set.
                if (!string.IsNullOrEmpty(StampFormat))
                {
                    break;
                }
            }
            if (string.IsNullOrEmpty(StampFormat))
            {
                // Reached when no scale and format pair covers the drawing, or when either list is
                // empty.
                throw new Exception("Ни один формат штампа не подошёл");
            }
        }
    }
}
