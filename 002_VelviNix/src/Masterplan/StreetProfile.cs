/*
 * Street cross-section profile: its id, its total and maximum widths as numbers, and its lanes.
 */
using System.Collections.Generic;

namespace VelviNix.Masterplan
{
    public class StreetProfile
    {
        public string Id { get; set; }
        public double TotalWidth { get; set; }
        public double MaxWidth { get; set; }
        public List<Lane> StreetLanes { get; set; }

        public StreetProfile()
        {
        }
    }
}
