using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Class represents structure that holds apartments_typology options for particular hblock
    /// </summary>
    public class HblockAptTypologyOptions
    {
        /// <summary>
        /// Hblock instance
        /// </summary>
        public HBlock Hblock { get; set; }

        /// <summary>
        /// Amount of floors in hblock
        /// </summary>
        public int Group { get; set; }

        /// <summary>
        /// Storey_group with corresponding options for apartments_typology
        /// </summary>
        public Dictionary<string, List<List<FlatContainer>>> AptTypologyOptions { get; set; }

        /// <summary>
        /// Best fitted combination
        /// </summary>
        public List<FlatContainer> BestCombination { get; set; }

        /// <summary>
        /// Returns string that reflects best combination for the level
        /// </summary>
        public string LevelCode
        {
            // Null until BestCombination is set. The format is "{HBlockType}_{Size}:{id1,id2,...}"
            // with ids kept in combination order.
            get
            {
                if (BestCombination != null)
                {
                    var levelCode = string.Join(",", BestCombination.Select(f => f.Id));
                    // Requires Hblock to be set whenever BestCombination is not null.
                    return string.Format("{0}_{1}:{2}", Hblock.HBlockType, Hblock.Size, levelCode);
                }

                return null;
            }
        }
    }
}
