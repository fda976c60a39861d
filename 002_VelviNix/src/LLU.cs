/*
 * An element with a boundary curve. Transform returns a moved copy and duplicates the curve
 * through the copy constructor, so the source LLU's geometry stays unchanged.
 */
using Rhino.Geometry;

namespace VelviNix {
    public class LLU : ProtoElement {
        public Curve Boundary { get; set; }

        public LLU() {}

        public LLU(LLU llu) : base(llu) {
            if (llu.Boundary == null) return;
            Boundary = llu.Boundary.DuplicateCurve();
        }

        public LLU(string id, Plane plane, Curve boundary) : base(id, plane) {
            if (boundary == null) return;

            Boundary = boundary;
        }

        internal LLU Transform(Transform xform) {
            var copy = new LLU(this);

            copy.Boundary?.Transform(xform);
            // Plane is a value type, so it is transformed in a local and written back;
            // transforming copy.Plane in place would change only a temporary.
            var plane = copy.Plane;
            plane.Transform(xform);
            copy.Plane = plane;
            return copy;
        }
    }
}
