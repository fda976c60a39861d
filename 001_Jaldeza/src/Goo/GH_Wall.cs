/*
 * Wraps a wall (a plane with an optional base curve and a height) as Grasshopper geometry. The
 * base curve drives both bounds and preview, and the plane origin is the fallback for bounds.
 * Transform moves both the plane and the curve on a copy of the wall and returns a new wrapper.
 * The text form reports the id, the curve length and the height, depending on which of them are
 * positive.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Wall : GH_GeometricGoo<Wall>, IGH_PreviewData
    {
        public GH_Wall()
        {
        }

        /// <summary>
        /// Stores the wall by reference without copying.
        /// </summary>
        public GH_Wall(Wall wall)
        {
            Value = wall;
        }

        public GH_Wall(GH_Wall wallGoo)
        {
            if (wallGoo?.Value != null)
            {
                Value = new Wall(wallGoo.Value);
            }
        }

        public override BoundingBox Boundingbox
        {
            get { return CalulateBoundingBox(); }
        }

        private BoundingBox CalulateBoundingBox()
        {
            if (Value == null)
            {
                return BoundingBox.Unset;
            }

            var points = new List<Point3d>();
            if (Value.BaseCurve != null)
            {
                // The curve's eight box corners give a tight box, which is returned without
                // inflation, so a flat curve gives a box with zero height.
                points.AddRange(Value.BaseCurve.GetBoundingBox(false).GetCorners());
                return new BoundingBox(points);
            }
            // Without a curve, the plane origin is inflated by 1 on each axis. For example,
            // (0,0,0) gives (-1,-1,-1) to (1,1,1).
            points.Add(Value.Plane.Origin);
            BoundingBox bBox = new BoundingBox(points);
            bBox.Inflate(1);
            return bBox;
        }

        public override string TypeName
        {
            get { return "Wall"; }
        }

        public override string TypeDescription
        {
            get { return "Wall"; }
        }

        public BoundingBox ClippingBox
        {
            get { return Boundingbox; }
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value != null && Value.BaseCurve != null)
            {
                // Отрисовка границы элемента
                args.Pipeline.DrawCurve(Value.BaseCurve, args.Color);
            }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Wall(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Wall(this);
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return null;
            }

            double length = System.Convert.ToDouble(Value.BaseCurve?.GetLength());
            // A 12-unit curve with height 3 reports both values, and height 0 drops the height.
            // Zero length with height 3 reports only the height.
            if (length > 0 && Value.Height > 0)
            {
                return $"Стена {Value.Id}, длиной {length}, высотой {Value.Height}";
            }
            if (length > 0 && Value.Height <= 0)
            {
                return $"Стена {Value.Id}, длиной {length}";
            }
            if (length == 0 && Value.Height > 0)
            {
                return $"Стена {Value.Id}, высотой {Value.Height}";
            }

            return "Стена " + Value.Id;
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
            {
                return null;
            }

            Wall wallDup = new Wall(Value);

            // The plane is a value type, so it is transformed as a copy and written back. After
            // that, the curve, if there is one, is transformed in place on the duplicate.
            Plane plane = wallDup.Plane;
            plane.Transform(xform);
            wallDup.Plane = plane;
            wallDup.BaseCurve?.Transform(xform);

            return new GH_Wall(wallDup);
        }
    }
}
