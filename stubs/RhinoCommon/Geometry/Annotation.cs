// Stand-in for RhinoCommon (the host CAD system's SDK): AnnotationBase, TextEntity, the text enums
// (RhinoCommon's member names and values, they are parsed from text) and Hatch of Rhino.Geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public enum TextHorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Auto = 3
    }

    public enum TextVerticalAlignment
    {
        Top = 0,
        MiddleOfTop = 1,
        BottomOfTop = 2,
        Middle = 3,
        MiddleOfBottom = 4,
        Bottom = 5,
        BottomOfBoundary = 6
    }

    [Flags]
    public enum TextJustification
    {
        None = 0,
        Left = 1,
        Center = 2,
        Right = 4,
        Bottom = 65536,
        Middle = 131072,
        Top = 262144,
        MiddleCenter = Middle | Center
    }

    public class AnnotationBase : GeometryBase
    {
        internal AnnotationBase() { }

        public string PlainText { get; set; } = string.Empty;
        public Plane Plane { get; set; } = Plane.WorldXY;
        public double TextHeight { get; set; } = 1.0;
        public double DimensionScale { get; set; } = 1.0;
        public Guid DimensionStyleId { get; set; }

        /// <summary>The active document's style with DimensionStyleId; without one, the document's
        /// first (default) style; null without a document.</summary>
        [JsonIgnore]
        public DimensionStyle DimensionStyle => FindDimensionStyle(DimensionStyleId);

        [JsonProperty] private bool _bold, _italic, _underline;
        public bool IsAllBold() => _bold;
        public bool IsAllItalic() => _italic;
        public bool IsAllUnderlined() => _underline;
        public bool SetBold(bool set) { _bold = set; return true; }
        public bool SetItalic(bool set) { _italic = set; return true; }
        public bool SetUnderline(bool set) { _underline = set; return true; }

        /// <summary>Moves the plane; text height follows the scaling of the plane's X axis.</summary>
        public override bool Transform(Transform xform)
        {
            var p = Plane;
            double scale = xform.ApplyVector(p.XAxis).Length;
            if (!p.Transform(xform)) return false;
            Plane = p;
            if (scale > 0) TextHeight *= scale;
            return true;
        }

        private static DimensionStyle FindDimensionStyle(Guid id)
        {
            var styles = RhinoDoc.ActiveDoc?.DimStyles;
            if (styles == null) return null;
            return styles.FindId(id) ?? styles.FirstOrDefault();
        }
    }

    public class TextEntity : AnnotationBase
    {
        public TextEntity() { }

        public TextHorizontalAlignment TextHorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;
        public TextVerticalAlignment TextVerticalAlignment { get; set; } = TextVerticalAlignment.Top;
    }

    /// <summary>A planar region: outer boundary loops with their holes. JSON keeps the pattern
    /// settings, the loops (as curves) and the user strings.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Hatch : GeometryBase
    {
        [JsonConstructor]
        internal Hatch() { }

        [JsonProperty] internal int PatternIndex { get; set; }
        [JsonProperty] public double PatternRotation { get; internal set; }
        [JsonProperty] public double PatternScale { get; internal set; } = 1.0;
        [JsonProperty] internal List<Curve> Outer { get; set; } = new List<Curve>();
        [JsonProperty] internal List<Curve> Inner { get; set; } = new List<Curve>();

        /// <summary>One hatch per outer loop. Closed planar curves are nested by containment: a
        /// loop inside an even number of others is an outer loop, one inside an odd number is a
        /// hole of the loop that immediately holds it. Open or non-planar curves are skipped.</summary>
        public static Hatch[] Create(IEnumerable<Curve> curves, int hatchPatternIndex, double rotationRadians, double scale, double tolerance)
        {
            var loops = new List<Curve>();
            Plane plane = Plane.Unset;
            foreach (var c in curves ?? Enumerable.Empty<Curve>())
            {
                if (c == null || !c.IsClosed || !c.TryGetPlane(out var pl, Math.Max(tolerance, 1e-9))) continue;
                if (loops.Count == 0) plane = pl;
                loops.Add(c);
            }
            if (loops.Count == 0) return new Hatch[0];
            var polys = loops.Select(c => c.P.Select(p => { plane.RemapToPlaneSpace(p, out var q); return q; }).ToList()).ToList();
            // containers[i]: loops that hold loop i
            var containers = loops.Select((c, i) => Enumerable.Range(0, loops.Count)
                .Where(j => j != i && Contains(polys[j], polys[i])).ToList()).ToList();
            var result = new List<Hatch>();
            for (int i = 0; i < loops.Count; i++)
            {
                if (containers[i].Count % 2 != 0) continue;
                var h = new Hatch { PatternIndex = hatchPatternIndex, PatternRotation = rotationRadians, PatternScale = scale };
                h.Outer.Add(loops[i].DuplicateCurve());
                for (int j = 0; j < loops.Count; j++)
                    if (containers[j].Count == containers[i].Count + 1 && containers[j].Contains(i))
                        h.Inner.Add(loops[j].DuplicateCurve());
                result.Add(h);
            }
            return result.ToArray();
        }

        // every vertex of inner inside outer (plane coordinates, even-odd rule)
        private static bool Contains(List<Point3d> outer, List<Point3d> inner)
        {
            if (Area(outer) <= Area(inner)) return false;
            return inner.All(p => InPolygon(outer, p));
        }

        private static double Area(List<Point3d> poly) => Math.Abs(Curve.ShoelaceSum(poly)) / 2;

        private static bool InPolygon(List<Point3d> poly, Point3d p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) &&
                    p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Copies of the outer loops (true) or of the holes (false).</summary>
        public Curve[] Get3dCurves(bool outer) => (outer ? Outer : Inner).Select(c => c.DuplicateCurve()).ToArray();

        /// <summary>Empty: the stand-in has no fill surfaces (Breps) to explode into.</summary>
        public GeometryBase[] Explode() => new GeometryBase[0];

        public override bool Transform(Transform xform)
        {
            foreach (var c in Outer.Concat(Inner)) c.Transform(xform);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Outer.Concat(Inner).SelectMany(c => c.P));

        public override GeometryBase Duplicate()
        {
            var h = new Hatch
            {
                PatternIndex = PatternIndex, PatternRotation = PatternRotation, PatternScale = PatternScale,
                Outer = Outer.Select(c => c.DuplicateCurve()).ToList(),
                Inner = Inner.Select(c => c.DuplicateCurve()).ToList(),
            };
            return CopyUserStrings(h);
        }
    }
}
