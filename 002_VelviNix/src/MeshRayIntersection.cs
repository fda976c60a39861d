/*
 * Splits a Rhino mesh into triangles once, when the object is built, and then tests rays against
 * those triangles. The test is a Möller–Trumbore ray/triangle routine. The constructor fills
 * Triangles. Intersect walks that list in order and returns the distance to the first triangle the
 * ray hits, and IsHit turns that distance into a yes/no answer. A null mesh leaves Triangles null,
 * so a non-null mesh is needed before Intersect or IsHit is called.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace VelviNix
{
    public class MeshRayIntersection
    {
        public Mesh Mesh { get; set; }
        public List<Point3f[]> Triangles { get; set; }

        public MeshRayIntersection(Mesh mesh)
        {
            if (mesh == null)
                return;
            Mesh = mesh;

            Triangles = new List<Point3f[]>();
            foreach (MeshFace face in mesh.Faces)
            {
                Point3f[] p1 =
                   {
                    mesh.Vertices[face.A],
                    mesh.Vertices[face.B],
                    mesh.Vertices[face.C],
                };
                Triangles.Add(p1);
                // A quad face is split along the diagonal A–C into the triangles ABC and ACD. A
                // triangle face has D equal to C, so it adds only ABC.
                if (face.D != face.C)
                {
                    Point3f[] p2 =
                    {
                        mesh.Vertices[face.A],
                        mesh.Vertices[face.C],
                        mesh.Vertices[face.D],
                    };
                    Triangles.Add(p2);
                }
            }
        }

        public bool IsHit(Ray3d ray)
        {
            // Intersect returns -1 on a miss and only positive distances otherwise, so any
            // non-negative value means a hit.
            return Intersect(ray) >= 0;
        }

        public double Intersect(Ray3d ray)
        {
            // This returns the first hit in list order, which is not necessarily the nearest one.
            foreach (Point3f[] t in Triangles)
            {
                float d = IntersectRayTriangle(ray, t[0], t[1], t[2]);
                if (!Single.IsNaN(d))
                    return d;
            }
            return -1.0;
        }

        /// <summary>
        /// The result is the ray parameter t, so the hit point is Position + t·Direction and t is
        /// measured in multiples of the Direction length. NaN means the ray missed.
        /// </summary>
        public static float IntersectRayTriangle(Ray3d ray, Point3f v0, Point3f v1, Point3f v2)
        {
            Vector3d h = v1 - v0;
            Vector3d g = v2 - v0;
            Vector3d n = Vector3d.CrossProduct(ray.Direction, g);
            double a = h * n;
            // A value of a near zero means the ray runs parallel to the triangle's plane, so there
            // is no single hit point.
            if (a > -1e-6f && a < 1e-6f)
                return Single.NaN;
            float f = 1 / (float)a;
            Vector3d s = ray.Position - (Point3d)v0;
            float u = f * (float)(s * n);
            // The values u and v are barycentric coordinates. The point lies inside the triangle
            // only when u ≥ 0, v ≥ 0 and u + v ≤ 1.
            if (u < 0 || u > 1)
                return Single.NaN;
            Vector3d q = Vector3d.CrossProduct(s, h);
            float v = f * (float)(ray.Direction * q);
            if (v < 0 || u + v > 1)
                return Single.NaN;
            float dist = f * (float)(g * q);
            // Only hits more than 1e-6 ahead of the origin count, so a ray that starts on a face
            // does not hit that same face.
            if (dist > 1e-6f)
                return dist;
            return Single.NaN;
        }
    }
}
