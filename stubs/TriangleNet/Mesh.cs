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

            var triangles = new List<Triangle>();
            while (ring.Count > 3)
            {
                var clipped = false;
                for (int i = 0; i < ring.Count && !clipped; i++)
                {
                    var a = vertices[ring[(i + ring.Count - 1) % ring.Count]];
                    var b = vertices[ring[i]];
                    var c = vertices[ring[(i + 1) % ring.Count]];
                    if (Cross(a, b, c) <= eps) continue;
                    if (ring.Select(k => vertices[k]).Any(p => p != a && p != b && p != c && Inside(p, a, b, c, eps))) continue;
                    triangles.Add(new Triangle(a, b, c));
                    ring.RemoveAt(i);
                    clipped = true;
                }
                if (clipped) continue;

                // No ear: drop a point lying straight between its neighbours, it adds no area.
                var straight = Enumerable.Range(0, ring.Count).FirstOrDefault(i => Math.Abs(Cross(
                    vertices[ring[(i + ring.Count - 1) % ring.Count]], vertices[ring[i]], vertices[ring[(i + 1) % ring.Count]])) <= eps);
                if (Math.Abs(Cross(vertices[ring[(straight + ring.Count - 1) % ring.Count]], vertices[ring[straight]], vertices[ring[(straight + 1) % ring.Count]])) > eps)
                    throw new ArgumentException("The outline intersects itself.");
                ring.RemoveAt(straight);
            }
            if (Cross(vertices[ring[0]], vertices[ring[1]], vertices[ring[2]]) > eps)
                triangles.Add(new Triangle(vertices[ring[0]], vertices[ring[1]], vertices[ring[2]]));

            return new Mesh { Vertices = vertices, Triangles = triangles };
        }

        private static bool Same(Vertex a, Vertex b)
        {
            return a.X == b.X && a.Y == b.Y;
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
