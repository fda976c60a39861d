using System.Collections.Generic;
using Rhino.Geometry;

namespace VelviNix {
    /// <summary>
    /// Flat placed on a level. The geometry stays in its own frame, and Plane says where this
    /// instance sits.
    /// </summary>
    public class Apartment : ProtoElement {
        public AptGeometry AptGeometry { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public Apartment() {}

        /// <summary>
        /// Throws if apartment is null. Geometry and properties are copied, so changing the copy
        /// leaves the original untouched.
        /// </summary>
        public Apartment(Apartment apartment) : base(apartment) {
            if (apartment.AptGeometry != null)
                AptGeometry = new AptGeometry(apartment.AptGeometry);
            if (apartment.Properties != null)
                Properties = new Dictionary<string, string>(apartment.Properties);
        }

        /// <summary>
        /// Returns a moved copy and never changes this instance. Only the plane moves; the
        /// geometry is mapped onto it when drawn.
        /// </summary>
        internal Apartment Transform(Transform xform) {
            var copy = new Apartment(this);
            var plane = copy.Plane;
            plane.Transform(xform);
            copy.Plane = plane;
            return copy;
        }
    }
}
