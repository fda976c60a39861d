/*
 * Wraps a block made of a plane, sections and standalone elements as Grasshopper geometry,
 * delegating to the section and element wrappers. Bounds collect the plane origin, when it is
 * valid, plus the corners of each child's box. Drawing forwards each child to its wrapper, and the
 * block's own plane is not drawn. Transform moves a copy of the plane and rebuilds both child
 * lists from transformed copies, returning a new wrapper and leaving the source unchanged. The
 * site wrapper calls into this type for its own bounds, drawing and transforms.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_UBlock : GH_GeometricGoo<UBlock>, IGH_PreviewData
    {
        public GH_UBlock()
        {
        }

        /// <summary>
        /// Stores the block by reference without copying.
        /// </summary>
        public GH_UBlock(UBlock uBlock)
        {
            Value = uBlock;
        }

        public GH_UBlock(GH_UBlock uBlockGoo)
        {
            if (uBlockGoo?.Value != null)
            {
                Value = new UBlock(uBlockGoo.Value);
            }
        }

        public BoundingBox ClippingBox
        {
            get { return Boundingbox; }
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
            // An invalid plane is simply left out, so a block can still be bounded by its children
            // alone.
            if (Value.Plane.IsValid)
            {
                points.Add(Value.Plane.Origin);
            }
            if (Value.HBlocks != null)
            {
                foreach (HBlock hb in Value.HBlocks)
                {
                    points.AddRange(new GH_HBlock(hb).Boundingbox.GetCorners());
                }
            }
            if (Value.Elements != null)
            {
                foreach (VelviNix.Element element in Value.Elements)
                {
                    points.AddRange(new GH_Element(element).Boundingbox.GetCorners());
                }
            }

            // The single-point case below arises when the block has a valid plane and no children.
            if (points.Count > 1)
            {
                return new BoundingBox(points);
            }
            if (points.Count == 1)
            {
                // Adding the origin a second time keeps the box degenerate at that point, and the
                // inflation by 1 then gives it size. For example, origin (10,0,0) becomes
                // (9,-1,-1) to (11,1,1).
                points.Add(Value.Plane.Origin);
                BoundingBox bBox = new BoundingBox(points);
                bBox.Inflate(1);
                return bBox;
            }
            // With no valid plane and no children there are no points, so the result is Unset.
            return BoundingBox.Unset;
        }

        public override string TypeName
        {
            get { return "UBlock"; }
        }

        public override string TypeDescription
        {
            get { return "UBlock"; }
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value?.HBlocks != null)
            {
                foreach (HBlock hb in Value.HBlocks)
                {
                    new GH_HBlock(hb).DrawViewportWires(args);
                }
            }
            if (Value?.Elements != null)
            {
                foreach (VelviNix.Element el in Value.Elements)
                {
                    new GH_Element(el).DrawViewportWires(args);
                }
            }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_UBlock(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_UBlock(this);
        }

        public override string ToString()
        {
            // Reports only the number of sections, with zero for a missing block or list.
            return $"Секций: {Value?.HBlocks?.Count ?? 0}";
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
            {
                return null;
            }

            UBlock ubDup = new UBlock(Value);

            // The plane is a value type, so the transformed copy is written back to the duplicate
            // before the children are handled.
            Plane plane = ubDup.Plane;
            plane.Transform(xform);
            ubDup.Plane = plane;

            // Null or empty lists stay as the copy constructor left them. Non-empty lists are
            // replaced with newly built lists of transformed children.
            if (Value.HBlocks != null && Value.HBlocks.Any())
            {
                List<HBlock> hbDup = new List<HBlock>();
                foreach (HBlock hb in Value.HBlocks)
                {
                    GH_HBlock ghHblock = new GH_HBlock(hb).Transform(xform) as GH_HBlock;
                    hbDup.Add(ghHblock.Value);
                }
                ubDup.HBlocks = hbDup;
            }
            if (Value.Elements != null && Value.Elements.Any())
            {
                List<VelviNix.Element> elementsDup = new List<VelviNix.Element>();
                foreach (VelviNix.Element element in Value.Elements)
                {
                    GH_Element ghElement = new GH_Element(element).Transform(xform) as GH_Element;
                    elementsDup.Add(ghElement.Value);
                }
                ubDup.Elements = elementsDup;
            }

            return new GH_UBlock(ubDup);
        }
    }
}
