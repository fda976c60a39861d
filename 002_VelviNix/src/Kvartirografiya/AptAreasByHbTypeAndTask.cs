/*
 * Implements IAptAreasInHblocksAndTask by holding an apartment code, an area range per HBlockType
 * and a task area range.
 */
using System.Collections.Generic;

namespace VelviNix.Kvartirografiya
{
    public class AptAreasByHbTypeAndTask : IAptAreasInHblocksAndTask
    {
        public string AptCode { get; set; }
        public Dictionary<HBlockType, AptAreaRange> HBlockTypeAreas { get; set; }
        public AptAreaRange Task { get; set; }
    }
}
