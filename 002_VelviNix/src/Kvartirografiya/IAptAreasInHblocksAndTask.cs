using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Pairs a requested apartment area range with the ranges found per block type.
    /// </summary>
    public interface IAptAreasInHblocksAndTask
    {
        string AptCode { get; set; } //user mentioned code
        Dictionary<HBlockType, AptAreaRange> HBlockTypeAreas { get; set; } //areas found in a block type
        AptAreaRange Task { get; set; } // range from user
    }
}
