/*
 * Holds a list of apartment geometries and an LLU instance. It also has private helpers that
 * reflect points and planes across a given plane with a Rhino mirror transform. Each helper builds
 * its own transform from the plane on every call.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace VelviNix.Kvartirografiya
{
    public class ApartmentsFromYaml
    {
        public List<AptGeometry> AptGeometries { get; set; }
        public LLU Llu { get; set; }

        public ApartmentsFromYaml(LevelCode levelCode, HBlock hBlock, AptConfiguration conf)
        {
            // The constructor only sets up an empty geometry list and a new LLU.
            AptGeometries = new List<AptGeometry>();
            Llu = new LLU();
        }

        private static List<Point3d> Mirror(List<Point3d> points, Plane pl)
        {
            var mirroringXform = Transform.Mirror(pl);
            var mirroredPts = new List<Point3d>();
            foreach (var point3D in points)
            {
                // Each point is transformed as a fresh Point3d and added to a new list, so the
                // input list keeps its original points.
                var newPoint3D = new Point3d(point3D);
                newPoint3D.Transform(mirroringXform);
                mirroredPts.Add(newPoint3D);
            }

            return mirroredPts;
        }

        private static List<Plane> Mirror(List<Plane> planes, Plane pl)
        {
            var mirroringXform = Transform.Mirror(pl);
            var mirroredPlanes = new List<Plane>();
            foreach (var pls in planes)
            {
                var o = pls.Origin;
                o.Transform(mirroringXform);
                // Sample points 10 units along the plane's X and Y axes carry the axis directions
                // through the reflection.
                var px = pls.PointAt(10, 0);
                px.Transform(mirroringXform);
                var py = pls.PointAt(0, 10);
                py.Transform(mirroringXform);
                // Rebuilding from three mirrored points gives a right-handed plane, so its Z axis
                // is the reverse of the reflected normal. Example: mirroring the world XY plane
                // across YZ gives X = -X, Y = Y, Z = -Z.
                var plToAdd = new Plane(o, px, py);
                // Plane.Rotate turns the rebuilt plane 180 degrees about the world Z axis through
                // its own origin. For the example above, this yields X = X, Y = -Y, Z = -Z.
                plToAdd.Rotate(Rhino.RhinoMath.ToRadians(180), Rhino.Geometry.Vector3d.ZAxis);
                mirroredPlanes.Add(plToAdd);
            }

            return mirroredPlanes;
        }

        private static Point3d Mirror(Point3d point, Plane pl)
        {
            var mirroringXform = Transform.Mirror(pl);
            var mirroredPoint3D = new Point3d(point);
            mirroredPoint3D.Transform(mirroringXform);
            return mirroredPoint3D;
        }
    }
}
