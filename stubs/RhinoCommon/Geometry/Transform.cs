// Stand-in for RhinoCommon (the host CAD system's SDK): Transform (a real 4x4 matrix acting on
// column vectors) and BoundingBox of Rhino.Geometry.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>
    /// The sixteen matrix entries are internal fields in this stub, unlike RhinoCommon, where M00
    /// to M33 are public properties.
    /// </summary>
    public struct Transform
    {
        // row-major 4x4; a point p maps to M * (p, 1)
        internal double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

        /// <summary>
        /// Identity is internal here, unlike RhinoCommon, where Transform.Identity is public.
        /// </summary>
        internal static Transform Identity => new Transform { M00 = 1, M11 = 1, M22 = 1, M33 = 1 };

        /// <summary>
        /// The row and column indexer is internal here, unlike RhinoCommon, where it is public.
        /// </summary>
        internal double this[int r, int c]
        {
            get
            {
                switch (r * 4 + c)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; default: return M33;
                }
            }
            set
            {
                switch (r * 4 + c)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
                }
            }
        }

        /// <summary>
        /// Points and vectors go through the internal Apply and ApplyVector here, unlike
        /// RhinoCommon, where a Transform is applied to them with the * operator.
        /// </summary>
        internal Point3d Apply(Point3d p)
        {
            double x = M00 * p.X + M01 * p.Y + M02 * p.Z + M03;
            double y = M10 * p.X + M11 * p.Y + M12 * p.Z + M13;
            double z = M20 * p.X + M21 * p.Y + M22 * p.Z + M23;
            double w = M30 * p.X + M31 * p.Y + M32 * p.Z + M33;
            if (w != 1 && w != 0) { x /= w; y /= w; z /= w; }
            return new Point3d(x, y, z);
        }

        internal Vector3d ApplyVector(Vector3d v) =>
            new Vector3d(M00 * v.X + M01 * v.Y + M02 * v.Z, M10 * v.X + M11 * v.Y + M12 * v.Z, M20 * v.X + M21 * v.Y + M22 * v.Z);

        public static Transform operator *(Transform a, Transform b)
        {
            var r = new Transform();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }

        public static Transform Translation(Vector3d motion)
        {
            var t = Identity;
            t.M03 = motion.X; t.M13 = motion.Y; t.M23 = motion.Z;
            return t;
        }

        /// <summary>Maps plane0's frame onto plane1's: a point with plane0 coordinates (u,v,w) goes
        /// to the point with the same plane1 coordinates.</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1) => FromFrame(plane1) * ToFrame(plane0);

        public static Transform Mirror(Plane mirrorPlane) => Mirror(mirrorPlane.Origin, mirrorPlane.ZAxis);

        /// <summary>Reflection in the plane through the point with the given normal.</summary>
        public static Transform Mirror(Point3d pointOnMirrorPlane, Vector3d normalToMirrorPlane)
        {
            var n = normalToMirrorPlane.Unit();
            var t = Identity;
            double[] nv = { n.X, n.Y, n.Z };
            double d = n.X * pointOnMirrorPlane.X + n.Y * pointOnMirrorPlane.Y + n.Z * pointOnMirrorPlane.Z;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) t[i, j] -= 2 * nv[i] * nv[j];
                t[i, 3] = 2 * d * nv[i];
            }
            return t;
        }

        /// <summary>Scales by x, y, z along the plane's axes, keeping the plane origin fixed.</summary>
        public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
        {
            var s = Identity;
            s.M00 = xScaleFactor; s.M11 = yScaleFactor; s.M22 = zScaleFactor;
            return FromFrame(plane) * s * ToFrame(plane);
        }

        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            var t = Identity;
            t.M00 = t.M11 = t.M22 = scaleFactor;
            t.M03 = anchor.X * (1 - scaleFactor);
            t.M13 = anchor.Y * (1 - scaleFactor);
            t.M23 = anchor.Z * (1 - scaleFactor);
            return t;
        }

        /// <summary>Parallel projection onto the plane along the direction; the zero matrix when
        /// the direction lies in the plane.</summary>
        public static Transform ProjectAlong(Plane plane, Vector3d direction)
        {
            var n = plane.ZAxis;
            double dn = direction * n;
            if (Math.Abs(dn) < RhinoMath.ZeroTolerance) return new Transform();
            // p' = p - ((p - O)·n / (d·n)) d
            var t = Identity;
            double[] dv = { direction.X, direction.Y, direction.Z };
            double[] nv = { n.X, n.Y, n.Z };
            double on = plane.Origin.X * n.X + plane.Origin.Y * n.Y + plane.Origin.Z * n.Z;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) t[i, j] -= dv[i] * nv[j] / dn;
                t[i, 3] = dv[i] * on / dn;
            }
            return t;
        }

        // world -> plane coordinates
        private static Transform ToFrame(Plane p)
        {
            var t = Identity;
            Vector3d[] ax = { p.XAxis, p.YAxis, p.ZAxis };
            for (int i = 0; i < 3; i++)
            {
                t[i, 0] = ax[i].X; t[i, 1] = ax[i].Y; t[i, 2] = ax[i].Z;
                t[i, 3] = -(ax[i].X * p.Origin.X + ax[i].Y * p.Origin.Y + ax[i].Z * p.Origin.Z);
            }
            return t;
        }

        // plane coordinates -> world
        private static Transform FromFrame(Plane p)
        {
            var t = Identity;
            Vector3d[] ax = { p.XAxis, p.YAxis, p.ZAxis };
            for (int j = 0; j < 3; j++)
            {
                t[0, j] = ax[j].X; t[1, j] = ax[j].Y; t[2, j] = ax[j].Z;
            }
            t.M03 = p.Origin.X; t.M13 = p.Origin.Y; t.M23 = p.Origin.Z;
            return t;
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>Box of the points; Unset when there are none.</summary>
        public BoundingBox(IEnumerable<Point3d> points)
        {
            Min = Point3d.Unset;
            Max = Point3d.Unset;
            bool first = true;
            if (points == null) return;
            foreach (var p in points)
            {
                if (!p.IsValid) continue;
                if (first) { Min = p; Max = p; first = false; continue; }
                Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
                Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
            }
        }

        /// <summary>
        /// Min and Max are internal here, unlike RhinoCommon, where they are public and settable.
        /// </summary>
        internal Point3d Min { get; set; }
        internal Point3d Max { get; set; }

        /// <summary>
        /// IsValid is internal here, unlike RhinoCommon, where BoundingBox.IsValid is public.
        /// </summary>
        internal bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;

        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);

        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);

        public bool Contains(Point3d point)
        {
            if (!IsValid || !point.IsValid) return false;
            return point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y && point.Z >= Min.Z && point.Z <= Max.Z;
        }

        /// <summary>Bottom corners counter-clockwise from Min, then the top ones.</summary>
        public Point3d[] GetCorners()
        {
            return new[]
            {
                new Point3d(Min.X, Min.Y, Min.Z), new Point3d(Max.X, Min.Y, Min.Z),
                new Point3d(Max.X, Max.Y, Min.Z), new Point3d(Min.X, Max.Y, Min.Z),
                new Point3d(Min.X, Min.Y, Max.Z), new Point3d(Max.X, Min.Y, Max.Z),
                new Point3d(Max.X, Max.Y, Max.Z), new Point3d(Min.X, Max.Y, Max.Z),
            };
        }

        public void Inflate(double amount)
        {
            if (!IsValid) return;
            Min = new Point3d(Min.X - amount, Min.Y - amount, Min.Z - amount);
            Max = new Point3d(Max.X + amount, Max.Y + amount, Max.Z + amount);
        }
    }
}
