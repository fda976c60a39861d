/*
 * Wraps a picture item placed by a plane with a width and a height, so Grasshopper can preview,
 * bound and move it. The preview draws the plane and, when both sizes are positive, a rectangle of
 * that size on the plane. Bounds come from the plane origin alone. Transform moves only the plane
 * of a copied item and returns a new wrapper, leaving the source item in place.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Robopic : GH_GeometricGoo<Robopic>, IGH_PreviewData
    {
        public override BoundingBox Boundingbox
        {
            get { return CalulateBoundingBox(); }
        }

        public GH_Robopic()
        {
        }

        /// <summary>
        /// A null picture leaves Value null; otherwise the reference is stored without copying.
        /// </summary>
        public GH_Robopic(Robopic robopic)
        {
            if (robopic != null)
            {
                Value = robopic;
            }
        }

        public GH_Robopic(GH_Robopic robopicGoo)
        {
            if (robopicGoo != null)
            {
                Value = new Robopic(robopicGoo.Value);
            }
        }

        private BoundingBox CalulateBoundingBox()
        {
            // An empty wrapper or an invalid plane gives Unset.
            if (Value == null || !Value.Plane.IsValid)
            {
                return BoundingBox.Unset;
            }

            // Only the origin is collected, so the result is that point inflated by 1 on each
            // axis, regardless of width and height. For example, origin (2,3,0) gives (1,2,-1) to
            // (3,4,1).
            var points = new List<Point3d> { Value.Plane.Origin };
            if (points.Count > 1)
            {
                return new BoundingBox(points);
            }
            BoundingBox bBox = new BoundingBox(points);
            bBox.Inflate(1);
            return bBox;
        }

        public override string TypeName
        {
            get { return "Robopic"; }
        }

        public override string TypeDescription
        {
            get { return "Робокартинка"; }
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
            if (Value == null)
            {
                return;
            }

            // Отрисовка плейна картинки
            if (Value.Plane.IsValid)
            {
                // The plane is drawn through Grasshopper's own plane wrapper, so it matches the
                // standard plane preview.
                GH_Plane ghPlane = new GH_Plane(Value.Plane);
                ghPlane.DrawViewportWires(args);
            }

            // Отрисовка прямоугольника картинки
            if (Value.Width > 0 && Value.Height > 0)
            {
                // A Rectangle3d built from a plane and two sizes starts at the plane origin and
                // spans Width along the plane's X axis and Height along its Y axis.
                GH_Rectangle ghRect = new GH_Rectangle(new Rectangle3d(Value.Plane, Value.Width, Value.Height));
                ghRect.DrawViewportWires(args);
            }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Robopic(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Robopic(this);
        }

        public override string ToString()
        {
            return Value == null ? string.Empty : "Робокартинка " + Value.PicPath;
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
            {
                return null;
            }

            Robopic robopicDup = new Robopic(Value);

            // Plane is a value type, so the transformed copy is assigned back to the duplicate.
            Plane plane = robopicDup.Plane;
            plane.Transform(xform);
            robopicDup.Plane = plane;

            return new GH_Robopic(robopicDup);
        }
    }
}
