/*
 * Describes one storey: its height, floor number, string properties, floor layout and level type,
 * added to the id and plane from ProtoElement.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace VelviNix {
    public class Level : ProtoElement {
        public double                   Height     { get; set; }
        public double                   FloorNumber     { get; set; }
        public Dictionary<string,string>     Properties { get; set; }
        public FloorLayout FloorLayout { get; set; }
        public LevelType LvlType { get; set; }

        public static string LevelTypesDescription = "0 - жилье, 1 - апартаменты, 2 - ритейл, 3 - офис, 4 - технический, 5 - парковка, 6 - детский сад, 7 - школа, 8 - спорт, 9 - поликлиника, 10 - смешанный, 11 - другое";

        public Level() { }

        /// <summary>
        /// Copies field by field, and afterwards both levels hold the same Properties dictionary,
        /// so editing it through one level also changes the other. A null source leaves every field
        /// at its default.
        /// </summary>
        public Level(Level lvl) {
            if (lvl == null) return;
            Id = lvl.Id;
            Plane = lvl.Plane;
            FloorNumber = lvl.FloorNumber;
            Properties = lvl.Properties;
            FloorLayout = lvl.FloorLayout;
            LvlType = lvl.LvlType;
            Height = lvl.Height;
        }

        public Level(string id, Plane plane, double height, double floorNumber, Dictionary<string, string> properties, FloorLayout floorlayout, LevelType levelType) : base(id, plane) {
            // A null or empty id stops before the other values are set, but by then the base
            // constructor has already run with that id.
            if (string.IsNullOrEmpty(id)) return;

            Height = height;
            FloorNumber = floorNumber;
            Properties = properties;
            FloorLayout = floorlayout;
            LvlType = levelType;
        }

        /// <summary>
        /// Sets Id and Plane directly rather than through the base constructor, and leaves the
        /// other values at their defaults.
        /// </summary>
        public Level(string id, Plane plane, double height) {
            if (string.IsNullOrEmpty(id)) return;
            Id = id;
            Plane = plane;
            Height = height;
        }
    }

}
