// Stand-in for RhinoCommon (the host CAD system's SDK): the curves of Rhino.Geometry. Every curve
// is a list of vertices with a parameter at each vertex (a PolylineCurve's parameter is the vertex
// index; setting Domain rescales linearly). Smooth curves (circles, curves read from files) are
// kept as fine samples and flagged, so they report no kinks and are not polylines.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rhino.Geometry
{
    [JsonConverter(typeof(CurveJsonConverter))]
    public class Curve : GeometryBase
    {
        internal List<Point3d> P = new List<Point3d>();
        internal List<double> T = new List<double>();
        internal bool Smooth;

        internal Curve() { }

        internal void SetPoints(IEnumerable<Point3d> points, IEnumerable<double> parameters, bool smooth)
        {
            P = points.ToList();
            T = parameters != null ? parameters.ToList() : Enumerable.Range(0, P.Count).Select(i => (double)i).ToList();
            Smooth = smooth;
        }

        private const double CosAngleTolerance = 0.99984769515639; // cos(1°)

        #region properties
        public Interval Domain
        {
            get => T.Count == 0 ? new Interval(0, 0) : new Interval(T[0], T[T.Count - 1]);
            set
            {
                if (T.Count < 2 || !(value.T0 < value.T1)) return;
                double a = T[0], b = T[T.Count - 1];
                for (int i = 0; i < T.Count; i++)
                    T[i] = value.T0 + (T[i] - a) / (b - a) * (value.T1 - value.T0);
                T[T.Count - 1] = value.T1;
            }
        }

        public bool IsClosed => P.Count >= (Smooth ? 3 : 4) && P[0].DistanceTo(P[P.Count - 1]) <= 1e-8;

        public Point3d PointAtStart => P.Count > 0 ? P[0] : Point3d.Unset;
        public Point3d PointAtEnd => P.Count > 0 ? P[P.Count - 1] : Point3d.Unset;

        public override bool IsValid
        {
            get
            {
                if (P.Count < 2 || T.Count != P.Count || P.Any(p => !p.IsValid)) return false;
                for (int i = 1; i < T.Count; i++) if (!(T[i] > T[i - 1])) return false;
                return GetLength() > 0;
            }
        }
        #endregion

        #region evaluation
        // segment i spans [T[i], T[i+1]]; parameters outside the domain use the end segments
        private int SegmentAt(double t)
        {
            int n = P.Count;
            if (n < 2) return 0;
            for (int i = 0; i < n - 2; i++)
                if (t < T[i + 1]) return i;
            return n - 2;
        }

        public Point3d PointAt(double t)
        {
            if (P.Count == 0) return Point3d.Unset;
            if (P.Count == 1) return P[0];
            int i = SegmentAt(t);
            if (t == T[i + 1]) return P[i + 1]; // the end exactly (interpolation may round)
            double s = (t - T[i]) / (T[i + 1] - T[i]);
            return Point3d.Interpolate(P[i], P[i + 1], s);
        }

        /// <summary>Unit tangent; at a vertex the following segment counts (the preceding one at the end).</summary>
        public Vector3d TangentAt(double t)
        {
            if (P.Count < 2) return new Vector3d(0, 0, 0);
            int i = SegmentAt(t);
            var d = SegmentDirection(i);
            if (Smooth && i > 0 && Math.Abs(t - T[i]) < ParamEps)
                d = (SegmentDirection(i - 1) + d).Unit();
            return d;
        }

        private Vector3d SegmentDirection(int i)
        {
            // skips zero-length segments
            for (int k = i; k < P.Count - 1; k++) { var d = (P[k + 1] - P[k]).Unit(); if (d.Length > 0) return d; }
            for (int k = i - 1; k >= 0; k--) { var d = (P[k + 1] - P[k]).Unit(); if (d.Length > 0) return d; }
            return new Vector3d(0, 0, 0);
        }

        private double ParamEps => 1e-12 * (Math.Abs(Domain.Length) + 1);

        public double GetLength()
        {
            double l = 0;
            for (int i = 0; i + 1 < P.Count; i++) l += P[i].DistanceTo(P[i + 1]);
            return l;
        }

        // parameter at an arc length from the start (clamped to the curve)
        private double ParameterAtLength(double length)
        {
            if (P.Count < 2) return T.Count > 0 ? T[0] : 0;
            if (length <= 0) return T[0];
            double acc = 0;
            for (int i = 0; i + 1 < P.Count; i++)
            {
                double seg = P[i].DistanceTo(P[i + 1]);
                // summed in GetLength's order, so the full length ends exactly at the last vertex
                if (seg > 0 && acc + seg >= length)
                    return acc + seg == length ? T[i + 1] : T[i] + (length - acc) / seg * (T[i + 1] - T[i]);
                acc += seg;
            }
            return T[T.Count - 1];
        }

        public Point3d PointAtNormalizedLength(double length)
        {
            double s = Math.Max(0, Math.Min(1, length));
            return PointAt(ParameterAtLength(s * GetLength()));
        }
        #endregion

        #region closest points
        // closest point of segment ab to p: returns the fraction along ab
        internal static double ClosestOnSegment(Point3d a, Point3d b, Point3d p)
        {
            var ab = b - a;
            double ll = ab * ab;
            if (ll <= 0) return 0;
            return Math.Max(0, Math.Min(1, ((p - a) * ab) / ll));
        }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = RhinoMath.UnsetValue;
            if (P.Count == 0) return false;
            if (P.Count == 1) { t = T[0]; return true; }
            double best = double.MaxValue;
            for (int i = 0; i + 1 < P.Count; i++)
            {
                double s = ClosestOnSegment(P[i], P[i + 1], testPoint);
                double d = Point3d.Interpolate(P[i], P[i + 1], s).DistanceTo(testPoint);
                if (d < best) { best = d; t = T[i] + s * (T[i + 1] - T[i]); }
            }
            return true;
        }

        public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
        {
            pointOnThisCurve = Point3d.Unset;
            pointOnOtherCurve = Point3d.Unset;
            if (otherCurve == null || P.Count < 2 || otherCurve.P.Count < 2) return false;
            double best = double.MaxValue;
            for (int i = 0; i + 1 < P.Count; i++)
                for (int j = 0; j + 1 < otherCurve.P.Count; j++)
                {
                    SegmentSegment(P[i], P[i + 1], otherCurve.P[j], otherCurve.P[j + 1], out var a, out var b);
                    double d = a.DistanceTo(b);
                    if (d < best) { best = d; pointOnThisCurve = a; pointOnOtherCurve = b; }
                }
            return true;
        }

        // closest points between segments p0p1 and q0q1
        private static void SegmentSegment(Point3d p0, Point3d p1, Point3d q0, Point3d q1, out Point3d a, out Point3d b)
        {
            var d1 = p1 - p0; var d2 = q1 - q0; var r = p0 - q0;
            double aa = d1 * d1, ee = d2 * d2, f = d2 * r;
            double s, t;
            if (aa <= 0 && ee <= 0) { a = p0; b = q0; return; }
            if (aa <= 0) { s = 0; t = Math.Max(0, Math.Min(1, f / ee)); }
            else
            {
                double c = d1 * r;
                if (ee <= 0) { t = 0; s = Math.Max(0, Math.Min(1, -c / aa)); }
                else
                {
                    double bb = d1 * d2, denom = aa * ee - bb * bb;
                    s = denom > 0 ? Math.Max(0, Math.Min(1, (bb * f - c * ee) / denom)) : 0;
                    t = (bb * s + f) / ee;
                    if (t < 0) { t = 0; s = Math.Max(0, Math.Min(1, -c / aa)); }
                    else if (t > 1) { t = 1; s = Math.Max(0, Math.Min(1, (bb - c) / aa)); }
                }
            }
            a = Point3d.Interpolate(p0, p1, s);
            b = Point3d.Interpolate(q0, q1, t);
        }
        #endregion

        #region division
        private double[] DivideAtLengths(List<double> lengths, out Point3d[] points)
        {
            var ts = lengths.Select(ParameterAtLength).ToArray();
            points = ts.Select(PointAt).ToArray();
            return ts;
        }

        /// <summary>Equal arc-length division. Open curve: count+1 points with the ends, count-1
        /// without. Closed curve: count points with the seam, count-1 without.</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
        {
            points = null;
            if (segmentCount < 1 || !IsValid) return null;
            double len = GetLength();
            bool closed = IsClosed;
            var lengths = new List<double>();
            if (includeEnds) lengths.Add(0);
            for (int k = 1; k < segmentCount; k++) lengths.Add(len * k / segmentCount);
            if (includeEnds && !closed) lengths.Add(len);
            if (lengths.Count == 0) return null;
            return DivideAtLengths(lengths, out points);
        }

        /// <summary>Points every segmentLength from the start; the start only with includeEnds, the
        /// end only when it falls on a division of an open curve and includeEnds is set. Null when
        /// no point results.</summary>
        public double[] DivideByLength(double segmentLength, bool includeEnds, out Point3d[] points)
        {
            points = null;
            if (!(segmentLength > 0) || !IsValid) return null;
            double len = GetLength();
            double tol = 1e-9 * Math.Max(1, len);
            bool closed = IsClosed;
            var lengths = new List<double>();
            if (includeEnds) lengths.Add(0);
            for (int k = 1; k * segmentLength <= len + tol; k++)
            {
                double l = k * segmentLength;
                if (Math.Abs(l - len) <= tol && (closed || !includeEnds)) break;
                lengths.Add(Math.Min(l, len));
            }
            if (lengths.Count == 0) return null;
            return DivideAtLengths(lengths, out points);
        }
        #endregion

        #region shape changes
        /// <summary>Moves the start of a closed curve to t; the domain becomes [t, t + old length].</summary>
        public bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            var dom = Domain;
            double d = dom.Length;
            double k = t;
            if (k < dom.T0 || k > dom.T1)
            {
                double s = (k - dom.T0) / d;
                s -= Math.Floor(s);
                k = dom.T0 + s * d;
            }
            if (k <= dom.T0 + ParamEps || k >= dom.T1 - ParamEps) return true;
            int i = SegmentAt(k);
            bool atVertex = Math.Abs(k - T[i]) <= ParamEps;
            if (!atVertex && Math.Abs(k - T[i + 1]) <= ParamEps) { i++; atVertex = true; }
            var start = atVertex ? P[i] : PointAt(k);
            double tk = atVertex ? T[i] : k;
            var np = new List<Point3d> { start };
            var nt = new List<double> { tk };
            for (int j = i + 1; j < P.Count; j++) { np.Add(P[j]); nt.Add(T[j]); }
            for (int j = 1; j < (atVertex ? i : i + 1); j++) { np.Add(P[j]); nt.Add(T[j] + d); }
            np.Add(start);
            nt.Add(tk + d);
            P = np;
            T = nt;
            return true;
        }

        public bool Reverse()
        {
            P.Reverse();
            T.Reverse();
            for (int i = 0; i < T.Count; i++) T[i] = -T[i];
            return true;
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < P.Count; i++) P[i] = xform.Apply(P[i]);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(P);
        #endregion

        #region analysis
        /// <summary>Orientation of a closed curve seen from +Z (signed area in world XY).</summary>
        public CurveOrientation ClosedCurveOrientation()
        {
            if (!IsClosed) return CurveOrientation.Undefined;
            double a = ShoelaceSum(P);
            if (Math.Abs(a) <= RhinoMath.ZeroTolerance) return CurveOrientation.Undefined;
            return a > 0 ? CurveOrientation.CounterClockwise : CurveOrientation.Clockwise;
        }

        // shoelace sum over consecutive vertices (the last repeating the first closes the loop):
        // twice the signed area in XY, positive counter-clockwise
        internal static double ShoelaceSum(List<Point3d> poly)
        {
            double a = 0;
            for (int i = 0; i + 1 < poly.Count; i++) a += poly[i].X * poly[i + 1].Y - poly[i + 1].X * poly[i].Y;
            return a;
        }

        // true when the curve turns at vertex i (0 < i < n-1) or, for i == 0 on a closed curve, at the seam
        private bool IsKink(int i)
        {
            if (Smooth) return false;
            int n = P.Count;
            Vector3d before = i == 0 ? P[n - 1] - P[n - 2] : P[i] - P[i - 1];
            Vector3d after = P[i + 1] - P[i];
            double ll = before.Length * after.Length;
            if (ll <= 0) return false;
            return (before * after) / ll < CosAngleTolerance;
        }

        /// <summary>Next kink strictly between t0 and t1, else (locus continuity) t1 itself when it
        /// is an end of an open curve or the seam of a closed curve that turns there.</summary>
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            t = RhinoMath.UnsetValue;
            if (P.Count < 2 || t0 == t1) return false;
            double lo = Math.Min(t0, t1), hi = Math.Max(t0, t1), eps = ParamEps;
            var found = new List<double>();
            for (int i = 1; i < P.Count - 1; i++)
                if (T[i] > lo + eps && T[i] < hi - eps && IsKink(i))
                    found.Add(T[i]);
            if (found.Count > 0)
            {
                t = t0 < t1 ? found.Min() : found.Max();
                return true;
            }
            var dom = Domain;
            bool atEnd = Math.Abs(t1 - dom.T1) <= eps || Math.Abs(t1 - dom.T0) <= eps;
            if (atEnd && (!IsClosed || IsKink(0)))
            {
                t = t1;
                return true;
            }
            return false;
        }

        public Curve[] DuplicateSegments()
        {
            if (Smooth) return new[] { DuplicateCurve() };
            var segs = new List<Curve>();
            for (int i = 0; i + 1 < P.Count; i++)
            {
                if (P[i].DistanceTo(P[i + 1]) <= 0) continue;
                var l = new LineCurve(P[i], P[i + 1]);
                l.T = new List<double> { T[i], T[i + 1] };
                segs.Add(l);
            }
            return segs.ToArray();
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            if (Smooth || P.Count < 2) return false;
            polyline = new Polyline(P);
            return true;
        }

        /// <summary>The plane through the vertices (origin at the start, normal from the winding,
        /// pointing up for horizontal curves) when every vertex lies within tolerance of it.</summary>
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = Plane.Unset;
            if (P.Count < 2) return false;
            // Newell normal of the closed vertex loop
            var nrm = new Vector3d(0, 0, 0);
            for (int i = 0; i < P.Count; i++)
            {
                var a = P[i]; var b = P[(i + 1) % P.Count];
                nrm = nrm + new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (!nrm.Unitize()) return false;
            if (nrm.Z < 0) nrm = -nrm;
            var x = new Vector3d(0, 0, 0);
            foreach (var q in P)
            {
                var d = q - P[0];
                x = Vector3d.Sub(d, nrm * (d * nrm));
                if (x.Length > 1e-9) break;
            }
            if (!x.Unitize()) return false;
            var pl = new Plane(P[0], x, Vector3d.CrossProduct(nrm, x));
            if (P.Any(q => Math.Abs((q - pl.Origin) * pl.ZAxis) > tolerance)) return false;
            plane = pl;
            return true;
        }

        /// <summary>A polyline keeps its vertices, splitting segments longer than maximumLength. A
        /// smooth curve is divided into equal arc lengths, enough that no piece turns more than
        /// angleTolerance or is longer than maximumLength, yet none shorter than minimumLength.</summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            if (P.Count < 2) return null;
            var pts = new List<Point3d> { P[0] };
            if (Smooth)
            {
                double len = GetLength(), turning = 0;
                for (int i = 1; i + 1 < P.Count; i++)
                    turning += Vector3d.VectorAngle(P[i] - P[i - 1], P[i + 1] - P[i]) is double a && RhinoMath.IsValidDouble(a) ? a : 0;
                if (IsClosed) turning += Math.Max(0, Vector3d.VectorAngle(P[P.Count - 1] - P[P.Count - 2], P[1] - P[0]));
                int n = 1;
                if (angleTolerance > 0) n = Math.Max(n, (int)Math.Ceiling(turning / angleTolerance - 1e-9));
                if (maximumLength > 0) n = Math.Max(n, (int)Math.Ceiling(len / maximumLength - 1e-9));
                if (minimumLength > 0) n = Math.Max(1, Math.Min(n, (int)Math.Floor(len / minimumLength)));
                if (IsClosed) n = Math.Max(n, 3);
                for (int k = 1; k < n; k++) pts.Add(PointAt(ParameterAtLength(len * k / n)));
                pts.Add(PointAtEnd);
                return new PolylineCurve(pts);
            }
            for (int i = 0; i + 1 < P.Count; i++)
            {
                double seg = P[i].DistanceTo(P[i + 1]);
                int parts = maximumLength > 0 ? Math.Max(1, (int)Math.Ceiling(seg / maximumLength - 1e-9)) : 1;
                for (int k = 1; k <= parts; k++) pts.Add(Point3d.Interpolate(P[i], P[i + 1], (double)k / parts));
            }
            return new PolylineCurve(pts);
        }
        #endregion

        #region duplication
        public Curve DuplicateCurve()
        {
            var c = (Curve)base.Duplicate();
            c.P = new List<Point3d>(P);
            c.T = new List<double>(T);
            return c;
        }

        public override GeometryBase Duplicate() => DuplicateCurve();
        #endregion
    }

    public class PolylineCurve : Curve
    {
        internal PolylineCurve() { }

        /// <summary>Parameter i at vertex i.</summary>
        public PolylineCurve(IEnumerable<Point3d> points) { SetPoints(points, null, false); }

        public Polyline ToPolyline() => new Polyline(P);
    }

    public class LineCurve : Curve
    {
        internal LineCurve() { }

        /// <summary>Domain [0, length], as the host does.</summary>
        public LineCurve(Point3d from, Point3d to) { SetPoints(new[] { from, to }, new[] { 0, from.DistanceTo(to) }, false); }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve() { }

        /// <summary>Degree-1 curve through the points (parameters as given, or the vertex index),
        /// or the samples of a smooth curve when smooth is set.</summary>
        internal NurbsCurve(IEnumerable<Point3d> points, IEnumerable<double> parameters, bool smooth)
        {
            SetPoints(points, parameters, smooth);
        }
    }

    /// <summary>JSON shape of a curve: {"Type": "PolylineCurve|LineCurve|NurbsCurve", "Points":
    /// [[x,y,z],...], "Parameters": [t0,...], "Smooth": bool, "UserStrings": {key: value}}.</summary>
    internal class CurveJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(Curve).IsAssignableFrom(objectType);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var c = (Curve)value;
            var o = new JObject
            {
                ["Type"] = c is PolylineCurve ? "PolylineCurve" : c is LineCurve ? "LineCurve" : "NurbsCurve",
                ["Points"] = new JArray(c.P.Select(p => new JArray(p.X, p.Y, p.Z))),
                ["Parameters"] = new JArray(c.T),
                ["Smooth"] = c.Smooth,
            };
            if (c.UserStrings.Count > 0)
                o["UserStrings"] = new JObject(c.UserStrings.AllKeys.Select(k => new JProperty(k, c.UserStrings[k])));
            o.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var o = JObject.Load(reader);
            var type = (string)o["Type"];
            Curve c = type == "PolylineCurve" ? new PolylineCurve() : type == "LineCurve" ? (Curve)new LineCurve() : new NurbsCurve();
            var pts = ((JArray)o["Points"]).Select(a => new Point3d((double)a[0], (double)a[1], (double)a[2]));
            var ts = o["Parameters"] is JArray ta ? ta.Select(x => (double)x) : null;
            c.SetPoints(pts, ts, (bool?)o["Smooth"] ?? false);
            if (o["UserStrings"] is JObject us)
                foreach (var p in us.Properties()) c.UserStrings[p.Name] = (string)p.Value;
            return c;
        }
    }
}
