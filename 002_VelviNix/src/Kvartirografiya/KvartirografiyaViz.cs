/*
 * Turns an apartment-mix specification into legend geometry. Apartment percentages are grouped by
 * room count 0 to 4, and each group's total share sets its slice of the interval 0..size. One
 * AptMarker is built per group: its primary plane carries the group's total-percentage label, and
 * its secondary planes carry per-entry area and size labels. Those labels are indexed in step with
 * flattened lists built in the first loop, so the two orders must match.
 */
using rm = Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    public class KvartirografiyaViz
    {
        public List<AptMarker> Markers { get; set; }
        public List<AptLegend> PrimaryLegend { get; set; }
        public List<AptLegend> SecondaryLegendArea { get; set; }
        public List<AptLegend> SecondaryLegendSize { get; set; }

        public KvartirografiyaViz(Kvartirografiya requiredKvartirografiya, Rhino.Geometry.Plane plane, List<System.Drawing.Color> baseColorList, Dictionary<int, HashSet<string>> allTypesNSizes, double colorShiftDepth, double stitchMax, double size, bool flip)
        {
            List<double> entryPercentages = new List<double>();
            List<string> areaRangeLabels = new List<string>();
            List<string> roomsList = new List<string>();
            List<string> roomsSizesList = new List<string>();
            List<List<AptPercentage>> allroomsList = new List<List<AptPercentage>>();

            // Room counts 0..4 are always visited, so allroomsList always has five entries; a
            // missing count adds one placeholder (0, "?", the count, "?") so it still gets a label
            // slot.
            for (int i = 0; i < 5; i++)
            {
                var listToInspect = requiredKvartirografiya.AptPercentages.Where(kv => (int)kv.NumberOfRooms == i).ToList();
                allroomsList.Add(listToInspect);
                if (listToInspect.Count > 0)
                {
                    entryPercentages.AddRange(listToInspect.Select(p => p.Percentage));
                    areaRangeLabels.AddRange(listToInspect.Select(k => $"{k.Size.MinArea}-{k.Size.MaxArea}").ToList());
                    roomsList.AddRange(listToInspect.Select(k => ((int)k.NumberOfRooms).ToString()).ToList());
                    roomsSizesList.AddRange(listToInspect.Select(k => k.Size.Id).ToList());
                }
                else
                {
                    entryPercentages.Add(0);
                    areaRangeLabels.Add("?");
                    roomsList.Add($"{i}");
                    roomsSizesList.Add("?");
                }
            }

            // Per-group totals: for example, entries 15 and 10 for two rooms give 25 at index 2,
            // and an absent room count sums to 0.
            var percentages = allroomsList.Select(p => p.Select(k => k.Percentage).ToList()).ToList().Select(s => s.Sum()).ToList();
            var dividedIntervals = Util.DivideInterval(new Rhino.Geometry.Interval(0, size), percentages, 0.05);

            var secondaryBoxSize = size / 50;
            var secondaryBoxMaxSize = size / 10;

            // Secondary boxes span size/50 to size/50 + size/10, so size 100 gives 2..12. With
            // flip the values become -2 and -12, and sorting makes the interval -12..-2 so its
            // start stays below its end.
            var secondaryBoxHighesPoint = new List<double>() { secondaryBoxSize, secondaryBoxSize + secondaryBoxMaxSize };
            if (flip)
            {
                secondaryBoxHighesPoint = secondaryBoxHighesPoint.Select(v => -v).ToList();
            }
            secondaryBoxHighesPoint.Sort();
           
            Rhino.Geometry.Interval secondaryBoxInterval = new Rhino.Geometry.Interval(secondaryBoxHighesPoint[0], secondaryBoxHighesPoint[1]);
            
            Markers = new List<AptMarker>();
            for (int i = 0; i < allroomsList.Count; i++)
            {
                // Needs at least five colours and keys 0..4 in allTypesNSizes, since i runs over
                // all five groups.
                Markers.Add(new AptMarker(plane, allroomsList[i], baseColorList[i], allTypesNSizes[i].ToList(), colorShiftDepth, stitchMax, secondaryBoxInterval, dividedIntervals[i]));
            }

            PrimaryLegend = new List<AptLegend>();
            for (int j = 0; j < Markers.Count; j++)
            {
                PrimaryLegend.Add(new AptLegend(Markers[j].PriPlane, $"{percentages[j]}%", size, 0.22, 0.02, "Arial", System.Drawing.Color.Black, flip));
            }

            double minTextSize = 0.015; 
            double maxTextSize = 0.03;

            var allIntervals = Markers.SelectMany(i => i.VerticalIntervals).ToList();
            // Shortest and longest vertical interval over all markers, used to scale label heights
            // below; Min and Max throw if there are no intervals at all.
            var maxMinIntervals = new Rhino.Geometry.Interval(allIntervals.Min(i => i.Length), allIntervals.Max(i => i.Length));

            SecondaryLegendArea = new List<AptLegend>();
            SecondaryLegendSize = new List<AptLegend>();

            var allPlanes = Markers.SelectMany(m => m.SecPlanes).ToList();
            var allColors = Markers.SelectMany(g => g.Colors.Select(c => SelectionOfTextColor(c, 0.5))).ToList();
            // Index i walks entryPercentages, areaRangeLabels, roomsList, roomsSizesList,
            // allIntervals and allColors together, so the markers' secondary planes must follow
            // the same entry order, group by group.
            for (int i = 0; i < allPlanes.Count; i++)
            {   
                // A share of 25 with the range "40-55" gives "25% (40-55)"; any spaces in the
                // range label are removed.
                string areaString = $"{entryPercentages[i]}%" + $" ({areaRangeLabels[i].Replace(" ", string.Empty)})"; //от площади
                System.Drawing.Color areaColor = System.Drawing.ColorTranslator.FromHtml("#707070");
                SecondaryLegendArea.Add(new AptLegend(allPlanes[i], areaString, size, 0.12, 0.012, "Arial", areaColor, flip));

                string sizeLabel =  roomsList[i] + roomsSizesList[i];
                // Maps the interval length linearly into 0.015..0.03; e.g. lengths 2..6 put a
                // length of 4 at 0.0225. If all lengths are equal every one gets 0.015.
                double sizeSecondaryHeight = maxMinIntervals.Max == maxMinIntervals.Min ? minTextSize
                    : minTextSize + (allIntervals[i].Length - maxMinIntervals.Min) * (maxTextSize - minTextSize) / (maxMinIntervals.Max - maxMinIntervals.Min);
                SecondaryLegendSize.Add(new AptLegend(allPlanes[i], sizeLabel, size, 0, sizeSecondaryHeight, "Arial", allColors[i],flip));             
            }
        }

        /// <summary>
        /// GetBrightness gives lightness in 0..1, so a marker lighter than t gets black text and
        /// one at or below t gets white; with t = 0.5, pure yellow (lightness 0.5) gets white.
        /// </summary>
        public static System.Drawing.Color  SelectionOfTextColor(System.Drawing.Color markerColor, double t)
        {
            if (markerColor.GetBrightness() > t)
            {
                return System.Drawing.Color.Black;
            }
            return System.Drawing.Color.White;
            
        }
    }
}
