// Small replacement for Triangle.NET (beta 4 API): only the geometry input types that
// VelviNix.MeshingService builds (Vertex, Contour, Polygon) and the Triangulate extension.
using System;
using System.Collections.Generic;
using TriangleNet.Meshing;

namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public int ID { get; internal set; }
        public double X { get; }
        public double Y { get; }

        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// A closed ring of vertices; the last one joins back to the first.
    /// </summary>
    public class Contour
    {
        public List<Vertex> Points { get; }

        public Contour(IEnumerable<Vertex> points)
        {
            Points = new List<Vertex>(points);
        }
    }

    public class Polygon
    {
        public List<Contour> Contours { get; } = new List<Contour>();

        /// <summary>Holes are not supported by this replacement.</summary>
        public void Add(Contour contour, bool hole = false)
        {
            if (hole) throw new NotSupportedException("Holes are not supported by this Triangle.NET replacement.");
            Contours.Add(contour);
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Triangulates the outline by ear clipping. No points are added, so the options are
        /// accepted but do not refine the mesh, and vertex ids follow the outline order once
        /// repeated points are merged.
        /// </summary>
        public static IMesh Triangulate(this Polygon polygon, ConstraintOptions options, QualityOptions quality)
        {
            if (polygon.Contours.Count != 1)
                throw new NotSupportedException("Exactly one outline is supported by this Triangle.NET replacement.");
            return EarClipping.Triangulate(polygon.Contours[0].Points);
        }
    }
}
