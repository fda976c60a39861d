/*
 * Data holder linking a crossing's start and end street profile geometries with the Element
 * objects forming it.
 */
using System.Collections.Generic;
namespace VelviNix.Masterplan
{
    public class Crossing
    {
        public StreetProfileGeometry StartProfileGeometry { get; set; }
        public StreetProfileGeometry EndProfileGeometry { get; set; }
        public List<Element> CrossingGeometry { get; set; }

        public Crossing()
        {
        }
    }
}
