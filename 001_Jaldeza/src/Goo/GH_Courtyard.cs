/*
 * Wraps a Courtyard so Grasshopper can pass, preview, copy and transform it. The bounding box
 * merges the boundary's box with the box each element reports through GH_Element. Transform builds
 * a transformed copy, and each element in that copy goes through GH_Element.Transform.
 * GetBoundingBox and the clipping box reuse these paths. The wire preview draws the boundary and
 * then each element's own preview.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Courtyard : GH_GeometricGoo<Courtyard>, IGH_PreviewData
    {
        public GH_Courtyard()
        { }

        public GH_Courtyard(VelviNix.Courtyard courtyard)
        {
            this.Value = courtyard;
        }
        /// <summary>
        /// A null source leaves Value null; otherwise the courtyard is rebuilt through its copy
        /// constructor, so the duplicate is a separate Courtyard object.
        /// </summary>
        public GH_Courtyard(GH_Courtyard courtyardGoo)
        {
            if (courtyardGoo != null)
            {
                this.Value = new Courtyard(courtyardGoo.Value);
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
            // Passing false asks Rhino for a fast estimate rather than a tight box.
            corners.AddRange(this.Value.Boundary.GetBoundingBox(false).GetCorners());
            if (this.Value.Elements != null)
            {
                foreach (var e in this.Value.Elements)
                {
                    corners.AddRange(new GH_Element(e).Boundingbox.GetCorners());
                }
            }
            if (corners.Count > 1)
            {
                return new BoundingBox(corners);
            }
            else
            {
                // Fallback case: the plane origin is added and the box grows by 1 on every side.
                // With no other corner and the origin at (0,0,0), the box spans (-1,-1,-1) to
                // (1,1,1).
                corners.Add(this.Value.Plane.Origin);
                var box = new BoundingBox(corners);
                box.Inflate(1);
                return box;
            }
        }

        public override string TypeName => "Courtyard";

        public override string TypeDescription => "Courtyard";

        public BoundingBox ClippingBox => Boundingbox;

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Courtyard(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // The box is measured on a fully transformed copy, so every element is copied and
            // transformed first; a null Value gives Unset.
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Courtyard(this);
        }

        public override string ToString()
        {
            if(this.Value == null)
            {
                return string.Empty;
            }
            // A null Elements list shows as empty text after the colon.
            return $"Двор {this.Value.Id}, элементов двора: {this.Value.Elements?.Count}";
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (this.Value == null)
            {
                return null;
            }

            Courtyard courtyardTransform = new Courtyard(this.Value);


            // Plane is a struct, so it is transformed as a local and assigned back; calling
            // Transform on the property's value would only change a temporary copy.
            Plane pl = courtyardTransform.Plane;
            pl.Transform(xform);
            courtyardTransform.Plane = pl;

            courtyardTransform.Boundary?.Transform(xform);

            if (courtyardTransform.Elements != null && courtyardTransform.Elements.Any())
            {
                List<Element> courtyardElements = new List<Element>();
                // Each element is wrapped, transformed and unwrapped, and the new list replaces
                // the copy's list; a null or empty list is left as it was.
                foreach (var el in courtyardTransform.Elements)
                {
                    var gel = new GH_Element(el).Transform(xform) as GH_Element;
                    courtyardElements.Add(gel.Value);
                }
                courtyardTransform.Elements = courtyardElements;
            }
            return new GH_Courtyard(courtyardTransform);
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Like Transform, an empty wrapper is skipped.
            if(this.Value?.Boundary != null)
            {
                args.Pipeline.DrawCurve(this.Value.Boundary, args.Color);
            }

            if(this.Value?.Elements != null)
            {
                foreach(var w in this.Value.Elements)
                {
                    new GH_Element(w).DrawViewportWires(args);
                }
            }

            
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }
    }
}
