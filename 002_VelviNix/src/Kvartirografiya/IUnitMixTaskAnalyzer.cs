/*
 * Exposes its result as a list of apartment-area-and-task entries.
 */
using System.Collections.Generic;
namespace VelviNix.Kvartirografiya
{

    public interface IUnitMixTaskAnalyzer
    {
        List<IAptAreasInHblocksAndTask> Result { get; set; }
    }
}
