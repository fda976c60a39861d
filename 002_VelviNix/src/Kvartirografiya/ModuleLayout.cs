/*
 * Holds one block layout: its width bounds, a size string, a block type, and separate lists of
 * placed cell containers for even and odd floors. Both copying constructors build new lists, but
 * the containers inside are the same objects, so editing a container through one layout also shows
 * in the other.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya {
    public class ModuleLayout {

        public double MinHblockWidth { get; set; }

        public double MaxHblockWidth { get; set; }

        public string HblockSize { get; set; }

        public HBlockType HblockType { get; set; }

        public List<PlacedCellsContainer> EvenFloorModules { get; set; }

        public List<PlacedCellsContainer> OddFloorModules { get; set; }

        public ModuleLayout() { }
        /// <summary>
        /// Copies every field of the source. A null or empty module list on the source leaves the
        /// matching list here null, not empty.
        /// </summary>
        public ModuleLayout(ModuleLayout moduleLayout) {
            this.MinHblockWidth = moduleLayout.MinHblockWidth;
            this.MaxHblockWidth = moduleLayout.MaxHblockWidth;
            this.HblockSize = moduleLayout.HblockSize;
            this.HblockType = moduleLayout.HblockType;

            if (moduleLayout.EvenFloorModules != null && moduleLayout.EvenFloorModules.Any()) {
                this.EvenFloorModules = new List<PlacedCellsContainer>(moduleLayout.EvenFloorModules);
            }

            if (moduleLayout.OddFloorModules != null && moduleLayout.OddFloorModules.Any()) {
                this.OddFloorModules = new List<PlacedCellsContainer>(moduleLayout.OddFloorModules);
            }
        }

        /// <summary>
        /// MinHblockWidth and MaxHblockWidth stay at 0 here; the caller sets them if they are
        /// needed.
        /// </summary>
        public ModuleLayout(string hblockSize,
                            HBlockType hblockType,
                            List<PlacedCellsContainer> evenFloor,
                            List<PlacedCellsContainer> oddFloor) {
            this.HblockSize = hblockSize;
            this.HblockType = hblockType;

            if (evenFloor != null && evenFloor.Any()) {
                this.EvenFloorModules = new List<PlacedCellsContainer>(evenFloor);
            }

            if (oddFloor != null && oddFloor.Any()) {
                this.OddFloorModules = new List<PlacedCellsContainer>(oddFloor);
            }
        }
    }
}
