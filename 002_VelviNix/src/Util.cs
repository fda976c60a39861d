using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Geometry;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using VelviNix.Data.Models;
using VelviNix.Kvartirografiya;

namespace VelviNix
{
    /// <summary>
    /// Small helpers shared by the domain classes and the components. Lengths are in millimetres.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Swaps every a with b and every b with a, e.g. 'R' and 'L' turn "Corner_12x3R" into
        /// "Corner_12x3L".
        /// </summary>
        public static string SwapChars(string s, char a, char b)
        {
            return new string(s.Select(c => c == a ? b : c == b ? a : c).ToArray());
        }

        /// <summary>
        /// Cuts the list into consecutive chunks of chunkSize items; the last chunk may be shorter.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> list, int chunkSize)
        {
            if (chunkSize <= 0) throw new ArgumentOutOfRangeException(nameof(chunkSize));
            for (int i = 0; i < list.Count; i += chunkSize)
                yield return list.GetRange(i, Math.Min(chunkSize, list.Count - i));
        }

        /// <summary>
        /// One part per weight, in order, sized by its share of the weights. gap is a fraction of
        /// the interval length left between neighbouring parts. All weights zero give parts of
        /// zero length; no weights give no parts.
        /// </summary>
        public static List<Interval> DivideInterval(Interval interval, List<double> weights, double gap = 0)
        {
            var parts = new List<Interval>();
            if (weights.Count == 0) return parts;
            var total = weights.Sum();
            var gapLength = interval.Length * gap;
            var free = interval.Length - gapLength * (weights.Count - 1);
            var start = interval.Min;
            foreach (var weight in weights)
            {
                var length = total > 0 ? free * weight / total : 0;
                parts.Add(new Interval(start, start + length));
                start += length + gapLength;
            }
            return parts;
        }

        /// <summary>
        /// Maps a step index on one side onto the index on another side that lies at the nearest
        /// distance. A negative index counts from the end, on both sides. For example, index 2 on
        /// [3300,3300,6000] falls at 6600, which is index 2 on [3300,3300,3600] and index 1 on
        /// [6600].
        /// </summary>
        public static int RemapIndex(int index, ushort[] fromSteps, ushort[] toSteps)
        {
            var fromEnd = index < 0;
            var from = fromEnd ? fromSteps.Reverse().ToArray() : fromSteps;
            var to = fromEnd ? toSteps.Reverse().ToArray() : toSteps;
            double distance = from.Take(Math.Abs(index)).Sum(s => (double)s);

            int nearest = 0;
            double sum = 0;
            double nearestDifference = distance;
            for (int k = 1; k <= to.Length; k++)
            {
                sum += to[k - 1];
                if (Math.Abs(sum - distance) < nearestDifference)
                {
                    nearestDifference = Math.Abs(sum - distance);
                    nearest = k;
                }
            }
            return fromEnd ? -nearest : nearest;
        }

        /// <summary>
        /// Area of a closed planar polyline in any plane, in the square of its units. The closing
        /// point may be repeated or left out.
        /// </summary>
        public static double ComputeClosedPolylineArea(Polyline polyline)
        {
            var points = polyline.ToList();
            var sum = new Vector3d(0, 0, 0);
            for (int i = 1; i < points.Count - 1; i++)
                sum = sum + Vector3d.CrossProduct(points[i] - points[0], points[i + 1] - points[0]);
            return sum.Length / 2;
        }

        /// <summary>
        /// A curve that is not a polyline is approximated by one first.
        /// </summary>
        public static double ComputeClosedPolylineArea(Curve curve)
        {
            Polyline polyline;
            if (!curve.TryGetPolyline(out polyline))
                polyline = curve.ToPolyline(0.1, 0.1, 0, 0).ToPolyline();
            return ComputeClosedPolylineArea(polyline);
        }

        /// <summary>
        /// Short side of the block, see HBlock.GetLattitudeSize.
        /// </summary>
        public static double GetHblockWidth(HBlock hblock)
        {
            return hblock.GetLattitudeSize();
        }

        /// <summary>
        /// Long side of the block, see HBlock.GetLongitudeSize.
        /// </summary>
        public static double GetHblockLength(HBlock hblock)
        {
            return hblock.GetLongitudeSize();
        }

        /// <summary>
        /// Lays the level code's apartments out as the create-level component does and gives every
        /// level of the block the same layout; a failed layout leaves them null.
        /// </summary>
        public static void CreateLevelFromLevelCode(HBlock hblock, LevelCode levelCode)
        {
            var floorPlan = levelCode.PlacedAptContainers.Select(ac => new AptGeometry(ac.AptContainer)).ToList();
            var floorCreator = new LevelsCreator(floorPlan, levelCode);
            foreach (var level in hblock.Levels)
            {
                level.FloorLayout = floorCreator.FloorLayout;
            }
        }

        /// <summary>
        /// Start points of the segments where the direction changes, without the closing point;
        /// an open curve also keeps its two ends.
        /// </summary>
        public static List<Point3d> GetCurveCorners(Curve curve)
        {
            var segments = curve.DuplicateSegments();
            var corners = new List<Point3d>();
            for (int i = 0; i < segments.Length; i++)
            {
                if (i == 0 && !curve.IsClosed)
                {
                    corners.Add(segments[i].PointAtStart);
                    continue;
                }
                var previous = segments[(i + segments.Length - 1) % segments.Length];
                var previousDirection = previous.PointAtEnd - previous.PointAtStart;
                var direction = segments[i].PointAtEnd - segments[i].PointAtStart;
                if (previousDirection.IsParallelTo(direction, 1e-3) != 1)
                    corners.Add(segments[i].PointAtStart);
            }
            if (!curve.IsClosed && segments.Length > 0)
                corners.Add(segments[segments.Length - 1].PointAtEnd);
            return corners;
        }

        /// <summary>
        /// Cyclic shift: the element at shift comes first. A closed list (last equal to first)
        /// stays closed, so [A,B,C,A] shifted by 1 gives [B,C,A,B].
        /// </summary>
        public static IEnumerable<T> ShiftList<T>(List<T> list, int shift)
        {
            var closed = list.Count > 1 && EqualityComparer<T>.Default.Equals(list[0], list[list.Count - 1]);
            var open = closed ? list.Take(list.Count - 1).ToList() : list;
            if (open.Count == 0) return open;
            var k = (shift % open.Count + open.Count) % open.Count;
            var shifted = open.Skip(k).Concat(open.Take(k)).ToList();
            if (closed) shifted.Add(shifted[0]);
            return shifted;
        }

        /// <summary>
        /// One closed mesh per block: the boundary corners extruded up by the block height, with
        /// the footprint triangulated for the floor and the roof.
        /// </summary>
        public static IEnumerable<Mesh> GetMeshes(IEnumerable<HBlock> hblocks)
        {
            return hblocks.Select(GetMesh).ToList();
        }

        private static Mesh GetMesh(HBlock hblock)
        {
            var corners = GetCurveCorners(hblock.Boundary);
            var n = corners.Count;
            var up = new Vector3d(0, 0, hblock.Height);
            var mesh = new Mesh();
            mesh.Vertices.AddVertices(corners);
            mesh.Vertices.AddVertices(corners.Select(p => p + up));

            var faces = new List<MeshFace>();
            for (int i = 0; i < n; i++)
            {
                var j = (i + 1) % n;
                faces.Add(new MeshFace(i, j, n + j));
                faces.Add(new MeshFace(i, n + j, n + i));
            }

            // The triangulation adds no points, so its vertex ids are the corner indices.
            var footprint = new Polygon();
            footprint.Add(new Contour(corners.Select(p => new Vertex(p.X, p.Y))));
            foreach (var t in footprint.Triangulate(new ConstraintOptions(), new QualityOptions()).Triangles)
            {
                faces.Add(new MeshFace(t.GetVertexID(0), t.GetVertexID(2), t.GetVertexID(1)));
                faces.Add(new MeshFace(n + t.GetVertexID(0), n + t.GetVertexID(1), n + t.GetVertexID(2)));
            }
            mesh.Faces.AddFaces(faces);
            return mesh;
        }

        /// <summary>
        /// Blocks whose boundaries come within tolerance of each other belong to one house, also
        /// through a chain of blocks. Houses and the blocks in them keep the input order.
        /// </summary>
        public static List<List<HBlock>> FindHouseFromHBlocks(List<HBlock> hblocks, double tolerance = 1000)
        {
            var house = Enumerable.Range(0, hblocks.Count).ToArray();
            for (int i = 0; i < hblocks.Count; i++)
            {
                for (int j = i + 1; j < hblocks.Count; j++)
                {
                    if (house[i] == house[j]) continue;
                    Point3d pointA, pointB;
                    if (!hblocks[i].Boundary.ClosestPoints(hblocks[j].Boundary, out pointA, out pointB)) continue;
                    if (pointA.DistanceTo(pointB) > tolerance) continue;
                    var joined = house[j];
                    for (int k = 0; k < house.Length; k++)
                        if (house[k] == joined) house[k] = house[i];
                }
            }
            return hblocks.Select((h, i) => new { h, i }).GroupBy(a => house[a.i]).Select(g => g.Select(a => a.h).ToList()).ToList();
        }

        /// <summary>
        /// Filled mesh of a closed planar outline. The outline is copied, because the meshing
        /// moves the polyline it gets.
        /// </summary>
        public static Mesh GetBaseBoundaryMesh(Polyline polyline)
        {
            return MeshingService.CreateMeshFromClosedPolyline(new Polyline(polyline), 0.01);
        }

        /// <summary>
        /// Clockwise outline from the stored sizes with its corner at the origin: a Length by Width
        /// rectangle along X, or for a corner section an L whose second leg is WidthCorner wide and
        /// reaches SmallCornerSide along Y. A size ending in R mirrors the L to negative X.
        /// </summary>
        public static Curve GetCurveFromBlockSection(BlockSectionDB blockSection)
        {
            var width = blockSection.Width;
            var length = blockSection.Length;
            List<Point3d> points;
            if (blockSection.HBType == HBlockType.Corner.ToString())
            {
                var cornerWidth = blockSection.WidthCorner;
                var cornerSide = blockSection.SmallCornerSide;
                points = new List<Point3d>
                {
                    new Point3d(0, 0, 0), new Point3d(0, cornerSide, 0), new Point3d(cornerWidth, cornerSide, 0),
                    new Point3d(cornerWidth, width, 0), new Point3d(length, width, 0), new Point3d(length, 0, 0)
                };
                if (blockSection.Size != null && blockSection.Size.EndsWith("R"))
                {
                    points = points.Select(p => new Point3d(-p.X, p.Y, 0)).ToList();
                    points.Reverse(1, points.Count - 1);
                }
            }
            else
            {
                points = new List<Point3d>
                {
                    new Point3d(0, 0, 0), new Point3d(0, width, 0), new Point3d(length, width, 0), new Point3d(length, 0, 0)
                };
            }
            points.Add(points[0]);
            return new Polyline(points).ToNurbsCurve();
        }

        /// <summary>
        /// Whole-string pattern: '*' matches any run of characters and '?' one character; the rest
        /// is matched literally.
        /// </summary>
        public static string WildcardToRegex(string wildcard)
        {
            return "^" + Regex.Escape(wildcard).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }
    }
}
