/*
 * Holds the step sizes of a section grid, one ushort array per anchor side in each direction,
 * together with the HBlock type and size. A layout is read from a database record, deep-copied, or
 * gathered from placed apartment containers through CollectSteps and ToSteps. Flip mirrors a
 * layout in place. The obsolete list-based steps are separate from the dictionaries and neither is
 * derived from the other; they serve the older string and Mongo constructors, FilterLayouts and
 * GetCustomHashCode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelviNix.Extensions;

namespace VelviNix.Kvartirografiya
{
    public class CellLayout
    {
        public Dictionary<HorizontalSizeAnchor, ushort[]> HorizontalStepsDic { get; set; }
        public Dictionary<VerticalSizeAnchor, ushort[]> VerticalStepsDic { get; set; }
        [Obsolete("Используйте HorizontalStepsDic")]
        public List<ushort> HorizontalSteps { get; set; }
        [Obsolete("Используйте VerticalStepsDic")]
        public List<ushort> VerticalSteps { get; set; }
        public HBlockType HblockType { get; set; }
        public string HblockSize { get; set; }

        public CellLayout()
        {

        }

        [Obsolete]
        public CellLayout(CellLayoutDb cellLayoutDb)
        {
            // Each comma-separated part must parse as a ushort, so an empty part or a value above
            // 65535 throws.
            HorizontalSteps = cellLayoutDb.HorizontalSteps.Split(',').Select(s => ushort.Parse(s)).ToList();
            VerticalSteps = cellLayoutDb.VerticalSteps.Split(',').Select(s => ushort.Parse(s)).ToList();
            // The type name must match an HBlockType member name exactly, or Enum.Parse throws.
            HblockType = (HBlockType)Enum.Parse(typeof(HBlockType), cellLayoutDb.HblockType);
            HblockSize = cellLayoutDb.HblockSize;
        }

        public CellLayout(DbCellLayout dbCellLayout)
        {
            if (dbCellLayout == null) throw new ArgumentNullException("dbCellLayout");
            // Horizontal steps get the anchors Top, Bottom and HorizontalMiddle, and vertical
            // steps get Left, Right and VerticalMiddle; Flip relies on Left and Right being
            // present.
            HorizontalStepsDic = new Dictionary<HorizontalSizeAnchor, ushort[]>()
            {
                {HorizontalSizeAnchor.Top,dbCellLayout.TopSteps},
                {HorizontalSizeAnchor.Bottom,dbCellLayout.BottomSteps},
                {HorizontalSizeAnchor.HorizontalMiddle,dbCellLayout.HorizontalMiddle}
            };
            VerticalStepsDic = new Dictionary<VerticalSizeAnchor, ushort[]>()
            {
                {VerticalSizeAnchor.Left, dbCellLayout.LeftSteps},
                {VerticalSizeAnchor.Right, dbCellLayout.RightSteps},
                {VerticalSizeAnchor.VerticalMiddle, dbCellLayout.VerticalMiddle}
            };
            HblockType = (HBlockType)Enum.Parse(typeof(HBlockType), dbCellLayout.HblockType);
            HblockSize = dbCellLayout.HblockSize;
        }

        /// <summary>
        /// Each step array is copied, so flipping the copy leaves the source unchanged. Null
        /// dictionaries stay null, and the obsolete step lists are not carried over.
        /// </summary>
        public CellLayout(CellLayout other)
        {
            if (other == null) throw new NullReferenceException(); 
            HblockSize = other.HblockSize;
            HblockType = other.HblockType;
            if (other.HorizontalStepsDic!=null)
            {
                HorizontalStepsDic = new Dictionary<HorizontalSizeAnchor, ushort[]>();
                foreach (var kvp in other.HorizontalStepsDic)
                {
                    var array = new ushort[kvp.Value.Length];
                    Array.Copy(kvp.Value,array,kvp.Value.Length);
                    HorizontalStepsDic[kvp.Key] = array;
                }
            }
            if (other.VerticalStepsDic != null)
            {
                VerticalStepsDic = new Dictionary<VerticalSizeAnchor, ushort[]>();
                foreach (var kvp in other.VerticalStepsDic)
                {
                    var array = new ushort[kvp.Value.Length];
                    Array.Copy(kvp.Value, array, kvp.Value.Length);
                    VerticalStepsDic[kvp.Key] = array;
                }
            }
        }

        /// <summary>
        /// Gathers the section steps from the placed containers, the reverse of
        /// PlacedAptContainer.SetAptContainerSizes: every cell writes its container's step at
        /// origin plus cell offset. Cells sized from another side than their container's origin
        /// have the origin index remapped onto that side first. Negative positions count from the
        /// end, after the positive ones; positions no cell covers stay 0.
        /// </summary>
        public CellLayout(List<PlacedAptContainer> placedAptContainers, HBlockType hblockType, string hblockSize)
        {
            HblockType = hblockType;
            HblockSize = hblockSize;
            // Horizontal steps are indexed by origin X and vertical steps by origin Y.
            HorizontalStepsDic = CollectSteps(placedAptContainers, o => o.HorizontalSizeAnchor, o => o.X, a => a.HorizontalStepsDic);
            VerticalStepsDic = CollectSteps(placedAptContainers, o => o.VerticalSizeAnchor, o => o.Y, a => a.VerticalStepsDic);
        }

        /// <summary>
        /// Builds a sparse map from grid position to step for each anchor. A later cell that hits
        /// the same position overwrites the earlier value.
        /// </summary>
        private static Dictionary<TAnchor, ushort[]> CollectSteps<TAnchor>(List<PlacedAptContainer> placedAptContainers,
            Func<ContainerOrigin, TAnchor> anchorOf, Func<ContainerOrigin, int> indexOf, Func<AptContainer, Dictionary<TAnchor, List<double>>> stepsOf)
        {
            var placed = new Dictionary<TAnchor, SortedDictionary<int, ushort>>();
            // Every anchor that any container defines gets a map even if no cell writes to it;
            // such an anchor ends as an empty array.
            foreach (var anchor in placedAptContainers.SelectMany(pc => stepsOf(pc.AptContainer).Keys))
                placed[anchor] = new SortedDictionary<int, ushort>();

            // Own-side cells first, so the other sides can be remapped against them.
            foreach (var ownSide in new[] { true, false })
            {
                foreach (var pc in placedAptContainers)
                {
                    foreach (var cell in pc.AptContainer.CellsContainer.Cells)
                    {
                        var anchor = anchorOf(cell.Origin);
                        var containerAnchor = anchorOf(pc.Origin);
                        if (EqualityComparer<TAnchor>.Default.Equals(anchor, containerAnchor) != ownSide) continue;

                        var start = indexOf(pc.Origin);
                        // The remap reads the steps gathered so far for both sides. It sees the
                        // own-side cells and only those other-side cells already handled in this
                        // pass.
                        if (!ownSide)
                            start = Util.RemapIndex(start, ToSteps(placed[containerAnchor]), ToSteps(placed[anchor]));
                        var steps = stepsOf(pc.AptContainer)[anchor];
                        var offset = indexOf(cell.Origin);
                        // Negative offsets wrap to the end of the container's steps: with four
                        // steps, offset -1 reads index 3. Convert.ToUInt16 rounds the double to
                        // the nearest whole number and throws outside 0..65535.
                        placed[anchor][start + offset] = Convert.ToUInt16(steps[(offset + steps.Count) % steps.Count]);
                    }
                }
            }
            return placed.ToDictionary(kvp => kvp.Key, kvp => ToSteps(kvp.Value));
        }

        /// <summary>
        /// Non-negative keys fill the array from the front and negative keys from the back.
        /// Example: keys 0, 1, 3, -1 and -2 give 4 + 2 = 6 slots; key -1 lands at 5, key -2 at 4,
        /// and slot 2 stays 0.
        /// </summary>
        private static ushort[] ToSteps(SortedDictionary<int, ushort> placed)
        {
            // With no non-negative keys this is 0, and with no negative keys the next line is 0
            // too.
            var positive = placed.Keys.Where(k => k >= 0).DefaultIfEmpty(-1).Max() + 1;
            var negative = -placed.Keys.Where(k => k < 0).DefaultIfEmpty(0).Min();
            var steps = new ushort[positive + negative];
            foreach (var kvp in placed)
                steps[kvp.Key >= 0 ? kvp.Key : steps.Length + kvp.Key] = kvp.Value;
            return steps;
        }

        [Obsolete]
        public CellLayout(CellLayoutDbMongo cellLayoutDbMongo, string size)
        {
            // Null fields are skipped, so the matching properties keep their defaults; step parts
            // are parsed with the invariant culture.
            if (cellLayoutDbMongo.HorizontalSteps != null)
                HorizontalSteps = cellLayoutDbMongo.HorizontalSteps.Split(',').Select(s => ushort.Parse(s,CultureInfo.InvariantCulture)).ToList();
            if (cellLayoutDbMongo.VerticalSteps != null)
                VerticalSteps = cellLayoutDbMongo.VerticalSteps.Split(',').Select(s => ushort.Parse(s, CultureInfo.InvariantCulture)).ToList();
            if (cellLayoutDbMongo.HblockType != null)
                HblockType = (HBlockType)Enum.Parse(typeof(HBlockType), cellLayoutDbMongo.HblockType);
            if (size != null) HblockSize = size;
        }

        /// <summary>
        /// Mirrors the layout left to right: every horizontal array is reversed, the Left and Right
        /// vertical arrays are swapped, and HblockSize goes through Util.SwapChars with 'R' and
        /// 'L'. VerticalMiddle is kept as is. A vertical dictionary lacking Left or Right throws
        /// KeyNotFoundException.
        /// </summary>
        public void Flip()
        {

            if (HorizontalStepsDic!=null)
            {
                // Keys are copied first because writing to the dictionary while enumerating its
                // live Keys collection can throw.
                var keys = HorizontalStepsDic.Keys.ToArray();
            foreach (var anchor in keys)
            {
                HorizontalStepsDic[anchor] = HorizontalStepsDic[anchor].Reverse().ToArray();
            }
            }

            if (VerticalStepsDic!=null)
            {
                var temp= VerticalStepsDic[VerticalSizeAnchor.Left];
                VerticalStepsDic[VerticalSizeAnchor.Left] = VerticalStepsDic[VerticalSizeAnchor.Right];
                VerticalStepsDic[VerticalSizeAnchor.Right] = temp;
            }
            if (HblockSize!=null)
                HblockSize = Util.SwapChars(HblockSize, 'R', 'L');
        }

        [Obsolete]
        public static List<CellLayout> FilterLayouts(List<CellLayout> cellLayouts, List<ModuleLayout> moduleLayouts)
        {
            List<CellLayout> newList = new List<CellLayout>();
            foreach (var cellLayout in cellLayouts)
            {
                var hsteps= cellLayout.HorizontalSteps;
                var vsteps= cellLayout.VerticalSteps;
                bool tooWide = false;

                int vcStepsCount = cellLayout.VerticalSteps.Count;

                var clVerticalLength = cellLayout.VerticalSteps.Take(3).Sum();
                // The first module whose width range contains the sum is used; a layout with no
                // such module is dropped.
                var module = moduleLayouts.Where(m => m.HblockType == cellLayout.HblockType
                                               && m.HblockSize == cellLayout.HblockSize
                                                                    && clVerticalLength <= m.MaxHblockWidth && clVerticalLength >= m.MinHblockWidth).FirstOrDefault();
                if (module == null) continue;

                List<PlacedCellsContainer> containers = new ModuleLayout(module).EvenFloorModules;
                containers.AddRange(module.OddFloorModules);

                foreach (var container in containers)
                {
                    // The container's first grid column and row are its origin plus its lowest
                    // cell offset.
                    int offsetX = container.Origin.X + container.CellsContainer.Cells.Min(c => c.Origin.X);
                    int offsetY = container.Origin.Y + container.CellsContainer.Cells.Min(c => c.Origin.Y);

                    int boundY = container.CellsContainer.Cells.Min(c => c.Origin.Y);
                    // Only cells in the lowest row supply width scales, paired by position with
                    // the horizontal steps starting at offsetX.
                    List<double> scales = container.CellsContainer.Cells.Where(cell =>cell.Origin.Y== boundY).Select(c => c.Scale).ToList();

                    List<int> cellHorDivisions = hsteps.Skip(offsetX).Take(container.CellsContainer.HorizontalStepsCount).Select(s => Convert.ToInt32(s)).ToList();
                    double hl = 0;
                    for (int i = 0; i < scales.Count(); i++)
                    {
                        hl += cellHorDivisions[i] * scales[i];
                    }
                    int vl = vsteps.Skip(offsetY).Take(container.CellsContainer.VerticalStepsCount).Select(s => Convert.ToInt32(s)).Sum();

                    // Example: width 12000 with height 8000 fails because the shorter side exceeds
                    // 7500, and width 16000 fails on the longer side.
                    if (Math.Max(hl, vl) > 15500 || Math.Min(hl, vl) > 7500)
                    {
                        tooWide = true;
                        break;
                    }
                }
                if (!tooWide) newList.Add(cellLayout);
            }
            return newList;
        }

        [Obsolete]
        public long GetCustomHashCode()
        {
            List<ushort> both = new List<ushort>();
            both.AddRange(HorizontalSteps);
            both.AddRange(VerticalSteps);
            both.Add((ushort)HblockType);
            long sPrime = 1;
            string text = string.Join("", both);
            for (int i = 0; i < text.Length; i++)
            {
                int symbol = text[i];
                sPrime *= symbol * (i+1) + 3;
            }
            return sPrime;
        }
    }
}
