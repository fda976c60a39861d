/*
 * Wraps a facade for Grasshopper, placed only by its Plane. The bounding box is a 2-unit cube
 * around the plane origin and the preview draws nothing. Transform moves the plane of a copied
 * facade, so the box and the text from ToString are all that the viewport and panels show.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Facade : GH_GeometricGoo<Facade>, IGH_PreviewData
    {
        public GH_Facade()
        {
        }

        public GH_Facade(Facade facade)
        {
            Value = facade;
        }

        /// <summary>
        /// A null source leaves the wrapper empty; otherwise the facade is copied with the Facade
        /// copy constructor.
        /// </summary>
        public GH_Facade(GH_Facade gH_Facade)
        {
            if(gH_Facade != null)
            {
                Value = new Facade(gH_Facade.Value);
            }
        }

        public override BoundingBox Boundingbox
        {
            get
            {
                return CalculateBoundingBox();
            }
        }

        /// <summary>
        /// Only the plane origin is known, so it gives a box inflated by 1 each way. For example,
        /// origin (0,0,3) gives a box from (-1,-1,2) to (1,1,4).
        /// </summary>
        private BoundingBox CalculateBoundingBox()
        {
            if (Value == null)
                return BoundingBox.Unset;
            var points = new List<Point3d>() { Value.Plane.Origin };
            BoundingBox bb = new BoundingBox(points);
            bb.Inflate(1);
            return bb;
        }

        public override string TypeName
        {
            get
            {
                return "Facade";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "Facade";
            }
        }

        public BoundingBox ClippingBox => Boundingbox;

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Facade(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // A null Value gives a null Transform result, and so an Unset box.
            return (Transform(xform) as GH_Facade)?.Boundingbox ?? BoundingBox.Unset;
        }

        /// <summary>
        /// Ignores the morph and returns an unchanged copy.
        /// </summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Facade(this);
        }

        public override string ToString()
        {
            if (Value == null)
                return string.Empty;
            return "Фасад: " + Value.Id;
        }

        /// <summary>
        /// Plane is a struct, so it is read, transformed and written back on the copy, and the
        /// original facade keeps its plane.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
                return null;
            var newVal = new Facade(Value);
            var newPlane = newVal.Plane;
            newPlane.Transform(xform);
            newVal.Plane = newPlane;
            return new GH_Facade(newVal);
        }
    }
}
