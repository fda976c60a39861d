/*
 * Builds the drawing data for an apartment-mix marker. A base rectangle on a plane is split along
 * iV into one band per percentage entry, and each band gets an outline, a center plane and a
 * color. The color comes from a group chosen by comparing the entry's area range with the other
 * entries. That group is then mapped to black, to white, or to a lighter or darker shade of the
 * base color. The shade offset for each size id is spread evenly over -depth..depth in the order
 * of allSizes, and ChangeLightness applies it.
 */
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Interval = Rhino.Geometry.Interval;
using Plane = Rhino.Geometry.Plane;
using Point3d = Rhino.Geometry.Point3d;
using Rectangle3d = Rhino.Geometry.Rectangle3d;
using Polyline = Rhino.Geometry.Polyline;

namespace VelviNix.Kvartirografiya
{
    public class AptMarker
    {
        /// <summary>
        /// Decides how a band is colored: empty and high give black, low gives white, and parameter
        /// gives a shade of the base color.
        /// </summary>
        enum ColorGroup
        {
            empty = 0,
            low = 1,
            parameter = 2,
            high = 3
        }
        public Plane PriPlane { get; set; }
        public List<Plane> SecPlanes { get; set; }
        public List<Interval> VerticalIntervals { get; set; }
        public List<Polyline> Rectangles { get; set; }
        public List<Color> Colors { get; set; }

        /// <summary>
        /// Band i is paired with aptPercentages[i], so bands, planes and colors run in the same
        /// order. iU spans the width of every band, while iV is shared out between them.
        /// </summary>
        public AptMarker(Plane plane, List<AptPercentage> aptPercentages, Color baseColor, List<string> allSizes, double depth, double stitchMax, Interval iU, Interval iV)
        {
            List<double> weights = aptPercentages.Select(p => p.Percentage).ToList();
            // The returned intervals serve as the bands along iV; when none come back,
            // VerticalIntervals holds a single zero-length interval.
            List<Interval> vIntervals = Util.DivideInterval(iV, weights);
            if (vIntervals.Count > 0)
                VerticalIntervals = vIntervals;
            else VerticalIntervals = new List<Interval> { new Interval(0, 0) };

            var primaryRectangle = new Rectangle3d(plane, iU, iV);
            // PriPlane sits at the center of the whole marker rectangle, aligned with the input
            // plane's axes.
            PriPlane = new Plane(primaryRectangle.Center, plane.XAxis, plane.YAxis);

            Rectangles = new List<Polyline>(); SecPlanes = new List<Plane>();
            var colorGroups = new List<ColorGroup>();
            if (vIntervals.Count > 0)
            {
                for (int i = 0; i < vIntervals.Count; i++)
                {
                    Rectangle3d rec = new Rectangle3d(plane, iU, vIntervals[i]);
                    Rectangles.Add(rec.ToPolyline());
                    SecPlanes.Add(new Plane(rec.Center, plane.XAxis, plane.YAxis));

                    var size = aptPercentages[i].Size;
                    // The band's own entry is removed, so its edge is compared only against the
                    // other entries.
                    var cutList = new List<AptPercentage>(aptPercentages);
                    cutList.RemoveAt(i);
                    if (size.Id == "_XS" || size.Id == "XS")
                    {
                        if (cutList.Count > 0)
                        {
                            // An XS band is parameter-colored when the nearest other minimum area
                            // lies within stitchMax of its maximum, and low otherwise. Example:
                            // max 40, other minima 41 and 60, stitchMax 2 picks 41; the gap is 1,
                            // so the band is parameter.
                            double closestMin = cutList.Select(other => other.Size.MinArea).OrderBy(x => Math.Abs((long)x - size.MaxArea)).First();
                            if (Math.Abs(closestMin - size.MaxArea) < stitchMax) colorGroups.Add(ColorGroup.parameter);
                            else colorGroups.Add(ColorGroup.low);
                        }
                        else colorGroups.Add(ColorGroup.low);
                    }
                    else if (size.Id == "_XL" || size.Id == "XL")
                    {
                        if (cutList.Count > 0)
                        {
                            // An XL band mirrors the XS check: its minimum is compared with the
                            // nearest other maximum, and a gap of stitchMax or more makes it high.
                            double closestMax = cutList.Select(p => p.Size.MaxArea).OrderBy(x => Math.Abs((long)x - size.MinArea)).First();
                            if (Math.Abs(closestMax - size.MinArea) < stitchMax) colorGroups.Add(ColorGroup.parameter);
                            else colorGroups.Add(ColorGroup.high);
                        }
                        else colorGroups.Add(ColorGroup.high);
                    }
                    else colorGroups.Add(ColorGroup.parameter);
                }
            }
            else
            {
                // Without bands the marker is a single line along the bottom edge, mapped from
                // world XY onto the plane. Its plane sits at the line's midpoint and it gets the
                // empty group.
                var points = new List<Point3d> { new Point3d(iU.Min, iV.Min, 0), new Point3d(iU.Max, iV.Min, 0) };
                var rectangle = new Polyline(points);
                rectangle.Transform(Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, plane));
                Rectangles.Add(rectangle);
                SecPlanes.Add(new Plane((rectangle[0] + rectangle[1]) / 2, plane.XAxis, plane.YAxis));
                colorGroups.Add(ColorGroup.empty);
            }

            Interval i1 = new Interval(-depth, depth);

            Dictionary<string, double> markerDict = new Dictionary<string, double>();
            for (int i = 0; i < allSizes.Count; i++)
            {
                // Offsets are evenly spaced inside (-depth, depth), highest first. Example: depth
                // 0.5 and three sizes give step 0.25, so offsets 0.25, 0 and -0.25. A duplicate
                // size id makes Add throw.
                var t = i1.Max - (i1.Length / (allSizes.Count + 1)) * (i + 1);
                markerDict.Add(allSizes[i], t);
            }

            Colors = new List<Color>();

            // With no percentages the else branch adds one black color, so the single placeholder
            // line still has a color.
            if (aptPercentages.Count > 0)
            {
                for (int i = 0; i < aptPercentages.Count; i++)
                {
                    string sizeId = aptPercentages[i].Size.Id;
                    switch (colorGroups[i])
                    {
                        case ColorGroup.empty:
                            Colors.Add(Color.Black);
                            break;
                        case ColorGroup.low:
                            Colors.Add(Color.White);
                            break;
                        case ColorGroup.parameter:
                            // The size id must be one of allSizes, or the lookup throws
                            // KeyNotFoundException.
                            Colors.Add(ChangeLightness(baseColor, markerDict[sizeId]));
                            break;
                        case ColorGroup.high:
                            Colors.Add(Color.Black);
                            break;
                        default:
                            Colors.Add(Color.Red);
                            break;
                    }
                }
            }
            else Colors.Add(Color.Black);
        }

        /// <summary>
        /// Converts the color to hue, saturation and lightness, then moves lightness toward 1 for a
        /// positive incr or toward 0 for a negative one, each by the fraction |incr|, and converts
        /// back. Example: lightness 0.4 becomes 0.55 with incr 0.25 and 0.3 with incr -0.25.
        /// </summary>
        public static Color ChangeLightness(Color color, double incr)
        {
            // GetHue returns degrees, scaled here to 0..1 for ColorHSL.
            double h = color.GetHue() / 360f;
            double s = color.GetSaturation();
            double l = color.GetBrightness();

            if (incr >= 0)
                l = l + (1 - l) * incr;
            else l = l - l * Math.Abs(incr);

            return new Rhino.Display.ColorHSL(h, s, l).ToArgbColor();
        }
    }
}
