/*
 * Wraps an element (plane, boundary curves, inner curves and text annotations) as Grasshopper
 * geometric data so it can be previewed, bounded and transformed in the viewport. The bounding box
 * is rebuilt on every request from the plane origin, the corner points of each curve's box and
 * each text's plane origin, and the clipping box reuses it. Transform works on a copy of the
 * element, moving its plane, curves and text planes, and returns a new wrapper, so the wrapped
 * element stays where it was. The block and site wrappers wrap their elements in this type to
 * draw, bound and move them.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Element : GH_GeometricGoo<VelviNix.Element>, IGH_PreviewData
    {
        public override BoundingBox Boundingbox
        {
            get { return CalculateBoundingBox(); }
        }

        public GH_Element()
        {
        }

        /// <summary>
        /// Keeps a reference to the given element without copying it, so later edits by the caller
        /// show through. Use the wrapper-copying constructor to get an independent duplicate.
        /// </summary>
        public GH_Element(VelviNix.Element element)
        {
            Value = element;
        }

        /// <summary>
        /// Duplicates through the element's own copy constructor. A null or empty source leaves
        /// Value null.
        /// </summary>
        public GH_Element(GH_Element gH_Element)
        {
            if (gH_Element?.Value != null)
            {
                Value = new VelviNix.Element(gH_Element.Value);
            }
        }

        /// <summary>
        /// Collects points instead of merging boxes. The plane origin always goes in, each boundary
        /// and inner curve adds the eight corners of its unoriented box, and each text adds its
        /// plane origin.
        /// </summary>
        private BoundingBox CalculateBoundingBox()
        {
            if (Value == null)
            {
                return BoundingBox.Unset;
            }

            var points = new List<Point3d> { Value.Plane.Origin };
            if (Value.Boundary != null)
            {
                points.AddRange(Value.Boundary.SelectMany(b => b.GetBoundingBox(false).GetCorners()));
            }
            if (Value.InnerCurves != null)
            {
                points.AddRange(Value.InnerCurves.SelectMany(c => c.GetBoundingBox(false).GetCorners()));
            }
            if (Value.Robotexts != null)
            {
                foreach (Robotext rt in Value.Robotexts)
                {
                    points.Add(rt.TextObject.Plane.Origin);
                }
            }
            // With more than one point the box fits tightly around them. When the origin is the
            // only point, the fallback inflates the degenerate box by 1 on every axis, so a bare
            // element still has a nonzero extent. For example, origin (5,0,0) gives (4,-1,-1) to
            // (6,1,1).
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
            get { return "Element"; }
        }

        public override string TypeDescription
        {
            get { return "Element"; }
        }

        /// <summary>
        /// Recomputed on every access through Boundingbox, so preview clipping follows the current
        /// geometry.
        /// </summary>
        public BoundingBox ClippingBox
        {
            get { return Boundingbox; }
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Отрисовка границы элемента
            if (Value?.Boundary != null)
            {
                // Boundary, inner curves and texts are all drawn in the single colour supplied by
                // args, and any collection that is null is skipped.
                foreach (Curve boundaryCurve in Value.Boundary)
                {
                    args.Pipeline.DrawCurve(boundaryCurve, args.Color);
                }
            }
            // Отрисовка внутренних кривых элемента
            if (Value?.InnerCurves != null && Value.InnerCurves.Any())
            {
                foreach (Curve innerCurve in Value.InnerCurves)
                {
                    args.Pipeline.DrawCurve(innerCurve, args.Color);
                }
            }
            // Отрисовка текстовых объектов элемента
            if (Value?.Robotexts != null && Value.Robotexts.Any())
            {
                foreach (Robotext roboText in Value.Robotexts)
                {
                    args.Pipeline.DrawAnnotation(roboText.TextObject, args.Color);
                }
            }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Element(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // Measures a transformed copy, so this instance keeps its geometry; an empty wrapper
            // gives Unset.
            return (Transform(xform) as GH_Element)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Element(this);
        }

        public override string ToString()
        {
            return Value == null ? string.Empty : "Element: " + Value.Id;
        }

        /// <summary>
        /// Returns null for an empty wrapper, and GetBoundingBox turns that into Unset.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
            {
                return null;
            }

            VelviNix.Element dup = new VelviNix.Element(Value);

            // Plane is a value type, so the transformed copy must be written back to the
            // duplicate. Transforming the value read from the property would leave the element's
            // plane unchanged.
            Plane plane = dup.Plane;
            plane.Transform(xform);
            dup.Plane = plane;
            if (dup.Boundary != null)
            {
                // Curves are transformed in place on the duplicate's collections.
                foreach (Curve curve in dup.Boundary) { curve.Transform(xform); }
            }
            if (dup.InnerCurves != null)
            {
                foreach (Curve curve in dup.InnerCurves) { curve.Transform(xform); }
            }
            if (dup.Robotexts != null)
            {
                foreach (Robotext robotext in dup.Robotexts)
                {
                    // Each text's annotation plane goes through the same read, transform and
                    // write-back steps, because that plane is what places the text.
                    Plane robotextPlane = robotext.TextObject.Plane;
                    robotextPlane.Transform(xform);
                    robotext.TextObject.Plane = robotextPlane;
                }
            }

            return new GH_Element(dup);
        }
    }
}
