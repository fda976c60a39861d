/*
 * Places a StreetProfile along a Line. It can link to neighbouring profile geometries at its start
 * and end, to a Crossing, and to per-lane geometry. CreateProfileGeometry resets both neighbour
 * links first, then runs crossing creation and lane geometry creation, in that order.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace VelviNix.Masterplan
{
    public class StreetProfileGeometry
    {
        public StreetProfile StreetProfile { get; set; }
        public Line Line { get; set; }
        public StreetProfileGeometry StartProfileGeometry { get; set; }
        public StreetProfileGeometry EndProfileGeometry { get; set; }

        public Crossing Crossing { get; set; }

        public List<LaneGeometry> LaneGeometries { get; set; }


        public StreetProfileGeometry(Line line, StreetProfile streetProfile)
        {
            Line = line;
            StreetProfile = streetProfile;
        }

        public StreetProfileGeometry(StreetProfileGeometry streetProfileGeometry)
        {
        }

        public void CreateProfileGeometry(List<StreetProfileGeometry> otherProfiles)
        {
            // Because both links are cleared first, each call starts with no neighbours set.
            StartProfileGeometry = null;
            EndProfileGeometry = null;

            CreateCrossing();
            CreateLaneGeometry();
        }

        private void CreateCrossing()
        {
        }

        private void CreateLaneGeometry()
        {
        }
    }
}
