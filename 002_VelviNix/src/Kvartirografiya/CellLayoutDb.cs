/*
 * Stores a CellLayout's obsolete step lists as comma-joined text forming a two-column key, with
 * their sums as lengths and the HBlock type stored as its name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VelviNix.Extensions;

namespace VelviNix.Kvartirografiya
{
    public class CellLayoutDb
    {
        [Key]
        [Column(Order = 1)]
        public string HorizontalSteps { get; set; }
        [Key]
        [Column(Order = 2)]
        public string VerticalSteps { get; set; }
        public double HorizontalLength { get; set; }
        public double VerticalLength { get; set; }
        public string HblockType { get; set; }
        public string HblockSize { get; set; }

        public CellLayoutDb()
        {
        }
        /// <summary>
        /// Example: horizontal steps 3 and 4 give "3,4" and HorizontalLength 7. Both step lists
        /// must be set, since Join and Sum are called on them.
        /// </summary>
        public CellLayoutDb(CellLayout cellLayout)
        {
            HorizontalSteps = string.Join(",", cellLayout.HorizontalSteps);
            VerticalSteps = string.Join(",", cellLayout.VerticalSteps);
            HorizontalLength = cellLayout.HorizontalSteps.Sum();
            VerticalLength = cellLayout.VerticalSteps.Sum();
            HblockType = cellLayout.HblockType.ToString();
            HblockSize = cellLayout.HblockSize;
        }
    }
}
