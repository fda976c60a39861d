/*
 * Holds the layout of one floor: boundary, level code, apartments, LLU, corridor values, walls,
 * properties and elements. The copy constructor mixes deep and shallow copying. The boundary,
 * apartments and elements are duplicated, while LLU, walls and properties stay shared with the
 * source. When required input is missing, the constructors that check their arguments return early
 * and leave the object at defaults instead of throwing. Callers must therefore check Id or
 * Boundary before relying on a constructed layout.
 */
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    public class FloorLayout : ProtoElement
    {
        public Curve Boundary { get; set; }

        public string LevelCode { get; set; }
        
        public List<Apartment> Apartments { get; set; }

        public List<Kvartirografiya.LevelCell> LevelCells { get; set; }

        public VelviNix.LLU LLU { get; set; }

        public double CorridorDistance { get; set; }

        public double CorridorWidth { get; set; }

        public List<Wall> Walls { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public List<Element> Elements { get; set; }

        public FloorLayout() { }

        /// <summary>
        /// A null source yields a layout with every member at its default.
        /// </summary>
        public FloorLayout(FloorLayout floorLayout)
        {
            if (floorLayout == null)
            {
                return;
            }

            Id = floorLayout.Id;
            Plane = floorLayout.Plane;
            Boundary = floorLayout.Boundary?.DuplicateCurve();
            LevelCode = floorLayout.LevelCode;
            Apartments = floorLayout.Apartments?.Select(a => new Apartment(a))?.ToList();
            // LLU, Walls and Properties are shared with the source, so changes to them show in
            // both layouts. LevelCells is not copied and stays null.
            LLU = floorLayout.LLU;
            CorridorDistance = floorLayout.CorridorDistance;
            CorridorWidth = floorLayout.CorridorWidth;
            Walls = floorLayout.Walls;
            Properties = floorLayout.Properties;
            Elements = floorLayout.Elements?.Select(e => new Element(e))?.ToList();
        }

        public FloorLayout(string id, Plane plane, Curve boundary, string levelCode, List<Apartment> apartments, VelviNix.LLU llu, double corridorDistance, double corridorWidth, List<Wall> walls, Dictionary<string, string> properties, List<Element> elements)
        {
            // An empty id or a null boundary leaves every member at its default, including Plane,
            // with no exception raised.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            if (boundary == null)
            {
                return;
            }

            this.Id = id;
            this.Plane = plane;
            this.Boundary = boundary;
            LevelCode = levelCode;
            Apartments = apartments;
            LLU = llu;
            CorridorDistance = corridorDistance;
            CorridorWidth = corridorWidth;
            Walls = walls;
            Properties = properties;
            Elements = elements;
        }

        public FloorLayout(string id, Plane plane, Curve boundary)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            if (boundary == null)
            {
                return;
            }

            this.Id = id;
            this.Plane = plane;
            this.Boundary = boundary;
        }

        public FloorLayout(string id, Plane plane, List<Apartment> levelFlats, VelviNix.LLU llu)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            this.Id = id;
            this.Plane = plane;
            // Null entries are dropped from the list, and a null list gives null Apartments. The
            // boundary helper still receives the unfiltered list.
            this.Apartments = levelFlats?.Where(f => f != null)?.ToList();
            LLU = llu;
            Boundary = CreateBoundaryFromFlats(levelFlats, llu);
        }

        private Curve CreateBoundaryFromFlats(List<Apartment> apartments, VelviNix.LLU llu)
        {
            return null;
        }
    }
}
