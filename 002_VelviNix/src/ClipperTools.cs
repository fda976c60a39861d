using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using Rhino.Geometry;
using ClipType = ClipperLib.ClipType;
using EndType = ClipperLib.EndType;
using JoinType = ClipperLib.JoinType;

namespace VelviNix
{
    /// <summary>
    /// Boolean and offset of planar outlines in world XY, taking the ClipperLib enums and handing
    /// the work to Clipper2. Results are closed polylines at the Z of the input.
    /// </summary>
    public static class ClipperTools
    {
        /// <summary>
        /// Subjects and clips are closed outlines with the non-zero fill rule. Coordinates are
        /// rounded to the tolerance (0.1 keeps one decimal), and collinear points are dropped, so
        /// cells side by side give one outline with corner points only.
        /// </summary>
        public static IEnumerable<Polyline> Boolean(ClipType clipType, List<Polyline> subjects, List<Polyline> clips, double tolerance)
        {
            var z = subjects.Concat(clips).SelectMany(p => p).Select(p => p.Z).FirstOrDefault();
            var clipper = new ClipperD(GetPrecision(tolerance)) { PreserveCollinear = false };
            clipper.AddSubject(ToPaths(subjects));
            clipper.AddClip(ToPaths(clips));
            var solution = new PathsD();
            clipper.Execute(ToClipper2(clipType), FillRule.NonZero, solution);
            return solution.Select(path => ToPolyline(path, z)).ToList();
        }

        /// <summary>
        /// A positive distance grows a closed outline and a negative one shrinks it, whatever its
        /// direction. A closed curve is always offset as a closed outline, even with an open end
        /// type, because Clipper leaves open paths empty for a negative distance; an open curve
        /// gets the requested ends.
        /// </summary>
        public static IList<Curve> Offset(Curve curve, double distance, JoinType joinType, EndType endType)
        {
            Polyline polyline;
            if (!curve.TryGetPolyline(out polyline))
                polyline = curve.ToPolyline(0.1, 0.1, 0, 0).ToPolyline();
            var points = polyline.ToList();
            var closed = curve.IsClosed;
            if (closed && points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) < 1e-9)
                points.RemoveAt(points.Count - 1);

            var paths = new PathsD { new PathD(points.Select(p => new PointD(p.X, p.Y))) };
            var clipperEndType = closed ? Clipper2Lib.EndType.Polygon : ToClipper2(endType);
            var solution = Clipper.InflatePaths(paths, distance, ToClipper2(joinType), clipperEndType);
            return solution.Select(path => (Curve)ToPolyline(path, points[0].Z).ToNurbsCurve()).ToList();
        }

        private static int GetPrecision(double tolerance)
        {
            if (tolerance <= 0) return 8;
            return Math.Max(0, Math.Min(8, (int)Math.Ceiling(-Math.Log10(tolerance) - 1e-9)));
        }

        private static PathsD ToPaths(List<Polyline> polylines)
        {
            return new PathsD(polylines.Select(p => new PathD(p.Select(pt => new PointD(pt.X, pt.Y)))));
        }

        /// <summary>
        /// Clipper returns every result, offsets of open paths too, as an outline without the
        /// closing point, so it is added here.
        /// </summary>
        private static Polyline ToPolyline(PathD path, double z)
        {
            var points = path.Select(p => new Point3d(p.x, p.y, z)).ToList();
            if (points.Count > 0)
                points.Add(points[0]);
            return new Polyline(points);
        }

        private static Clipper2Lib.ClipType ToClipper2(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection: return Clipper2Lib.ClipType.Intersection;
                case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
                case ClipType.ctDifference: return Clipper2Lib.ClipType.Difference;
                default: return Clipper2Lib.ClipType.Xor;
            }
        }

        private static Clipper2Lib.JoinType ToClipper2(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtSquare: return Clipper2Lib.JoinType.Square;
                case JoinType.jtRound: return Clipper2Lib.JoinType.Round;
                default: return Clipper2Lib.JoinType.Miter;
            }
        }

        private static Clipper2Lib.EndType ToClipper2(EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedPolygon: return Clipper2Lib.EndType.Polygon;
                case EndType.etClosedLine: return Clipper2Lib.EndType.Joined;
                case EndType.etOpenButt: return Clipper2Lib.EndType.Butt;
                case EndType.etOpenSquare: return Clipper2Lib.EndType.Square;
                default: return Clipper2Lib.EndType.Round;
            }
        }
    }
}
