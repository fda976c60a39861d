// Stand-in for RhinoCommon (the host CAD system's SDK): Mesh, MeshFace, the mesh lists of
// Rhino.Geometry.Collections and Rhino.Geometry.Intersect.Intersection (real ray casting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public struct MeshFace
    {
        /// <summary>A triangle: D repeats C.</summary>
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        internal MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

        public int A { get; internal set; }
        public int B { get; internal set; }
        public int C { get; internal set; }
        public int D { get; internal set; }

        internal bool IsQuad => C != D;
    }

    [JsonConverter(typeof(MeshJsonConverter))]
    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList();
            Faces = new MeshFaceList();
            Normals = new MeshVertexNormalList(this);
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexNormalList Normals { get; }

        public override bool IsValid => Vertices.Items.Count > 0 && Faces.Items.Count > 0 &&
            Faces.Items.All(f => new[] { f.A, f.B, f.C, f.D }.All(i => i >= 0 && i < Vertices.Items.Count));

        /// <summary>Drops faces with bad or repeated indices and vertices no face uses.</summary>
        public bool Compact()
        {
            int n = Vertices.Items.Count;
            var faces = Faces.Items.Where(f =>
                new[] { f.A, f.B, f.C, f.D }.All(i => i >= 0 && i < n) && f.A != f.B && f.B != f.C && f.A != f.C).ToList();
            var used = new int[n];
            for (int i = 0; i < n; i++) used[i] = -1;
            var keep = new List<int>();
            foreach (var f in faces)
                foreach (var i in new[] { f.A, f.B, f.C, f.D })
                    if (used[i] < 0) { used[i] = keep.Count; keep.Add(i); }
            bool normalsOk = Normals.Items.Count == n;
            Vertices.Items = keep.Select(i => Vertices.Items[i]).ToList();
            Normals.Items = normalsOk ? keep.Select(i => Normals.Items[i]).ToList() : new List<Vector3f>();
            Faces.Items = faces.Select(f => new MeshFace(used[f.A], used[f.B], used[f.C], used[f.D])).ToList();
            return true;
        }

        /// <summary>Reverses vertex normals and/or the winding of the faces.</summary>
        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            // The faceNormals flag is ignored, because this stub keeps no face normals;
            // RhinoCommon's Flip reverses the mesh's face normals when that flag is set.
            if (vertexNormals)
                Normals.Items = Normals.Items.Select(v => new Vector3f(-v.X, -v.Y, -v.Z)).ToList();
            if (faceOrientation)
                Faces.Items = Faces.Items.Select(f => f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B)).ToList();
        }

        /// <summary>Ray parity test of a closed mesh. A point within tolerance of the surface
        /// counts as inside unless strictlyIn is set.</summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            var tris = Triangles().ToList();
            if (tris.Count == 0) return false;
            double dist = tris.Min(t => DistanceToTriangle(point, t.Item1, t.Item2, t.Item3));
            if (dist <= tolerance) return !strictlyIn;
            // three skew directions, majority vote, so a ray through an edge does not decide alone
            var dirs = new[] { new Vector3d(0.5773, 0.5774, 0.5776), new Vector3d(-0.3213, 0.8817, -0.3457), new Vector3d(0.7071, -0.1234, -0.6963) };
            int inside = 0;
            foreach (var d in dirs)
            {
                int hits = 0;
                foreach (var t in tris)
                    if (Intersect.Intersection.RayTriangle(point, d, t.Item1, t.Item2, t.Item3) > 0) hits++;
                if (hits % 2 == 1) inside++;
            }
            return inside >= 2;
        }

        public override bool Transform(Transform xform)
        {
            Vertices.Items = Vertices.Items.Select(v => { var p = xform.Apply(v); return new Point3f((float)p.X, (float)p.Y, (float)p.Z); }).ToList();
            if (Normals.Items.Count > 0) Normals.ComputeNormals();
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Items.Select(v => (Point3d)v));

        public override GeometryBase Duplicate()
        {
            var m = new Mesh();
            m.Vertices.Items = new List<Point3f>(Vertices.Items);
            m.Faces.Items = new List<MeshFace>(Faces.Items);
            m.Normals.Items = new List<Vector3f>(Normals.Items);
            return CopyUserStrings(m);
        }

        // faces as triangles (quads split along A-C)
        internal IEnumerable<Tuple<Point3d, Point3d, Point3d>> Triangles()
        {
            var v = Vertices.Items;
            foreach (var f in Faces.Items)
            {
                yield return Tuple.Create((Point3d)v[f.A], (Point3d)v[f.B], (Point3d)v[f.C]);
                if (f.IsQuad) yield return Tuple.Create((Point3d)v[f.A], (Point3d)v[f.C], (Point3d)v[f.D]);
            }
        }

        private static double DistanceToTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            // projection inside the triangle, otherwise the nearest edge
            var n = Vector3d.CrossProduct(b - a, c - a);
            double nn = n * n;
            if (nn > 0)
            {
                double h = ((p - a) * n) / nn;
                var q = p.Offset(n, -h);
                var c1 = Vector3d.CrossProduct(b - a, q - a) * n;
                var c2 = Vector3d.CrossProduct(c - b, q - b) * n;
                var c3 = Vector3d.CrossProduct(a - c, q - c) * n;
                if (c1 >= 0 && c2 >= 0 && c3 >= 0) return q.DistanceTo(p);
            }
            return Math.Min(DistanceToSegment(p, a, b), Math.Min(DistanceToSegment(p, b, c), DistanceToSegment(p, c, a)));
        }

        private static double DistanceToSegment(Point3d p, Point3d a, Point3d b) =>
            Point3d.Interpolate(a, b, Curve.ClosestOnSegment(a, b, p)).DistanceTo(p);
    }
}

namespace Rhino.Geometry
{
    /// <summary>JSON shape of a mesh: {"Vertices": [[x,y,z],...], "Faces": [[a,b,c,d],...]};
    /// normals are recomputed on reading when the mesh had them.</summary>
    internal class MeshJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Mesh);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var m = (Mesh)value;
            new JObject
            {
                ["Vertices"] = new JArray(m.Vertices.Items.Select(v => new JArray(v.X, v.Y, v.Z))),
                ["Faces"] = new JArray(m.Faces.Items.Select(f => new JArray(f.A, f.B, f.C, f.D))),
                ["Normals"] = m.Normals.Items.Count > 0,
            }.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var o = JObject.Load(reader);
            var m = new Mesh();
            m.Vertices.Items = ((JArray)o["Vertices"]).Select(a => new Point3f((float)a[0], (float)a[1], (float)a[2])).ToList();
            m.Faces.Items = ((JArray)o["Faces"]).Select(a => new MeshFace((int)a[0], (int)a[1], (int)a[2], (int)a[3])).ToList();
            if ((bool?)o["Normals"] == true) m.Normals.ComputeNormals();
            return m;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        internal List<Point3f> Items = new List<Point3f>();
        internal MeshVertexList() { }

        public Point3f this[int index] => Items[index];

        public void AddVertices(IEnumerable<Point3d> vertices)
        {
            Items.AddRange(vertices.Select(p => new Point3f((float)p.X, (float)p.Y, (float)p.Z)));
        }
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        internal List<MeshFace> Items = new List<MeshFace>();
        internal MeshFaceList() { }

        public void AddFaces(IEnumerable<MeshFace> faces) => Items.AddRange(faces);

        public IEnumerator<MeshFace> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class MeshVertexNormalList
    {
        private readonly Mesh _mesh;
        internal List<Vector3f> Items = new List<Vector3f>();
        internal MeshVertexNormalList(Mesh mesh) { _mesh = mesh; }

        /// <summary>Each vertex normal is the unit sum of the area-weighted normals of its faces.</summary>
        public bool ComputeNormals()
        {
            var v = _mesh.Vertices.Items;
            var sums = new Vector3d[v.Count];
            foreach (var f in _mesh.Faces.Items)
            {
                var idx = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
                if (idx.Any(i => i < 0 || i >= v.Count)) return false;
                Point3d a = v[f.A], b = v[f.B], c = v[f.C];
                var n = Vector3d.CrossProduct(b - a, c - a);
                if (f.IsQuad) n = n + Vector3d.CrossProduct(c - a, (Point3d)v[f.D] - a);
                foreach (var i in idx) sums[i] = sums[i] + n;
            }
            Items = sums.Select(s => { var u = s.Unit(); return new Vector3f((float)u.X, (float)u.Y, (float)u.Z); }).ToList();
            return true;
        }
    }
}

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        /// <summary>Ray parameter (in units of the direction's length) of the nearest hit in
        /// front of the start, or -1 when the ray misses.</summary>
        public static double MeshRay(Mesh mesh, Ray3d ray)
        {
            if (mesh == null) return -1;
            double best = double.MaxValue;
            foreach (var t in mesh.Triangles())
            {
                double s = RayTriangle(ray.Position, ray.Direction, t.Item1, t.Item2, t.Item3);
                if (s > 0 && s < best) best = s;
            }
            return best == double.MaxValue ? -1 : best;
        }

        // Möller–Trumbore; the ray parameter of the hit, or -1
        internal static double RayTriangle(Point3d o, Vector3d d, Point3d v0, Point3d v1, Point3d v2)
        {
            var e1 = v1 - v0; var e2 = v2 - v0;
            var h = Vector3d.CrossProduct(d, e2);
            double a = e1 * h;
            double scale = e1.Length * e2.Length * d.Length;
            if (Math.Abs(a) <= 1e-12 * scale) return -1;
            double f = 1 / a;
            var s = o - v0;
            double u = f * (s * h);
            if (u < 0 || u > 1) return -1;
            var q = Vector3d.CrossProduct(s, e1);
            double v = f * (d * q);
            if (v < 0 || u + v > 1) return -1;
            double t = f * (e2 * q);
            return t > 1e-9 ? t : -1;
        }
    }
}
