// Stand-in for RhinoCommon (the host CAD system's SDK): points, vectors, intervals, lines and rays
// of Rhino.Geometry. Only the members the project calls, with real arithmetic.
using System;
using Newtonsoft.Json;

namespace Rhino.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d point) { X = point.X; Y = point.Y; Z = point.Z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        [JsonIgnore]
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double DistanceTo(Point3d other)
        {
            double dx = other.X - X, dy = other.Y - Y, dz = other.Z - Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public void Transform(Transform xform)
        {
            this = xform.Apply(this);
        }

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator /(Point3d p, double d) => new Point3d(p.X / d, p.Y / d, p.Z / d);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);

        public bool Equals(Point3d other) => this == other;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);

        // helpers used inside the stand-in
        internal static Point3d Interpolate(Point3d a, Point3d b, double s) =>
            new Point3d(a.X + (b.X - a.X) * s, a.Y + (b.Y - a.Y) * s, a.Z + (b.Z - a.Z) * s);
        internal Point3d Offset(Vector3d v, double s) => new Point3d(X + v.X * s, Y + v.Y * s, Z + v.Z * s);
    }

    public struct Point3f
    {
        /// <summary>
        /// This constructor is internal here, unlike RhinoCommon, where Point3f can be built by any
        /// caller; the same holds for the Vector3f constructor below.
        /// </summary>
        internal Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public static Vector3f operator -(Point3f a, Point3f b) => new Vector3f(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public struct Point2d
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Vector3f
    {
        internal Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        [JsonIgnore]
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        /// <summary>
        /// Unset is internal here, unlike RhinoCommon, where Vector3d.Unset is public.
        /// </summary>
        internal static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        internal bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>1 parallel, -1 antiparallel, 0 otherwise (or a zero vector).</summary>
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            double ll = Length * other.Length;
            if (ll <= 0) return 0;
            double cos = (this * other) / ll;
            double cosTol = Math.Cos(angleTolerance);
            if (cos >= cosTol) return 1;
            if (cos <= -cosTol) return -1;
            return 0;
        }

        public bool IsPerpendicularTo(Vector3d other, double angleTolerance)
        {
            double ll = Length * other.Length;
            if (ll <= 0) return false;
            return Math.Abs((this * other) / ll) <= Math.Sin(angleTolerance);
        }

        public bool Reverse()
        {
            X = -X; Y = -Y; Z = -Z;
            return true;
        }

        /// <summary>Rotates about an axis through the origin (right-hand rule).</summary>
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            var k = rotationAxis;
            if (!k.Unitize()) return false;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            var kxv = CrossProduct(k, this);
            double kv = k * this;
            this = new Vector3d(
                X * c + kxv.X * s + k.X * kv * (1 - c),
                Y * c + kxv.Y * s + k.Y * kv * (1 - c),
                Z * c + kxv.Z * s + k.Z * kv * (1 - c));
            return true;
        }

        public bool Unitize()
        {
            double l = Length;
            if (!(l > 0) || double.IsInfinity(l)) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }

        /// <summary>Angle in [0, π]; RhinoMath.UnsetValue when a vector is zero.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
            double d = a * b;
            if (d > 1) d = 1; else if (d < -1) d = -1;
            return Math.Acos(d);
        }

        /// <summary>Counter-clockwise angle from a to b measured in the plane, in [0, 2π).</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            double ax = a * plane.XAxis, ay = a * plane.YAxis;
            double bx = b * plane.XAxis, by = b * plane.YAxis;
            if ((ax == 0 && ay == 0) || (bx == 0 && by == 0)) return RhinoMath.UnsetValue;
            double angle = Math.Atan2(by, bx) - Math.Atan2(ay, ax);
            if (angle < 0) angle += 2 * Math.PI;
            if (angle >= 2 * Math.PI) angle -= 2 * Math.PI;
            return angle;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);

        public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);

        internal static Vector3d Sub(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        internal Vector3d Unit() { var v = this; return v.Unitize() ? v : new Vector3d(0, 0, 0); }
    }

    public struct Interval
    {
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

        // ends as given (the host calls them T0/T1); serialised so an interval round-trips
        [JsonProperty] internal double T0 { get; set; }
        /// <summary>
        /// T0 and T1 are internal here, unlike RhinoCommon, where they are public and settable, so
        /// outside code can read only Min, Max and Length.
        /// </summary>
        [JsonProperty] internal double T1 { get; set; }

        [JsonIgnore] public double Min => Math.Min(T0, T1);
        [JsonIgnore] public double Max => Math.Max(T0, T1);
        [JsonIgnore] public double Length => T1 - T0;
    }

    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
    }

    public struct Ray3d
    {
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }

        public Point3d Position { get; }
        public Vector3d Direction { get; }
    }
}
