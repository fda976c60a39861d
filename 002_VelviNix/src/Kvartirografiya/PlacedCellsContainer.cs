/*
 * Pairs a cell container with its placement origin; the string constructor parses an apartment
 * code into the container and leaves Origin null.
 */
namespace VelviNix.Kvartirografiya {
    public class PlacedCellsContainer {
        public PlacedCellsContainer() {

        }

        public PlacedCellsContainer(string simpleAptCode) {
            CellsContainer = new CellsContainer(simpleAptCode);
        }

        /// <summary>
        /// Deep-copies both parts; a null source or null parts leave the matching properties null.
        /// </summary>
        public PlacedCellsContainer(PlacedCellsContainer other) {
            if (other == null)
                return;

            if (other.Origin != null) {
                this.Origin = new ContainerOrigin(other.Origin);
            }

            if (other.CellsContainer != null) {
                this.CellsContainer = new CellsContainer(other.CellsContainer);
            }
        }

        public ContainerOrigin Origin { get; set; }

        public CellsContainer CellsContainer { get; set; }
    }
}
