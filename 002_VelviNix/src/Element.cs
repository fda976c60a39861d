/*
 * Element is a ProtoElement carrying boundary curves, inner curves and robotexts. The copy
 * constructor makes independent copies of all three, and Transform builds on that copy so the
 * source element is never moved.
 */
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    public class Element : ProtoElement
    {
        public List<Curve> Boundary { get; set; }
        public List<Curve> InnerCurves { get; set; }
        public List<Robotext> Robotexts { get; set; }

        public Element()
        { }

        /// <summary>
        /// Each list is copied only when the source has it, so a null list stays null in the copy
        /// rather than becoming empty.
        /// </summary>
        public Element(Element element) : base(element)
        {
            if (element.Boundary != null)
            {
                Boundary = element.Boundary.Select(c => c.DuplicateCurve()).ToList();
            }
            if (element.InnerCurves != null)
            {
                InnerCurves = element.InnerCurves.Select(c => c.DuplicateCurve()).ToList();
            }
            if (element.Robotexts != null)
            {
                Robotexts = element.Robotexts.Select(rt => new Robotext(rt)).ToList();
            }
        }

        public Element(string id, Plane plane) : base(id, plane)
        { }

        /// <summary>
        /// Works on a fresh copy, so this instance is unchanged. The copy's curves are transformed
        /// in place, while its robotexts are replaced with new objects.
        /// </summary>
        public Element Transform(Transform xform)
        {
            Element te = new Element(this);
            if (Boundary != null && Boundary.Any())
            {
                te.Boundary.ForEach(c => c.Transform(xform));
            }
            if (InnerCurves != null && InnerCurves.Any())
            {
                te.InnerCurves.ForEach(c => c.Transform(xform));
            }
            // Rhino's Plane is a struct, so the property returns a copy. The copy is transformed
            // and then assigned back; transforming te.Plane directly would lose the change.
            var plane = te.Plane;
            plane.Transform(xform);
            te.Plane = plane;
            if (Robotexts != null && Robotexts.Any())
            {
                te.Robotexts = te.Robotexts.Select(r => r.Transfrom(xform)).ToList();
            }

            return te;
        }
    }
}
