/*
 * Lays out the blocks of one facade floor by floor from a pattern of rows and modules. For each
 * floor the constructor picks a row with FindCurrentRow and places the left-edge modules, then the
 * right-edge modules. It fills the remaining middle width with CreateRepeatedBlocks, which asks
 * FindPossibleModules and TestBounds for each slot and lets FindGap trim the run's end. The
 * leftover gap is absorbed by stretching the nonzero-width blocks by one common factor, and blocks
 * are placed by their horizontal centres. rowsDict carries each floor's chosen row to the next
 * floor, and parapet blocks are added above the top floor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VelviNix.Facades
{
    public class FacadeLayout
    {
        /// <summary>
        /// Chooses one of a module's block name variants for each placed block, so two layouts
        /// built from the same pattern can differ.
        /// </summary>
        private readonly Random random;
        /// <summary>
        /// Row chosen for each floor, keyed by 1-based floor number; FindCurrentRow reads the
        /// previous floor's entry, so floors must be filled in ascending order.
        /// </summary>
        private readonly Dictionary<int, FacadeRow> rowsDict;

        public string Id { get; set; }
        public FacadePattern Pattern { get; set; }
        public List<FacadeBlock> Blocks { get; set; }
        public double Width { get; set; }
        /// <summary>
        /// One height per floor from bottom to top; the number of entries is the number of floors.
        /// </summary>
        public List<double> Height { get; set; }


        /// <summary>
        /// All layout work happens here, and Blocks is complete when the constructor returns; it
        /// throws when the pattern has no row for some floor or no module for some position along a
        /// floor.
        /// </summary>
        public FacadeLayout(string id, FacadePattern pattern, double facadeWidth, 
                            List<double> floorHeights, Dictionary<string, string> blockNameDic)
        {
            Id = id;
            Pattern = pattern;
            Width = facadeWidth;
            random = new Random();
            Blocks = new List<FacadeBlock>();
            Height = floorHeights;
            rowsDict = new Dictionary<int, FacadeRow>();
            // Y of the current floor's bottom edge, kept as the running sum of the heights of the
            // floors below it.
            float startHeight = 0;

            for (int floor = 0; floor < floorHeights.Count; floor++)
            {
                var currentWidth = facadeWidth;
                // Rows use 1-based floor numbers; the chosen row must be stored before the next
                // iteration, because the next floor looks it up.
                FacadeRow currentRow = FindCurrentRow(floor + 1, floorHeights.Count);
                rowsDict.Add(floor + 1, currentRow);
                List<FacadeModule> modules = currentRow.Modules;

                // Left-edge blocks are measured against the full width, and their total is also
                // passed on as the start distance of the middle run, which begins right after
                // them.
                var leftFacadeBlocks = CreateFacadeBlocksFromRowModules(
                    modules.Where(m => m.Position == ModulePostion.Left).ToList(), currentWidth);
                var leftFacadeBlocksLength = leftFacadeBlocks.Select(b => b.Width).Sum();
                currentWidth -= leftFacadeBlocksLength;

                // Right-edge blocks only get the width left after the left side; they are appended
                // last in completeList, so they sit at the right end.
                var rightFacadeBlocks = CreateFacadeBlocksFromRowModules(
                    modules.Where(m => m.Position == ModulePostion.Right).ToList(), currentWidth);
                currentWidth -= rightFacadeBlocks.Select(b => b.Width).Sum();

                // Every module that is neither Left nor Right goes to the middle run, but
                // FindPossibleModules then uses only the Repeat and Fix modules.
                List<FacadeModule> otherModules = modules.Where(m => m.Position != ModulePostion.Left && m.Position != ModulePostion.Right).ToList();

                double gap;
                // gap is the middle width left unfilled (positive) or overfilled (negative); if
                // the edges already exceed the width, gap is that negative remainder and the
                // middle run stays empty.
                var repeatedBlocks = CreateRepeatedBlocks(otherModules, leftFacadeBlocksLength, currentWidth, out gap);

                List<FacadeBlock> completeList =  new List<FacadeBlock>();
                completeList.AddRange(leftFacadeBlocks);
                completeList.AddRange(repeatedBlocks);
                completeList.AddRange(rightFacadeBlocks);

                // The blocks' total width always equals facadeWidth - gap, so this factor makes
                // them span the facade exactly; e.g. width 30 and gap 2 give 30/28 ≈ 1.071, and
                // gap -1 gives 30/31.
                var xScale = facadeWidth / (facadeWidth - gap);
                PointF currentLocation = new PointF(0, startHeight);
                foreach (var block in completeList)
                {
                    // A zero-width block keeps scale 1; it does not move the running position
                    // either way.
                    if (block.Width != 0)
                    {
                        block.XScale = xScale;
                    }
                    else
                    {
                        block.XScale = 1;
                    }

                    // Fits the block's own height to the floor; e.g. a 3.0 floor and a 2.5 block
                    // give YScale 1.2.
                    block.YScale = floorHeights[floor]/block.Height;

                    double blockWidth = block.Width*xScale;
                    // Location is the block's centre: the running X advances half the scaled
                    // width, is stored, then advances the other half; scaled widths 3 and 4 give
                    // centres 1.5 and 5.
                    currentLocation.X += (float) blockWidth/2f;
                    block.Location = currentLocation;
                    currentLocation.X += (float) blockWidth/2f;
                }
                Blocks.AddRange(completeList);

                // On the top floor only, each block whose name matches a Parapet's
                // BottomModuleName gets a copy one floor height higher, named after the first
                // matching ParapetModulName.
                if (floor == floorHeights.Count - 1)
                {
                    var parapetBlocks = new List<FacadeBlock>();
                    foreach (var rBlock in completeList)
                    {
                        string parapetBlockName = pattern.Parapets
                            .Where(p => p.BottomModuleName == rBlock.Name)
                            .Select(p => p.ParapetModulName).FirstOrDefault();

                        if (!string.IsNullOrEmpty(parapetBlockName))
                        {
                            FacadeBlock parapetBlock = new FacadeBlock(rBlock);
                            parapetBlock.Name = parapetBlockName;
                            parapetBlock.Location = new PointF(rBlock.Location.X, rBlock.Location.Y +(float) floorHeights[floor]);
                            // The parapet keeps its own height instead of the floor-fitted
                            // vertical scale of the block below.
                            parapetBlock.YScale = 1;
                            parapetBlocks.Add(parapetBlock);
                        }
                    }
                    Blocks.AddRange(parapetBlocks);
                }

                startHeight += (float) floorHeights[floor];
            }
        }

        /// <summary>
        /// Returns the row for a 1-based floor. A row bound of 1 or more is an absolute floor
        /// number, a bound between 0 and 1 is a fraction of the building height, and negative
        /// bounds count from the top. With 10 floors, -1 becomes 10, -2 becomes 9 and -0.3 becomes
        /// the fraction 0.7.
        /// </summary>
        private FacadeRow FindCurrentRow(int floorNumber, int totalFloors)
        {
            // This floor's relative height, with one floor's share as the tolerance for fractional
            // bounds; floor 3 of 10 gives 0.3 with delta 0.1.
            var curFloorNumber = (double) floorNumber/totalFloors;
            double delta = (double) 1/totalFloors;

            var appropriateRows = new List<FacadeRow>();

            foreach (FacadeRow row in Pattern.Rows)
            {
                double minFloor = row.MinFloor;
                double maxFloor = row.MaxFloor;

                if (minFloor <= -1)
                {
                    minFloor = (double) totalFloors + minFloor + 1;
                }
                else if (minFloor < 0 && minFloor > -1)
                {
                    minFloor = 1 + minFloor;
                }
                if (maxFloor <= -1)
                {
                    maxFloor = (double) totalFloors + maxFloor + 1;
                }
                else if (maxFloor < 0 && maxFloor > -1)
                {
                    maxFloor = 1 + maxFloor;
                }

                // A row with equal nonzero bounds names a single floor and wins at once, either by
                // exact floor number or, for a fraction, within one delta of this floor's relative
                // height; earlier rows in Pattern.Rows take precedence, and a single-floor row
                // that does not match never becomes a candidate.
                if (Math.Abs(minFloor - maxFloor) == 0 && minFloor != 0)
                {
                    if (minFloor == floorNumber)
                    {
                        return row;
                    }
                    else if (Math.Abs(minFloor - curFloorNumber) <= delta && minFloor < 1)
                    {
                        return row;
                    }
                    continue;
                }

                // A row whose minimum is 0 is a candidate for every floor, whatever its maximum.
                if (row.MinFloor == 0 && minFloor == 0)
                {
                    appropriateRows.Add(row);
                    continue;
                }
                else
                {
                    // A minimum of 1 or more is compared as a floor number; a fractional minimum
                    // is compared with one delta of slack below it.
                    if (minFloor >= 1)
                    {
                        if (minFloor > floorNumber)
                        {
                            continue;
                        }
                    }
                    else if (minFloor > curFloorNumber + delta)
                    {
                        continue;
                    }

                    // A maximum of 0 means no upper limit; a maximum above 1 is a floor number,
                    // while a maximum of 1 or less is a fraction, so exactly 1 means the whole
                    // height.
                    if (maxFloor != 0)
                    {
                        if (maxFloor > 1)
                        {
                            if (maxFloor < floorNumber)
                            {
                                continue;
                            }
                        }
                        else if (maxFloor < curFloorNumber - delta)
                        {
                            continue;
                        }
                    }
                    appropriateRows.Add(row);
                }
            }
            if (appropriateRows.Count == 0)
            {
                throw new Exception(String.Format("Нет подходящего ряда в паттерне для этажа {0}!", floorNumber));
            }
            // With several candidates, floors alternate: each floor takes the candidate after the
            // previous floor's row, wrapping around. Candidates A and B give A, B, A on floors 1
            // to 3. Floor 1, or a previous row that is not among the candidates, gets the first
            // candidate.
            if (appropriateRows.Count == 1 || floorNumber == 1)
            {
                return appropriateRows[0];
            }
            FacadeRow prevRow = rowsDict[floorNumber - 1];
            int rowIndex = appropriateRows.IndexOf(prevRow);
            if (rowIndex == -1)
            {
                return appropriateRows[0];
            }
            int nextIndex = (rowIndex + 1) % appropriateRows.Count;
            return appropriateRows[nextIndex];
        }

        /// <summary>
        /// Makes one block per module, in order, each with a randomly chosen variant, and gives
        /// nothing for a negative width. Once the running total passes totalWidth, FindGap decides
        /// whether the last block stays, and the remaining modules are skipped. FindGap's gap value
        /// is discarded, because the caller re-sums the widths.
        /// </summary>
        private List<FacadeBlock> CreateFacadeBlocksFromRowModules(IEnumerable<FacadeModule> facadeModules, double totalWidth)
        {
            var facadeBlocks = new List<FacadeBlock>();
            if (totalWidth < 0)
            {
                return facadeBlocks;
            }
            var currentWidth = totalWidth;
            foreach (var module in facadeModules)
            {
                FacadeBlock fb = CreateFacadeBlockFromModule(module);
                facadeBlocks.Add(fb);

                currentWidth -= fb.Width;
                if (currentWidth < 0)
                {
                    FindGap(totalWidth, ref facadeBlocks);
                    break;
                }
            }
            return facadeBlocks;
        }

        /// <summary>
        /// Picks a variant uniformly; BlockNames must not be empty, which IsValid checks for
        /// modules added by FacadeRow's code-list constructor.
        /// </summary>
        private FacadeBlock CreateFacadeBlockFromModule(FacadeModule facadeModule)
        {
            int nextBlockIndex = random.Next(facadeModule.BlockNames.Count);
            return new FacadeBlock(facadeModule.BlockNames[nextBlockIndex]);
        }

        /// <summary>
        /// Fills totalWidth from left to right. At each step the candidates are the modules whose
        /// range covers the current distance from the facade's left edge. Among several candidates
        /// it cycles to the one after the module used last; if that module is not a candidate,
        /// IndexOf gives -1 and the first one is used. The loop can overshoot by one block, which
        /// FindGap may then drop. Example: width 10 and 3-wide blocks reach 12 after four blocks;
        /// dropping the last leaves a gap of 1 instead of -2.
        /// </summary>
        private List<FacadeBlock> CreateRepeatedBlocks(List<FacadeModule> modules, double startDistance, double totalWidth, out double gap)
        {
            if (totalWidth < 0)
            {
                gap = totalWidth;
                return new List<FacadeBlock>();
            }

            var facadeBlocks = new List<FacadeBlock>();
            var previousModules = new List<FacadeModule>();
            var currentWidth = totalWidth;
            var currentDistance = startDistance;
            while (currentWidth > 0)
            {
                var nextModules = FindPossibleModules(modules, currentDistance);
                if (!nextModules.Any())
                {
                    throw new Exception(string.Format("Нет подходящего модуля для расстояния {0} на фасаде {1}", currentDistance, Id));
                }

                foreach (var module in nextModules)
                {
                    // A zero-width block would never shrink currentWidth, so the loop could not
                    // finish; a module whose every variant has zero width is rejected.
                    if (module.BlockNames.All(n => n.Width == 0))
                    {
                        throw new Exception("У блоков модуля " + module.Code + " ширина равна 0, что недопустимо для повторяющихся модулей");
                    }
                }

                FacadeModule nextModule;

                if (nextModules.Count == 1 || !previousModules.Any())
                {
                    nextModule = nextModules[0];
                }
                else
                {
                    var prevModule = previousModules.Last();
                    int prevModuleIndex = nextModules.IndexOf(prevModule);
                    int nextModuleIndex = (prevModuleIndex + 1) % nextModules.Count;
                    nextModule = nextModules[nextModuleIndex];
                }

                FacadeBlock fb = CreateFacadeBlockFromModule(nextModule);
                facadeBlocks.Add(fb);
                previousModules.Add(nextModule);
                currentWidth -= fb.Width;
                currentDistance += fb.Width;

            }
            gap = FindGap(totalWidth, ref facadeBlocks);

            return facadeBlocks;
        }

        /// <summary>
        /// Returns the width left over, positive when short and negative when overfull. With
        /// several blocks it keeps or drops the last block, whichever leaves the gap nearer zero,
        /// and a tie keeps it; ref lets it replace the caller's list. A single block is kept only
        /// if the absolute gap is under half of totalWidth. Otherwise the list is cleared and
        /// totalWidth is returned: width 4 with one 7-wide block gives gap -3, not under 2, so the
        /// result is 4.
        /// </summary>
        private static double FindGap(double totalWidth, ref List<FacadeBlock> repeatedBlocks)
        {
            if (totalWidth < 0)
            {
                return totalWidth;
            }
            if (repeatedBlocks == null || !repeatedBlocks.Any())
            {
                return 0;
            }
            double gap;

            if (repeatedBlocks.Count == 1)
            {
                gap = totalWidth - repeatedBlocks[0].Width;
                if (Math.Abs(gap) < totalWidth/2)
                {
                    return gap;
                }
                else
                {
                    repeatedBlocks.Clear();
                    return totalWidth;
                }
            }

            var gapWithoutLastBlock = totalWidth - repeatedBlocks.Take(repeatedBlocks.Count - 1).Sum(b => b.Width);
            var gapWithLastBlock = totalWidth - repeatedBlocks.Sum(b => b.Width);

            if (Math.Abs(gapWithoutLastBlock) < Math.Abs(gapWithLastBlock))
            {
                gap = gapWithoutLastBlock;
                repeatedBlocks = repeatedBlocks.Take(repeatedBlocks.Count - 1).ToList();
            }
            else
            {
                gap = gapWithLastBlock;
            }
            return gap;
        }

        /// <summary>
        /// Only Repeat and Fix modules count. The first Fix module, in row order, whose range
        /// covers the distance is returned alone, even if Repeat modules were collected before it;
        /// otherwise every covering Repeat module is returned in row order.
        /// </summary>
        private List<FacadeModule> FindPossibleModules(List<FacadeModule> currentRowModules, double startDistance)
        {
            var possibleModules = new List<FacadeModule>();
            foreach (FacadeModule module in currentRowModules)
            {
                if (module.Position == ModulePostion.Repeat || module.Position == ModulePostion.Fix)
                {
                    if (TestBounds(module.From, module.To, startDistance))
                    {
                        if (module.Position == ModulePostion.Fix)
                        {
                            return new List<FacadeModule>() { module };
                        }
                        else
                        {
                            possibleModules.Add(module);
                        }
                    }
                }
            }
            return possibleModules;
        }

        /// <summary>
        /// Bounds come in two units: up to 1 they are fractions of Width, above 1 they are absolute
        /// distances. A bound below -1 becomes Width plus the bound, an absolute distance from the
        /// right; a bound from -1 up to 0 becomes 1 plus the bound, a fraction. With Width 20, From
        /// -5 becomes 15 and To -0.25 becomes 0.75; a value of 12 has fraction 0.6 and passes both
        /// checks.
        /// </summary>
        private bool TestBounds(double from, double to, double value)
        {
            double curValue = value/Width;

            if (from < -1)
            {
                from = Width + from;
            }
            else if (from < 0)
            {
                from = 1 + from;
            }
            
            if (to < -1)
            {
                to = Width + to;
            }
            else if (to < 0)
            {
                to = 1 + to;
            }

            if (from <= 1)
            {
                if (from > curValue)
                {
                    return false;
                }
            }
            else
            {
                if (from > value)
                {
                    return false;
                }
            }

            if (to <= 1)
            {
                if (to < curValue)
                {
                    return false;
                }
            }
            else
            {
                if (to < value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
