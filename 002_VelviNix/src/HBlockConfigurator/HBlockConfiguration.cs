/*
 * Holds settings for each HBlockType: an LLU width table whose integer keys SortedDictionary keeps
 * in ascending order, plus free-form string properties.
 */
using System.Collections.Generic;

namespace VelviNix.HBlockConfigurator
{
    public class HBlockConfiguration
    {
        public Dictionary<HBlockType, HBlockTypeSettings> HBlockConfig { get; set; }
    }

    public class HBlockTypeSettings
    {
        public SortedDictionary<int, double> LluWidth { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
