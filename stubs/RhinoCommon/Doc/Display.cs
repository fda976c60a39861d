// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.Display. The pipeline records draw calls
// instead of rendering them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public struct ColorHSL
    {
        /// <summary>Hue, saturation and luminance, each in 0..1.</summary>
        public ColorHSL(double hue, double saturation, double luminance)
        {
            H = hue; S = saturation; L = luminance;
        }

        internal double H, S, L;

        public Color ToArgbColor()
        {
            double h = H - Math.Floor(H), s = Clamp(S), l = Clamp(L);
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            double p = 2 * l - q;
            return Color.FromArgb(ToByte(HueToRgb(p, q, h + 1.0 / 3)), ToByte(HueToRgb(p, q, h)), ToByte(HueToRgb(p, q, h - 1.0 / 3)));
        }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        static int ToByte(double v) => (int)Math.Round(Clamp(v) * 255);

        static double HueToRgb(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }
    }

    /// <summary>Only passed to DrawBrepShaded, which records it.</summary>
    public class DisplayMaterial
    {
    }

    public class DisplayPipeline
    {
        /// <summary>Every draw call, in order: method name and its arguments (read by the host and tests).</summary>
        public readonly List<Tuple<string, object[]>> RecordedCalls = new List<Tuple<string, object[]>>();

        void Record(string name, params object[] args) => RecordedCalls.Add(Tuple.Create(name, args));

        public void DrawAnnotation(AnnotationBase annotation, Color color) => Record(nameof(DrawAnnotation), annotation, color);

        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Record(nameof(DrawBrepShaded), brep, material);

        public void DrawCurve(Curve curve, Color color) => Record(nameof(DrawCurve), curve, color);

        public void DrawPoint(Point3d point, Color color) => Record(nameof(DrawPoint), point, color);

        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color) => Record(nameof(DrawPolyline), polyline.ToList(), color);
    }
}
