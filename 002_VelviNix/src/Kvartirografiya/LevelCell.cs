/*
 * Holds one cell of a level grid: integer coordinates and horizontal and vertical step sizes, plus
 * the apartment cells and floor layout linked to it, which Newtonsoft.Json leaves out of
 * serialized output.
 */
using Newtonsoft.Json;
using Rhino.Geometry;
using System.Collections.Generic;
using VelviNix.Extensions;


namespace VelviNix.Kvartirografiya
{
    public class LevelCell
    {

        public LevelCell()
        {

        }

        /// <summary>
        /// The copy shares the same lists and parent layout objects as other rather than
        /// duplicating them.
        /// </summary>
        public LevelCell(LevelCell other)
        {
            this.Coordinates = other.Coordinates;

            this.AptCells = other.AptCells;
            this.ModuleCells = other.ModuleCells;

            this.ParentFloorLayout = other.ParentFloorLayout;
        }

        public System.Drawing.Point Coordinates { get; set; }

        public double HorizontalSize { get; set; }
        public double VerticalSize { get; set; }

        [JsonIgnore]
        public List<AptCell> AptCells { get; set; }

        [JsonIgnore]
        public List<AptCell> ModuleCells { get; set; }

        [JsonIgnore]
        public FloorLayout ParentFloorLayout { get; set; }

    }
}
