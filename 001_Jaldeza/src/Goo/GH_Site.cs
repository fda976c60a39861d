/*
 * Wraps a site made of blocks and standalone elements as Grasshopper geometry by delegating to the
 * block and element wrappers. The bounding box is the union of the corners of each child's box.
 * Drawing forwards each child to its wrapper's wire preview, and Transform rebuilds the site from
 * transformed copies of each child. The site has no plane of its own, so a site without children
 * has no bounds.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Site : GH_GeometricGoo<Site>, IGH_PreviewData
    {
        public GH_Site()
        {
        }

        /// <summary>
        /// Stores the site by reference; only the wrapper-copying constructor duplicates it.
        /// </summary>
        public GH_Site(Site site)
        {
            Value = site;
        }

        public GH_Site(GH_Site siteGoo)
        {
            if (siteGoo?.Value != null)
            {
                Value = new Site(siteGoo.Value);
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
            if (Value.UBlocks != null)
            {
                foreach (UBlock ub in Value.UBlocks)
                {
                    // Each child is wrapped without copying so its own bounding logic can be
                    // reused. Eight corners per child are enough to rebuild the union.
                    points.AddRange(new GH_UBlock(ub).Boundingbox.GetCorners());
                }
            }
            if (Value.Elements != null)
            {
                foreach (VelviNix.Element element in Value.Elements)
                {
                    points.AddRange(new GH_Element(element).Boundingbox.GetCorners());
                }
            }

            // A single child already contributes eight corners, so the Unset fallback is reached
            // when both lists are null or empty.
            if (points.Count > 1)
            {
                return new BoundingBox(points);
            }

            return BoundingBox.Unset;
        }

        public override string TypeName
        {
            get { return "Site"; }
        }

        public override string TypeDescription
        {
            get { return "Site"; }
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Blocks are drawn first, then elements, each through its own wrapper and in the same
            // colour from args.
            if (Value?.UBlocks != null)
            {
                foreach (UBlock ub in Value.UBlocks)
                {
                    new GH_UBlock(ub).DrawViewportWires(args);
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
            return new GH_Site(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Site(this);
        }

        public override string ToString()
        {
            // A null site or null list counts as zero. For example, a site with 3 blocks and no
            // element list reports 3 and 0.
            return $"Кварталов: {Value?.UBlocks?.Count ?? 0}, элементов: {Value?.Elements?.Count ?? 0}";
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
            {
                return null;
            }

            // The site is copied first so that fields other than the two child lists carry over.
            // Each non-empty list is then replaced with transformed children.
            Site siteDup = new Site(Value);

            if (Value.UBlocks != null && Value.UBlocks.Any())
            {
                List<UBlock> ubDup = new List<UBlock>();
                foreach (UBlock ub in Value.UBlocks)
                {
                    // Each child goes through its wrapper's Transform, which works on a copy of
                    // that child, and only the resulting Value is kept in the new list.
                    GH_UBlock ghUb = new GH_UBlock(ub).Transform(xform) as GH_UBlock;
                    ubDup.Add(ghUb.Value);
                }
                siteDup.UBlocks = ubDup;
            }
            if (Value.Elements != null && Value.Elements.Any())
            {
                List<VelviNix.Element> elementsDup = new List<VelviNix.Element>();
                foreach (VelviNix.Element element in Value.Elements)
                {
                    GH_Element ghElement = new GH_Element(element).Transform(xform) as GH_Element;
                    elementsDup.Add(ghElement.Value);
                }
                siteDup.Elements = elementsDup;
            }

            return new GH_Site(siteDup);
        }
    }
}
