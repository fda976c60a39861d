/*
 * Triangulates the flat region bounded by a closed polyline with Triangle.NET and returns a Rhino
 * mesh lying in the polyline's own plane. A copy of the polyline is first mapped onto world XY and
 * turned into a single Triangle.NET contour. That contour is meshed with conforming Delaunay and a
 * minimum-angle quality setting, then converted to a Rhino mesh at Z = 0. Finally the mesh is
 * mapped back with the reverse plane-to-plane transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using TriangleNet.Geometry;
using TriangleNet.Meshing;

namespace VelviNix
{
    public class MeshingService
    {
        public static Mesh CreateMeshFromClosedPolyline(Polyline polyline, double tolerance)
        {
            if (polyline == null) throw new ArgumentNullException(nameof(polyline));

            // to 2d
            Plane netPlane = Plane.Unset;
            // If the contour is not planar within the given tolerance, no plane is found and the
            // method throws with the message "the contour is not planar".
            if (!polyline.ToNurbsCurve().TryGetPlane(out netPlane, tolerance))
                throw new Exception("Контур не планарный");
            // A copy of the caller's polyline is moved onto world XY. Triangle.NET reads only X
            // and Y.
            polyline = new Polyline(polyline);
            polyline.Transform(Transform.PlaneToPlane(netPlane, Plane.WorldXY));

            Polygon poly = getPolygonFromPolyline(polyline);

            var constraints = new ConstraintOptions() {ConformingDelaunay = true};
            // This minimum angle of 1 is the quality bound that Triangle.NET applies to the
            // triangles it produces.
            var quality = new QualityOptions(){MinimumAngle = 1};

            var m = ConvertToRhinoMesh(poly.Triangulate(constraints, quality));

            // back to 3D
            m.Transform(Transform.PlaneToPlane(Plane.WorldXY, netPlane));

            return m;
        }

        private static Mesh ConvertToRhinoMesh(TriangleNet.Meshing.IMesh mesh)
        {
            var outputMesh = new Mesh();
            // Each face indexes vertices by GetVertexID, so those IDs have to match the order in
            // which mesh.Vertices is enumerated here.
            outputMesh.Vertices.AddVertices(mesh.Vertices.Select(v => new Point3d(v.X, v.Y, 0)));
            outputMesh.Faces.AddFaces(mesh.Triangles.Select(t => new MeshFace(t.GetVertexID(0), t.GetVertexID(1), t.GetVertexID(2))));
            outputMesh.Normals.ComputeNormals();
            // Compact runs after the faces are added, so any vertex that no face uses is removed
            // before the mesh is returned.
            outputMesh.Compact();
            return outputMesh;
        }

        private static Polygon getPolygonFromPolyline(Polyline poly)
        {
            var inputPolygon = new Polygon();
            List<Vertex> vertices = new List<Vertex>();
            foreach (var p in poly.ToList())
            {
                vertices.Add(new Vertex(p.X, p.Y));
            }
            // Passing false adds the contour as an outer boundary rather than as a hole.
            inputPolygon.Add(new Contour(vertices.ToArray()), false);
            return inputPolygon;
        }
    }
}
