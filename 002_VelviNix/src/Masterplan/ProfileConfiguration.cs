/*
 * Holds the available street profiles and a string settings map; both stay null until assigned.
 */
using System.Collections.Generic;

namespace VelviNix.Masterplan
{
    public class ProfileConfiguration
    {
        public List<StreetProfile> StreetProfiles { get; set; }
        public Dictionary<string, string> Settings { get; set; }

        public ProfileConfiguration()
        {
        }
    }
}
