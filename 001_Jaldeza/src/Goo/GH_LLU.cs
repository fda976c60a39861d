/*
 * Wraps an LLU so Grasshopper can pass, preview, copy and transform it. Only its plane and
 * boundary take part. The box comes from the boundary, Transform moves both on a copy, and the
 * wire preview draws the boundary. FloorLayout relies on this wrapper to transform and draw its
 * LLU.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_LLU : GH_GeometricGoo<VelviNix.LLU>, IGH_PreviewData
    {
        public GH_LLU()
        { }

        public GH_LLU(VelviNix.LLU llu)
        {
            this.Value = llu;
        }
        public GH_LLU(GH_LLU lluGoo)
        {
            // A null goo or a null Value leaves this wrapper empty; otherwise the LLU is rebuilt
            // through its copy constructor.
            if (lluGoo?.Value != null)
            {
                this.Value = new VelviNix.LLU(lluGoo.Value);
            }
        }

        public override BoundingBox Boundingbox => CalulateBoundingBox();

        private BoundingBox CalulateBoundingBox()
        {
            if (this.Value == null || this.Value.Boundary == null)
            {
                return BoundingBox.Unset;
            }

            var corners = new List<Point3d>();
            // The box comes from the boundary alone, via Rhino's fast estimate; a missing boundary
            // returns Unset earlier.
            corners.AddRange(this.Value.Boundary.GetBoundingBox(false).GetCorners());
            if (corners.Count > 1)
            {
                return new BoundingBox(corners);
            }
            else
            {
                // Fallback case: the origin joins the corners and the box grows by 1 on each side.
                corners.Add(this.Value.Plane.Origin);
                var box = new BoundingBox(corners);
                box.Inflate(1);
                return box;
            }
        }

        public override string TypeName => "LLU";

        public override string TypeDescription => "LLU";

        public BoundingBox ClippingBox => Boundingbox;

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_LLU(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // A null Value makes Transform return null, so this yields Unset.
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_LLU(this);
        }

        public override string ToString()
        {
            if (this.Value == null)
            {
                return string.Empty;
            }

            // Without an Id, only the bare label is returned, with no trailing space.
            if (this.Value.Id == null)
            {
                return "ЛЛУ";
            }
            return $"ЛЛУ {this.Value.Id}";
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if(this.Value == null)
            {
                return null;
            }
            VelviNix.LLU lluTransform = new VelviNix.LLU(this.Value);

            // Plane is a struct and is written back after transforming; the copy's boundary is
            // then transformed in place, and nothing else on the LLU is touched.
            Plane plane = lluTransform.Plane;
            plane.Transform(xform);
            lluTransform.Plane = plane;

            lluTransform.Boundary?.Transform(xform);

            return new GH_LLU(lluTransform); 
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if(this.Value == null)
            {
                return;
            }
            if (this.Value.Boundary != null)
            {
                args.Pipeline.DrawCurve(this.Value.Boundary, args.Color);
            }
        }

        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }
    }
}
