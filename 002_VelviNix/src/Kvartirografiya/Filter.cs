/*
 * Holds a settable ResultCellLayouts list of cell layouts.
 */
using System.Collections.Generic;

namespace VelviNix.Kvartirografiya
{
    public class Filter
    {
        public List<CellLayout> ResultCellLayouts { get; set; }

        public Filter(List<CellLayout> cellLayouts)
        {
        }
    }
}
