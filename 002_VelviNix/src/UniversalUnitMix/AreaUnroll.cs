using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace VelviNix.UniversalUnitMix
{
    public partial class AreaUnroll
    {
        /// <summary>
        /// Insolation points farther than this from a boundary side (in XY, mm) do not belong to it.
        /// </summary>
        private const double PointOnSideTolerance = 1.0;

        /// <summary>
        /// Unrolls the boundary into one segment per side, in boundary order. The length is the
        /// side length rounded to whole millimetres, and a side over 65535 throws an
        /// OverflowException. A side takes the worst result of the insolation points lying on it,
        /// and a side without points counts as not insolated.
        /// </summary>
        private List<AreaSegment> Unroll(IHblockBoundary hblockBoundary)
        {
            var points = hblockBoundary.Boundary.ToList();
            var insolationPoints = hblockBoundary.InsolationPoints ?? new List<IInsolationPoint>();
            var segments = new List<AreaSegment>();
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var start = points[i];
                var end = points[i + 1];
                var onSide = insolationPoints.Where(p => DistanceToSide(p.Point, start, end) <= PointOnSideTolerance).ToList();
                segments.Add(new AreaSegment
                {
                    Length = Convert.ToUInt16(Math.Round(start.DistanceTo(end))),
                    InsolationResult = onSide.Any() ? onSide.Min(p => p.InsolationResult) : InsolationCheck.False
                });
            }
            return segments;
        }

        private static double DistanceToSide(Point2d point, Point3d start, Point3d end)
        {
            double dx = end.X - start.X, dy = end.Y - start.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared > 0 ? ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared : 0;
            t = Math.Max(0, Math.Min(1, t));
            double x = start.X + t * dx - point.X, y = start.Y + t * dy - point.Y;
            return Math.Sqrt(x * x + y * y);
        }
    }
}
