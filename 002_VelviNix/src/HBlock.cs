/*
 * Models a building block as a boundary curve with levels, windows, floor count, size text, type,
 * facades, elements and properties. HBlockSize, FloorArea, Height and LluWidth are recomputed from
 * the stored data on every access. The constructors taking a curve and user strings run the static
 * HBlockConstructUtilities generators, first GenerateTypePlaneSizeAndWindows and then
 * GenerateLevels. The copy constructor deep-copies lists and dictionaries and gives the copy a new
 * Guid.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using VelviNix.HBlockConfigurator;
using static VelviNix.HBlockConstructUtilities;

namespace VelviNix
{
    public class HBlock : ProtoElement
    {
        public Curve Boundary { get; set; }

        public List<Level> Levels { get; set; }

        public List<Window> Windows { get; set; }

        public int TotalFloors { get; set; }

        public string Size { get; set; }

        /// <summary>
        /// Builds a new HBlockSize from the Size text each time it is read.
        /// </summary>
        public HBlockSize HBlockSize => GetHBlockSize(Size);

        /// <summary>
        /// The boundary area is divided by 1000 twice to turn square millimetres into square
        /// metres. For example, a 30000 by 12000 rectangle gives 360,000,000, which becomes 360.
        /// </summary>
        public double FloorArea => Util.ComputeClosedPolylineArea(Boundary) / 1000 / 1000;

        public double StepsWidth { get; set; }

        /// <summary>
        /// Longest size of the hblock in millimeters
        /// </summary>
        /// <returns></returns>
        public double GetLongitudeSize()
        {
            // The value is the length of the last boundary segment. It is the longest side only if
            // the boundary lists that side last. If no segments come back, Last() throws.
            return Boundary.DuplicateSegments().Last().GetLength();
        }

        /// <summary>
        /// Shortest size of the hblock in millimeters
        /// </summary>
        /// <returns></returns>
        public double GetLattitudeSize()
        {
            // Likewise, the first boundary segment is taken, so the result depends on segment
            // order. An empty segment list makes First() throw.
            return Boundary.DuplicateSegments().First().GetLength();
        }

        public HBlockType HBlockType { get; set; }

        public List<Facade> Facades { get; set; }

        public List<Element> Elements { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public Guid Guid { get; set; }

        public double Height => GetHblockHeight();

        /// <summary>
        /// Dictionary where <Key> - number of levels_above_which_LLU_width_changes, <Value> - LLU_width(mm)
        /// </summary>
        public SortedDictionary<int, double> LluWidthDict { get; set; }

        public double LluWidth => GetLluWidth();

        public HBlock() { }

        public HBlock(HBlock hblock) : base(hblock.Id, hblock.Plane)
        {
            if (hblock == null)
            {
                return;
            }

            // Boundary and HBlockType are shared with the source, while the lists and dictionaries
            // below are copied.
            Boundary = hblock.Boundary;

            if (hblock.Levels != null)
            {
                Levels = hblock.Levels.Select(l => new Level(l)).ToList();
            }

            if (hblock.Windows != null)
            {
                Windows = hblock.Windows.Select(w => new Window(w)).ToList();
            }

            TotalFloors = hblock.TotalFloors;
            Size = hblock.Size;
            StepsWidth = hblock.StepsWidth;
            HBlockType = hblock.HBlockType;

            if (hblock.Facades != null)
            {
                Facades = hblock.Facades.Select(f => new Facade(f)).ToList();
            }

            if (hblock.Elements != null)
            {
                Elements = hblock.Elements.Select(e => new Element(e)).ToList();
            }

            if (hblock.Properties != null)
            {
                Properties = new Dictionary<string, string>(hblock.Properties);
            }

            if (hblock.LluWidthDict != null)
            {
                LluWidthDict = new SortedDictionary<int, double>(hblock.LluWidthDict);
            }

            // The copy gets a fresh Guid, so it never shares a Guid with its source.
            Guid = Guid.NewGuid();



        }

        public HBlock(string id, Plane plane, Curve boundary, int totalFloors) : base(id, plane)
        {

            // With a null boundary, Id and Plane are already set by the base, but Guid stays
            // empty.
            if (boundary == null)
            {
                return;
            }

            Boundary = boundary;
            TotalFloors = totalFloors;

            Guid = Guid.NewGuid();
        }

        public HBlock(string id, Curve crv, NameValueCollection userStrings, int floors, double stepSize, HBlockConfiguration hblockDefaultConfig, Plane pl, bool blockPlane)
        {
            if (crv == null)
            {
                return;
            }

            Id = id;
            Boundary = crv;
            TotalFloors = floors;


            // Size is taken from the user strings only when that key exists; otherwise null is
            // passed on.
            string inputSize = null;
            if (userStrings.AllKeys.Contains("Size"))
            {
                inputSize = userStrings.Get("Size");

            }
     

            // Type, plane, size and windows are generated first, and levels are generated from the
            // user strings and default configuration afterwards.
            GenerateTypePlaneSizeAndWindows(this, stepSize, pl, blockPlane, inputSize);

            GenerateLevels(this, userStrings, hblockDefaultConfig);

        }
        public HBlock(string id, Curve crv, int floors, double stepSize, Plane pl, bool blockPlane, string hblockSize)
        {
            if (crv == null)
            {
                return;
            }

            Id = id;
            Boundary = crv;
            TotalFloors = floors;

            GenerateTypePlaneSizeAndWindows(this, stepSize);
        }

        public HBlock(string id, Curve crv, int floors, double stepSize, HBlockType hBlockType, Plane pl, bool blockPlane, string hblockSize)
        {
            if (crv == null)
            {
                return;
            }


            Id = id;
            Boundary = crv;
            TotalFloors = floors;
            // The type is assigned before generation, so the generator can read it.
            HBlockType = hBlockType;

            GenerateTypePlaneSizeAndWindows(this, stepSize);
        }

        private HBlockSize GetHBlockSize(string size)
        {
            return new HBlockSize(size);
        }

        /// <summary>
        /// Only approximate.
        /// Returns 0 if wrong
        /// </summary>
        /// <returns></returns>
        private double GetHblockHeight()
        {
            // Zero floors give zero height, even when levels are present.
            if (TotalFloors == 0)
            {
                return 0;
            }

            if (Levels != null && Levels.Count > 0)
            {
                // Measured levels take priority; their heights are summed regardless of
                // TotalFloors.
                return Levels.Select(l => l.Height).ToList().Sum();
            }

            //default
            double firstFloorHeight = 4000;
            double simpleFloorsHeight = 3000;
            double attigHeight = 1200;

            // For example, 10 floors give 4000 + 9 × 3000 + 1200 = 32200.
            return firstFloorHeight + (TotalFloors - 1) * simpleFloorsHeight + attigHeight;
        }

        private double GetLluWidth()
        {

            // An empty dictionary also ends with 0, because the loop never runs.
            if (LluWidthDict == null)
            {
                return 0;
            }

            double retLluWidth = 0;
            int i = 0;
            int k = LluWidthDict.Count;
            // SortedDictionary iterates keys in ascending order, so the first key at or above
            // TotalFloors wins. With {9:1500, 17:2000, 25:2500}, 9 floors give 1500 and 20 floors
            // give 2500.
            foreach (var item in LluWidthDict)
            {
                if (item.Key >= TotalFloors)
                {
                    retLluWidth = item.Value;
                    break;
                }

                i++;

                // i equals k only on the last entry, so when no key reaches TotalFloors the
                // largest key's width is used. With the example above, 30 floors give 2500.
                if (i == k)
                {
                    retLluWidth = item.Value;
                }

            }
            return retLluWidth;
        }
    }
}
