/*
 * Reorders house blocks into a fixed priority: first regular blocks whose Size converts to 8 or
 * less, then corner, tower and corner-tower blocks, then the remaining regular blocks, with
 * undefined blocks last in their input order. Within each sorted group, LengthInSteps is the first
 * key, ties go to the count of windows whose Insol is not False, and floor count is the last key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix {
    public static class HBlockExtension {

        /// <summary>
        /// Returns a new list and leaves the input list's order unchanged. Null input throws from
        /// GroupBy, and empty input gives an empty list. A block whose HBlockType matches none of
        /// the five filtered types is left out of the result.
        /// </summary>
        public static List<HBlock> SortByImportanceForKvartirografiya(this List<HBlock> hblocks) {
            var groupedByHblockType = hblocks.GroupBy(hb => hb.HBlockType);
            // These LINQ queries are deferred, so the grouping and the Convert.ToInt32 call on
            // Size run when a group is first enumerated at the Any checks below. A Size that
            // cannot be converted throws there. Key true marks the small blocks, with Size 8 or
            // less.
            var groupedByCompactnessRegular  = groupedByHblockType.Where(group => @group.Key == HBlockType.Regular)
                                                                  .SelectMany(items => items)
                                                                  .GroupBy(hblock => Convert.ToInt32(hblock.Size) <= 8);

            var bestPerformingGroupRegularSmall = groupedByCompactnessRegular.Where(group => @group.Key)
                                                                             .SelectMany(items => items);
            var bestPerformingGroupRegular = groupedByCompactnessRegular.Where(group => !@group.Key)
                                                                        .SelectMany(items => items);

            var hblocksCorner      = groupedByHblockType.Where(group => @group.Key == HBlockType.Corner)
                                                        .SelectMany(items => items);

            var hblocksTower       = groupedByHblockType.Where(group => @group.Key == HBlockType.Tower)
                                                        .SelectMany(items => items);

            var hblocksCornerTower = groupedByHblockType.Where(group => @group.Key == HBlockType.CornerTower)
                                                        .SelectMany(items => items);

            var hblocksUndifined   = groupedByHblockType.Where(group => @group.Key == HBlockType.Undefined)
                                                        .SelectMany(items => items);

            var sortedGroupOfBestRegular  = new List<HBlock>();
            var sortedGroupOfReGularSmall = new List<HBlock>();
            var sortedGroupOfCorners      = new List<HBlock>();
            var sortedGroupOfTowers       = new List<HBlock>();
            var sortedGroupOfCornerTowers = new List<HBlock>();

            if (bestPerformingGroupRegularSmall.Any()) {
                // LengthInSteps is nullable, and OrderBy places null before any number, so blocks
                // with no parsed length lead each group. On the final tie, small regular blocks
                // put taller blocks first, while large regular blocks order floors ascending.
                sortedGroupOfReGularSmall = bestPerformingGroupRegularSmall.OrderBy(hblock      => hblock.HBlockSize.LengthInSteps)
                                                                           .ThenBy(hblock => hblock.Windows.Count(window => window.Insol != InsolationCheck.False))
                                                                           .ThenByDescending(hblock => hblock.TotalFloors)
                                                                           .ToList();
            }
            if (bestPerformingGroupRegular.Any()) {
                sortedGroupOfBestRegular = bestPerformingGroupRegular.OrderBy(hblock => hblock.HBlockSize.LengthInSteps)
                                                                     .ThenBy(hblock => hblock.Windows.Count(window => window.Insol != InsolationCheck.False))
                                                                     .ThenBy(hblock => hblock.TotalFloors)
                                                                     .ToList();
            }
            if (hblocksCorner.Any()) {
                // Corners and towers add WidthInSteps as a second key before windows are compared:
                // two corners of length 20 with widths 10 and 12 order the width-10 block first.
                // Corners then put more floors first, and towers put fewer floors first.
                sortedGroupOfCorners = hblocksCorner.OrderBy(hblock      => hblock.HBlockSize.LengthInSteps)
                                                    .ThenBy(hblock       => hblock.HBlockSize.WidthInSteps)
                                                    .ThenBy(hblock       => hblock.Windows.Count(window => window.Insol != InsolationCheck.False))
                                                    .ThenByDescending(hblock => hblock.TotalFloors).ToList();
            }

            if (hblocksTower.Any()) {
                sortedGroupOfTowers = hblocksTower.OrderBy(hblock => hblock.HBlockSize.LengthInSteps)
                                                  .ThenBy(hblock  => hblock.HBlockSize.WidthInSteps)
                                                  .ThenBy(hblock  => hblock.Windows.Count(window => window.Insol != InsolationCheck.False))
                                                  .ThenBy(hblock  => hblock.TotalFloors)
                                                  .ToList();
            }
            if (hblocksCornerTower.Any()) {
                // Corner towers skip the width key and order floors ascending.
                sortedGroupOfCornerTowers = hblocksCornerTower.OrderBy(hblock => hblock.HBlockSize.LengthInSteps)
                                                              .ThenBy(hblock  => hblock.Windows.Count(window => window.Insol != InsolationCheck.False))
                                                              .ThenBy(hblock  => hblock.TotalFloors)
                                                              .ToList();
            }

            // The order of the AddRange calls sets the priority, so moving one changes which block
            // kinds come first.
            var list = new List<HBlock>();
            list.AddRange(sortedGroupOfReGularSmall);
            list.AddRange(sortedGroupOfCorners);
            list.AddRange(sortedGroupOfTowers);
            list.AddRange(sortedGroupOfCornerTowers);
            list.AddRange(sortedGroupOfBestRegular);
            list.AddRange(hblocksUndifined.ToList());

            return list;
        }
    }
}
