/*
 * Holds a courtyard's id, plane, boundary and element list. The copy constructor duplicates the
 * boundary curve and rebuilds each element, keeping null lists null. The id constructor leaves
 * everything at its default when the id is empty or the boundary is null.
 */
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    public class Courtyard
    {
        public string Id { get; set; }
        public Plane Plane { get; set; }
        public Curve Boundary { get; set; }
        public List<Element> Elements { get; set; }

        public Courtyard() { }
        public Courtyard(Courtyard courtyard)
        {
            if (courtyard == null)
                return;
            Id = courtyard.Id;
            Plane = courtyard.Plane;
            Boundary = courtyard.Boundary?.DuplicateCurve();
            Elements = courtyard.Elements?.Select(e => new Element(e)).ToList();
        }


        public Courtyard(string id, Plane plane, Curve boundary)
        {
            if (string.IsNullOrEmpty(id) || boundary == null)
                return;
            Id = id;
            Plane = plane;
            Boundary = boundary;
        }
    }
}
