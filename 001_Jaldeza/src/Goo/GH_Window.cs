/*
 * Wraps a VelviNix Window so Grasshopper can carry it as geometric data placed by the window's
 * plane. Duplication and transformation each return a new wrapper around a new Window built from
 * the stored one.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Window : GH_GeometricGoo<VelviNix.Window>
    {
        public GH_Window()
        {
        }

        public GH_Window(Window window)
        {
            Value = window;
        }

        /// <summary>
        /// A null argument leaves Value at its default instead of throwing.
        /// </summary>
        public GH_Window(GH_Window windowGoo)
        {
            if (windowGoo != null)
                Value = new Window(windowGoo.Value);        
        }
        public override BoundingBox Boundingbox => CalculateBoundingBox();

        private BoundingBox CalculateBoundingBox()
        {
            if (Value == null)
                return BoundingBox.Unset;
            BoundingBox boundingBox = new BoundingBox(
                                            Value.Plane.Origin,
                                            Value.Plane.Origin);

            // A box built from one point has zero size, so inflating by one unit each way gives a
            // 2 by 2 by 2 box. For example, origin (5,0,0) spans (4,-1,-1) to (6,1,1).
            boundingBox.Inflate(1);
            return boundingBox;
        }

        public override string TypeName =>"Window";

        public override string TypeDescription => "Window";

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Window(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // Measures a transformed new window, so the stored one stays unchanged; a null Value
            // gives Unset.
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Window(this);

        }

        public override string ToString()
        {
            if (Value == null)
                return string.Empty;

            return $"Window - {Value.WinType}, living - {Value.Living}";
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
                return null;

            Window transformed = new Window(Value);
            // Plane is a struct, so it is changed in a local and assigned back. Calling Transform
            // on the property directly would only change a temporary copy.
            Plane _plane = transformed.Plane;
            _plane.Transform(xform);
            transformed.Plane = _plane; 
            return new GH_Window(transformed);
        }
    }
}
