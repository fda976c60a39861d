// Stand-in for RhinoCommon (the host CAD system's SDK): Plane, Circle, Arc and Rectangle3d of
// Rhino.Geometry, mutable structs with real frame math.
using System;
using Newtonsoft.Json;

namespace Rhino.Geometry
{
    public struct Plane
    {
        public Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            var z = normal.Unit();
            var x = PerpendicularTo(z);
            x.Unitize();
            XAxis = x;
            YAxis = Vector3d.CrossProduct(z, x);
            ZAxis = z;
        }

        /// <summary>X is unitised, Y is made perpendicular to X, Z = X × Y.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            var x = xDirection.Unit();
            var y = Vector3d.Sub(yDirection, x * (yDirection * x)).Unit();
            XAxis = x;
            YAxis = y;
            ZAxis = Vector3d.CrossProduct(x, y);
        }

        /// <summary>Origin at a, X towards b, Y on c's side.</summary>
        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint)
        {
            Origin = origin;
            var x = (xPoint - origin).Unit();
            var z = Vector3d.CrossProduct(xPoint - origin, yPoint - origin).Unit();
            XAxis = x;
            ZAxis = z;
            YAxis = Vector3d.CrossProduct(z, x);
        }

        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        [JsonIgnore] public Vector3d Normal => ZAxis;
        [JsonIgnore] public double OriginX => Origin.X;
        [JsonIgnore] public double OriginY => Origin.Y;

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                if (!Origin.IsValid || !XAxis.IsValid || !YAxis.IsValid || !ZAxis.IsValid) return false;
                const double tol = 1e-6;
                if (Math.Abs(XAxis.Length - 1) > tol || Math.Abs(YAxis.Length - 1) > tol || Math.Abs(ZAxis.Length - 1) > tol) return false;
                if (Math.Abs(XAxis * YAxis) > tol || Math.Abs(YAxis * ZAxis) > tol || Math.Abs(ZAxis * XAxis) > tol) return false;
                return Vector3d.CrossProduct(XAxis, YAxis) * ZAxis > 0;
            }
        }

        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };
        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = new Vector3d(1, 0, 0), YAxis = new Vector3d(0, 1, 0), ZAxis = new Vector3d(0, 0, 1) };
        public static Plane WorldYZ => new Plane { Origin = Point3d.Origin, XAxis = new Vector3d(0, 1, 0), YAxis = new Vector3d(0, 0, 1), ZAxis = new Vector3d(1, 0, 0) };
        public static Plane WorldZX => new Plane { Origin = Point3d.Origin, XAxis = new Vector3d(0, 0, 1), YAxis = new Vector3d(1, 0, 0), ZAxis = new Vector3d(0, 1, 0) };

        public Plane Clone() => this;

        /// <summary>Swaps X and Y and reverses Z.</summary>
        public void Flip()
        {
            var x = XAxis;
            XAxis = YAxis;
            YAxis = x;
            ZAxis = -ZAxis;
        }

        public Point3d PointAt(double u, double v) => Origin.Offset(XAxis, u).Offset(YAxis, v);

        /// <summary>World point to plane coordinates (x, y, height above the plane).</summary>
        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            var d = ptSample - Origin;
            ptPlane = new Point3d(d * XAxis, d * YAxis, d * ZAxis);
            return true;
        }

        /// <summary>Rotates the axes about an axis through the origin.</summary>
        public bool Rotate(double angle, Vector3d axis)
        {
            Vector3d x = XAxis, y = YAxis, z = ZAxis;
            if (!x.Rotate(angle, axis) || !y.Rotate(angle, axis) || !z.Rotate(angle, axis)) return false;
            XAxis = x; YAxis = y; ZAxis = z;
            return true;
        }

        /// <summary>Origin and axis tips are transformed, then the frame is rebuilt from X and Y.</summary>
        public bool Transform(Transform xform)
        {
            if (!IsValid) return false;
            var o = xform.Apply(Origin);
            var x = xform.Apply(Origin + XAxis) - o;
            var y = xform.Apply(Origin + YAxis) - o;
            var p = new Plane(o, x, y);
            if (!p.IsValid) return false;
            this = p;
            return true;
        }

        public bool Translate(Vector3d delta)
        {
            Origin = Origin + delta;
            return true;
        }

        private static Vector3d PerpendicularTo(Vector3d v)
        {
            // a vector perpendicular to v, chosen from its two largest components
            double ax = Math.Abs(v.X), ay = Math.Abs(v.Y), az = Math.Abs(v.Z);
            if (ay > ax) return az >= ax ? new Vector3d(0, v.Z, -v.Y) : new Vector3d(v.Y, -v.X, 0);
            return az > ay ? new Vector3d(v.Z, 0, -v.X) : new Vector3d(-v.Y, v.X, 0);
        }
    }

    public struct Circle
    {
        public Circle(Plane plane, double radius)
        {
            Plane = plane;
            Radius = radius;
        }

        internal Plane Plane { get; set; }
        internal double Radius { get; set; }

        /// <summary>t in radians from the plane's X axis towards its Y axis.</summary>
        public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));

        /// <summary>The circle as a closed smooth curve: the full arc's 256 samples, t = angle,
        /// the last point exactly the first.</summary>
        internal Curve ToCurve()
        {
            var c = new Arc(Plane, Radius, 2 * Math.PI).ToCurve();
            c.P[c.P.Count - 1] = c.P[0];
            return c;
        }
    }

    public struct Arc
    {
        /// <summary>Arc on the plane from its X axis, counter-clockwise through the angle.</summary>
        public Arc(Plane plane, double radius, double angleRadians)
        {
            Plane = plane;
            Radius = radius;
            Angle = angleRadians;
        }

        internal Plane Plane { get; set; }
        internal double Radius { get; set; }
        internal double Angle { get; set; }

        /// <summary>The arc as a smooth curve sampled every 2π/256 or finer, t = angle.</summary>
        internal Curve ToCurve()
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(Angle) / (2 * Math.PI) * 256));
            var c = new Circle(Plane, Radius);
            var ts = new double[n + 1];
            var pts = new Point3d[n + 1];
            for (int i = 0; i <= n; i++)
            {
                ts[i] = Angle * i / n;
                pts[i] = c.PointAt(ts[i]);
            }
            if (Angle < 0) { Array.Reverse(pts); for (int i = 0; i <= n; i++) ts[i] = Angle * (n - i) / n; }
            return new NurbsCurve(pts, ts, true);
        }
    }

    public struct Rectangle3d
    {
        public Rectangle3d(Plane plane, double width, double height)
            : this(plane, new Interval(0, width), new Interval(0, height)) { }

        public Rectangle3d(Plane plane, Interval x, Interval y)
        {
            Plane = plane;
            X = x;
            Y = y;
        }

        internal Plane Plane { get; set; }
        internal Interval X { get; set; }
        internal Interval Y { get; set; }

        public Point3d Center => Plane.PointAt((X.T0 + X.T1) / 2, (Y.T0 + Y.T1) / 2);

        internal Point3d Corner(int i)
        {
            switch (i)
            {
                case 0: return Plane.PointAt(X.T0, Y.T0);
                case 1: return Plane.PointAt(X.T1, Y.T0);
                case 2: return Plane.PointAt(X.T1, Y.T1);
                default: return Plane.PointAt(X.T0, Y.T1);
            }
        }

        /// <summary>Closed polyline of the four corners (five points).</summary>
        public Polyline ToPolyline() => new Polyline(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });

        public bool Transform(Transform xform)
        {
            var c0 = xform.Apply(Corner(0));
            var c1 = xform.Apply(Corner(1));
            var c3 = xform.Apply(Corner(3));
            var p = Plane;
            if (!p.Transform(xform)) return false;
            Plane = p;
            X = new Interval((c0 - p.Origin) * p.XAxis, (c1 - p.Origin) * p.XAxis);
            Y = new Interval((c0 - p.Origin) * p.YAxis, (c3 - p.Origin) * p.YAxis);
            return true;
        }
    }
}
