/*
 * Wraps a facade layout together with its placed Rhino blocks for Grasshopper. The layout gives
 * block positions and sizes in a flat 2D frame, BasePlane places that frame in the model, and each
 * block carries its own Plane. Transform moves BasePlane and every block plane. The bounding box
 * spans the layout width and total height from the base origin. The wire preview draws each block
 * as a rectangle mapped from the flat frame onto BasePlane.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using VelviNix.Facades;

namespace Jaldeza.Goo
{
    class GH_FacadeLayoutRhino : GH_GeometricGoo<FacadeLayoutRhino>, IGH_PreviewData
    {
        public GH_FacadeLayoutRhino(FacadeLayoutRhino rhinoFacadeLayout)
        {
            Value = rhinoFacadeLayout;
        }

        public override BoundingBox Boundingbox
        {
            get
            {
                return CalculateBoundingBox();
            }
        }

        /// <summary>
        /// Builds the box from three points: the base origin, the origin moved along the unitized X
        /// axis by the layout width, and the origin raised in world Z by the sum of the floor
        /// heights. For example, width 12 with heights 3, 3 and 3 gives points 12 units along the X
        /// axis and 9 units up.
        /// </summary>
        private BoundingBox CalculateBoundingBox()
        {
            if (Value == null)
                return BoundingBox.Unset;
            var p1 = Value.BasePlane.Origin;
            var p2 = p1;
            var xDir = Value.BasePlane.XAxis;
            xDir.Unitize();
            xDir *= Value.FacadeLayout.Width;
            var xdTransform = Rhino.Geometry.Transform.Translation(xDir);
            p2.Transform(xdTransform);
            var p3 = p1;
            p3.Z += Value.FacadeLayout.Height.Sum();
            return new BoundingBox(new List<Point3d>() { p1, p2 ,p3});
        }

        public override string TypeName => "FacadeLayout";

        public override string TypeDescription => "Facade Layout with rhino blocks locations.";

        public BoundingBox ClippingBox => Boundingbox;

        /// <summary>
        /// A null Value gives null rather than an empty wrapper, and Morph passes that null on.
        /// </summary>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            if(Value != null)
                return new GH_FacadeLayoutRhino(new FacadeLayoutRhino(Value));
            return null;
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (Value == null)
                return BoundingBox.Unset;
            // Boxes a transformed copy and leaves this layout in place.
            return (Transform(xform) as GH_FacadeLayoutRhino).Boundingbox;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return DuplicateGeometry();
        }

        public override string ToString()
        {
            if (Value != null)
            {
                return $"Facade Layout with {Value.FacadeLayout.Height.Count} floors and {Value.RhinoBlocks.Count} blocks";
            }
            return "Empty Facade Layout";
        }

        /// <summary>
        /// BasePlane and each block Plane are structs, so each is read, transformed and assigned
        /// back on the copy.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
                return null;
            var newFacadeRhino = new FacadeLayoutRhino(Value);
            var basePlane = newFacadeRhino.BasePlane;
            basePlane.Transform(xform);
            newFacadeRhino.BasePlane = basePlane;
            // Assigning Plane through the loop variable changes each block object in place.
            foreach (var block in newFacadeRhino.RhinoBlocks)
            {
                var blockPlane = block.Plane;
                blockPlane.Transform(xform);
                block.Plane = blockPlane;
            }

            return new GH_FacadeLayoutRhino(newFacadeRhino);
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {

        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value == null)
                return;
            // Rectangles come in a frame where layout X runs along world X and layout Y along
            // world Z. WorldZX, once flipped, has its X axis on world X and its Y axis on world Z.
            // Mapping it onto BasePlane therefore puts layout width along the base X axis and
            // height along its Y axis.
            var rectangles = GetRectangles(Value.FacadeLayout);
            var worldPlaneZX = Plane.WorldZX;
            worldPlaneZX.Flip();
            var trans = Rhino.Geometry.Transform.PlaneToPlane(worldPlaneZX, Value.BasePlane);
            foreach (var rect in rectangles)
            {
                rect.Transform(trans);
                args.Pipeline.DrawPolyline(rect.ToPolyline(), args.Color);
            }
        }

        private List<Rectangle3d> GetRectangles(FacadeLayout facadeLayout)
        {
            var rectangles = new List<Rectangle3d>();
            if (facadeLayout == null)
                return rectangles;
            // Null on an empty Blocks list; the result is not used afterwards.
            var maxX = facadeLayout.Blocks.Max(b => (float?)b.Location.X);

            foreach (var facadeBlock in facadeLayout.Blocks)
            {
                // Layout Y becomes world Z, so the block stands in the world XZ plane, with its
                // plane's X along world X and its Y along world Z.
                var basePoint = new Point3d(facadeBlock.Location.X, 0, facadeBlock.Location.Y);
                var blockPlane = new Plane(Plane.WorldXY.Origin, new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
                blockPlane.Origin = basePoint;
                // The rectangle is centred on Location.X and rises from Location.Y. For example,
                // Width 2 with XScale 1.5 spans -1.5 to 1.5, and Height 3 with YScale 2 spans 0 to
                // 6.
                var xInterval = new Interval(-facadeBlock.Width * facadeBlock.XScale / 2, facadeBlock.Width * facadeBlock.XScale / 2);
                var yInterval = new Interval(0, facadeBlock.Height*facadeBlock.YScale);
                var rect = new Rectangle3d(blockPlane, xInterval, yInterval);
                rectangles.Add(rect);
            }

            return rectangles;
        }
    }
}
