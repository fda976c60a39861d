// Small replacement for Triangle.NET (beta 4 API): the mesh result (IMesh, Mesh, Triangle with
// GetVertexID), the option classes MeshingService sets, and the ear clipping that fills them.
using System;
using System.Collections.Generic;
using System.Linq;
using TriangleNet.Geometry;
using TriangleNet.Topology;

namespace TriangleNet.Meshing
{
    public class ConstraintOptions
    {
        public bool ConformingDelaunay { get; set; }
    }

    public class QualityOptions
    {
        public double MinimumAngle { get; set; }
    }

    public interface IMesh
    {
        ICollection<Vertex> Vertices { get; }
        ICollection<Triangle> Triangles { get; }
    }
}

namespace TriangleNet.Topology
{
    public class Triangle
    {
        private readonly Vertex[] vertices;

        internal Triangle(Vertex a, Vertex b, Vertex c)
        {
            vertices = new[] { a, b, c };
        }

        /// <summary>
        /// Id of corner 0, 1 or 2; the corners run counter-clockwise.
        /// </summary>
        public int GetVertexID(int index)
        {
            return vertices[index].ID;
        }
    }
}

namespace TriangleNet
{
    public class Mesh : Meshing.IMesh
    {
        public ICollection<Vertex> Vertices { get; internal set; }
        public ICollection<Triangle> Triangles { get; internal set; }
    }

    internal static class EarClipping
    {
        internal static Mesh Triangulate(List<Vertex> outline)
        {
            // Repeated points (such as a closing point equal to the first) are merged.
            var vertices = new List<Vertex>();
            foreach (var v in outline)
            {
                if (vertices.Count > 0 && Same(vertices[vertices.Count - 1], v)) continue;
                vertices.Add(v);
            }
            if (vertices.Count > 1 && Same(vertices[0], vertices[vertices.Count - 1]))
                vertices.RemoveAt(vertices.Count - 1);
            if (vertices.Count < 3)
                throw new ArgumentException("The outline needs at least three distinct points.");
            for (int i = 0; i < vertices.Count; i++)
                vertices[i].ID = i;

            var extent = Math.Max(vertices.Max(v => v.X) - vertices.Min(v => v.X), vertices.Max(v => v.Y) - vertices.Min(v => v.Y));
            var eps = 1e-12 * extent * extent;

            // Work counter-clockwise.
            var ring = Enumerable.Range(0, vertices.Count).ToList();
            if (SignedArea(vertices) < 0) ring.Reverse();

            // Corner i of the ring (taken round the ring) and the turn at it: positive when convex.
            Vertex Corner(int i) => vertices[ring[(i + ring.Count) % ring.Count]];
            double Turn(int i) => Cross(Corner(i - 1), Corner(i), Corner(i + 1));

            // An ear: a convex corner whose triangle holds no other point, inside or on its edges.
            bool IsEar(int i)
            {
                Vertex a = Corner(i - 1), b = Corner(i), c = Corner(i + 1);
                return Turn(i) > eps && !ring.Select(k => vertices[k]).Any(p => p != a && p != b && p != c && Inside(p, a, b, c, eps));
            }

            var triangles = new List<Triangle>();
            while (ring.Count > 3)
            {
                var ear = IndexOf(ring.Count, IsEar);
                if (ear >= 0)
                {
                    triangles.Add(new Triangle(Corner(ear - 1), Corner(ear), Corner(ear + 1)));
                    ring.RemoveAt(ear);
                    continue;
                }

                // No ear: drop a point lying straight between its neighbours, it adds no area.
                var straight = IndexOf(ring.Count, i => Math.Abs(Turn(i)) <= eps);
                if (straight < 0)
                    throw new ArgumentException("The outline intersects itself.");
                ring.RemoveAt(straight);
            }
            if (Turn(1) > eps)
                triangles.Add(new Triangle(Corner(0), Corner(1), Corner(2)));

            return new Mesh { Vertices = vertices, Triangles = triangles };
        }

        private static bool Same(Vertex a, Vertex b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        /// <summary>
        /// The first index below count that matches, -1 when none does.
        /// </summary>
        private static int IndexOf(int count, Func<int, bool> match)
        {
            for (int i = 0; i < count; i++)
                if (match(i)) return i;
            return -1;
        }

        private static double Cross(Vertex a, Vertex b, Vertex c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private static double SignedArea(List<Vertex> vertices)
        {
            double sum = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                var p = vertices[i];
                var q = vertices[(i + 1) % vertices.Count];
                sum += p.X * q.Y - q.X * p.Y;
            }
            return sum / 2;
        }

        /// <summary>
        /// Inside or on the edge of the counter-clockwise triangle abc.
        /// </summary>
        private static bool Inside(Vertex p, Vertex a, Vertex b, Vertex c, double eps)
        {
            return Cross(a, b, p) >= -eps && Cross(b, c, p) >= -eps && Cross(c, a, p) >= -eps;
        }
    }
}
