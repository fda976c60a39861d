/*
 * Loads the cell layouts that fit one HBlock. It builds a DbCellLayoutFilter from the block's
 * section id or from the block itself, then queries a MongoDB collection whose name comes from the
 * HBlock type and the standard. Results go into a dictionary that the caller supplies, so
 * generators given the same dictionary reuse each other's results. A size that carries an L or R
 * marker makes the generator copy the layouts, flip them for R and tag them with the letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelviNix.Data;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Class represents Hblock Steps generator
    /// </summary>
    public class HBlockStepsGenerator
    {
        /// <summary>
        /// Cell layouts fot particular HBlock
        /// </summary>
        public List<CellLayout> CellLayouts { get; set; }
        /// <summary>
        /// Dictionary of cell layouts for different HBlocks
        /// </summary>
        public Dictionary<string, List<CellLayout>> CellLayoutDic { get; set; }

        /// <summary>
        /// Constructor that creates HBlockStepsGenerator instance
        /// </summary>
        /// <param name="hBlock"></param>
        /// <param name="standard"></param>
        public HBlockStepsGenerator(HBlock hBlock, bool db, Dictionary<string, List<CellLayout>> cellLayoutDic, string standard)
        {
            // The dictionary is kept by reference, so entries added below are visible to the
            // caller and to any other holder of it.
            CellLayoutDic = cellLayoutDic;
            string section;
            hBlock.Properties.TryGetValue("idSection", out section);
            DbCellLayoutFilter layoutFilter = null;
            if (string.IsNullOrEmpty(section))
            {
                layoutFilter = new DbCellLayoutFilter(hBlock);
            }
            else
            {
                // When a section id is present, the filter's lengths come from the block's
                // longitude and latitude sizes, cast to ushort.
                layoutFilter = new DbCellLayoutFilter(section)
                {
                    HorizontalLength = (ushort)hBlock.GetLongitudeSize(),
                    VerticalLength = (ushort)hBlock.GetLattitudeSize()
                };
            }
            CellLayouts = new List<CellLayout>();
            // L and R are stripped from the size, so the left and right variants of a block build
            // the same filter and query. The marker is applied after loading; for example, a size
            // of 12L gives 12.
            layoutFilter.HblockSize = hBlock.Size.Replace("L", string.Empty).Replace("R", string.Empty);
            var collection = "DbCL" + layoutFilter.HblockType + standard;

            // Finds the first L or R in the unstripped size. The match decides below whether
            // layouts are flipped and which letter is appended.
            var m = Regex.Match(hBlock.Size, "[LR]");

            // Passing db as false throws NotSupportedException.
            if (db)
            {
                if (!CellLayoutDic.ContainsKey(layoutFilter.ToString()))
                {
                    var builder = MongoDB.Driver.Builders<DbCellLayout>.Filter;
                    var query = builder.Eq(c => c.HblockType, layoutFilter.HblockType) & builder.Eq(c => c.HblockSize, layoutFilter.HblockSize) &
                                builder.Eq(c => c.HorizontalLength, layoutFilter.HorizontalLength) & builder.Eq(c => c.VerticalLength, layoutFilter.VerticalLength);
                    // Vertical middle steps narrow the query only when the filter has some.
                    if (layoutFilter.VerticalMiddle != null && layoutFilter.VerticalMiddle.Any())
                    {
                        query &= builder.Eq(c => c.VerticalMiddle, layoutFilter.VerticalMiddle);
                    }

                    var result = MongoRepository<DbCellLayout, MongoDB.Bson.ObjectId>.Get(query, collection).
                        Select(dbLayout => new CellLayout(dbLayout)).ToList();

                    // An empty result is not cached and throws, so the same lookup runs again on
                    // the next call.
                    if (result.Any())
                    {
                        CellLayoutDic.Add(layoutFilter.ToString(), result);
                        CellLayouts = result;
                    }
                    else
                    {
                        throw new Exception(string.Format("Нет размеров для секции {0}", layoutFilter));
                    }
                }
                else
                {
                    CellLayouts = CellLayoutDic[layoutFilter.ToString()];
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            // Each layout is wrapped in new CellLayout instances before it is changed, and a new
            // list replaces CellLayouts, so the list stored in CellLayoutDic is not itself
            // replaced.
            if (m.Success)
            {
                List<CellLayout> markedLayouts = new List<CellLayout>();
                foreach (var l in CellLayouts)
                {
                    var lNew = new CellLayout(l);
                    if (m.Value == "R")
                    {
                        lNew.Flip();
                    }
                    // The marker is appended to each layout's own size; for example, a stored size
                    // of 12 becomes 12L.
                    lNew.HblockSize += m.Value;
                    markedLayouts.Add(new CellLayout(lNew));
                }

                CellLayouts = markedLayouts;
            }
        }
    }
}
