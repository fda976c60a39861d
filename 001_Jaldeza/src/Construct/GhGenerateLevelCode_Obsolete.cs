/*
 * Picks a level code for each house block by searching combinations of apartment mixes, so that
 * the overall share of studios through four-room flats comes close to a target. SolveInstance
 * checks and pads the inputs, then builds a FlatCombiner for each hblock. Each combiner gets the
 * hblock's steps, LLU steps, type, window insolation checks and the allowed apartment codes, and
 * its successful options are kept, keyed by per-level flat counts. Hblocks are split into
 * consecutive groups, and within each group the combinations of option keys are scored against the
 * target percentages. The best option per hblock becomes its level code, and the chosen codes are
 * turned back into totals for the percentage output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;
using Rhino.Geometry;
using System.Text.RegularExpressions;

namespace Jaldeza.Construct
{
    [Obsolete]
    public class GhGenerateLevelCode_Obsolete : GH_Component
    {

        public GhGenerateLevelCode_Obsolete()
            : base("GenerateLevelCode", "LevCode", "Generate possible level codes for hblock", "Jaldeza-new", "Construct") {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            // Each group is three hblocks when Fast is true and five when false.
            string fastMessage = "Точность / скорость расчета." +
                                 "По умолчанию использует максимум 3 секции для расчета, это позволяет подбирать квартирографию очень быстро. " +
                                 "Если установить False, то будет использовать максимум 5 секций, что даст более точный, но долгий подбор";
            pManager.AddGenericParameter("HBlocks", "HB", "House Blocks. Квартирография будет распределена между секциями в одной ветке", GH_ParamAccess.list);
            pManager.AddIntegerParameter("HbTypes", "T", "HouseBlock Types for each HBlock: 1 - regular, 2 - corner, 3 - tower, 4 - corner tower", GH_ParamAccess.list);
            pManager.AddIntegerParameter("LLU steps", "L", "Optional LLU steps for each HBlock. Defaults to 2 steps for buildings up to 18 stories and 3 steps for 19+ stories", GH_ParamAccess.list);
            pManager.AddTextParameter("Steps", "S", "Количество шагов. Для меридиональных, широтных и башен - одно число, для угловых - в формате 5x9 (широтная часть x меридиональная часть)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Fast", "F", fastMessage, GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("AptTypology", "AT", "Доля квартир разной комнатности в процентах. Требуется 5 чисел: процент студий, 1-комн, 2-комн, 3-комн и 4-комн.", GH_ParamAccess.list);
            pManager.AddGenericParameter("AptCodes", "AC", "Список кодов квартир, которые должны можно использовать при сборке (CL_3_1, CL_2_1 и тд.). Список должен включать возможные LLU", GH_ParamAccess.list);
            // Only LLU steps and Fast are optional. An empty LLU list is filled per hblock from
            // its storey count in SolveInstance, and Fast defaults to true.
            pManager[2].Optional = true;
            pManager[4].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddTextParameter("LevelCodes", "C", "Наиболее подходящий Level Code для каждой секции", GH_ParamAccess.list);
            pManager.AddTextParameter("Percentage", "P", "Процент квартирографии", GH_ParamAccess.item);
            // Output 2 receives one line per flat layout found for each chosen key, formatted as
            // type_steps:flat ids.
            pManager.AddTextParameter("AllLevelCodes", "C", "Все подходящие Level Code для каждой секции", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            List<GH_HBlock> ghHblocks = new List<GH_HBlock>();
            List<int> hblockTypes = new List<int>();
            List<int> hblockLLUSteps = new List<int>();
            List<string> hblockSteps = new List<string>();
            bool fast = true;
            List<string> allAllLevelCodes = new List<string>();
            List<int> targetCombination = new List<int>();
            List<string> aptCodes = new List<string>();

            // Hblocks, types, steps and apartment codes are required by these early returns; LLU
            // steps default by storeys below. The target mix may be empty but is rejected below
            // unless it has exactly five entries.
            if (!DA.GetDataList(0, ghHblocks)) return;
            if (!DA.GetDataList(1, hblockTypes)) return;
            DA.GetDataList(2, hblockLLUSteps);
            if (!DA.GetDataList(3, hblockSteps)) return;
            DA.GetData(4, ref fast);
            DA.GetDataList(5, targetCombination);
            if (!DA.GetDataList(6, aptCodes)) return;

            // Unwrapped hblocks keep input order, and every per-section list below is read with
            // the same index i.
            List<HBlock> hblocks = ghHblocks.Select(goo => goo.Value).ToList();
            if (hblockLLUSteps.Count == 0)
            {
                // Example: 25 total floors gives 3 LLU steps and 18 gives 2. A null hblock
                // compares false and gets 2, though it is rejected further down.
                hblockLLUSteps.AddRange(hblocks.Select(hb => hb?.TotalFloors > 18 ? 3 : 2));
            }
            // The target is compared position by position with the computed percentages for
            // studios and 1-, 2-, 3- and 4-room flats, so its length must match the five-slot
            // arrays used throughout.
            if (targetCombination.Count != 5)
            {
                Quit(DA, "Требуется ровно 5 чисел, сумма которых должна быть равна 100");
                return;
            }
            foreach (int type in hblockTypes)
            {
                if (!Enum.IsDefined(typeof(HBlockType), type))
                {
                    Quit(DA, "Тип секции может быть только 1, 2, 3 или 4");
                    return;
                }
            }

            // Types and LLU steps may be shorter than the hblock list but not longer, while steps
            // must pair one to one with hblocks.
            if (hblockTypes.Count > hblocks.Count || hblockLLUSteps.Count > hblocks.Count || hblockSteps.Count != hblocks.Count)
            {
                Quit(DA, "Количество секций, типов секций и шагов должно быть одинаковым");
                return;
            }
            if (hblocks.Count > hblockTypes.Count)
            {
                int diff = hblocks.Count - hblockTypes.Count;
                // Missing types repeat the last one given, so types [2] with four hblocks become
                // [2, 2, 2, 2]. The LLU list is padded the same way just below.
                IEnumerable<int> extra = Enumerable.Repeat(hblockTypes.Last(), diff);
                hblockTypes.AddRange(extra);
            }
            if (hblocks.Count > hblockLLUSteps.Count)
            {
                int diff = hblocks.Count - hblockLLUSteps.Count;
                IEnumerable<int> extra = Enumerable.Repeat(hblockLLUSteps.Last(), diff);
                hblockLLUSteps.AddRange(extra);
            }

            List<HblockAptTypologyOptions> all = new List<HblockAptTypologyOptions>(hblocks.Count);
            for (int i = 0; i < hblocks.Count; i++)
            {
                HBlock hblock = hblocks[i];
                if (hblock == null || hblock.Windows == null || !hblock.Windows.Any())
                {
                    Quit(DA, $"Hblock {hblock?.Id} = null или в нем нет окон");
                    return;
                }
                var hbType = (HBlockType)hblockTypes[i];

                // Corner steps need two counts and a side letter, such as 5x9L. Tower steps need
                // two counts, such as 4x4, and other types take a single count. The first mismatch
                // stops the whole solve.
                switch (hbType)
                {
                    case HBlockType.Corner:
                        if (Regex.IsMatch(hblockSteps[i], @"^\d+x\d+[LR]$")) break;
                        Quit(DA, $@"Неправильный формат шага {hblockSteps[i]} для типа {hbType}");
                        return;
                    case HBlockType.Tower:
                        if (Regex.IsMatch(hblockSteps[i], @"^\d+x\d+$")) break;
                        Quit(DA, $@"Неправильный формат шага {hblockSteps[i]} для типа {hbType}");
                        return;
                    default:
                        if (Regex.IsMatch(hblockSteps[i], @"^\d+$")) break;
                        Quit(DA, $@"Неправильный формат шага {hblockSteps[i]} для типа {hbType}");
                        return;
                }
                // The combiner receives one insolation check per window, in window order.
                List<InsolationCheck> checks = hblock.Windows.Select(w => w.Insol).ToList();
                FlatCombiner combiner = new FlatCombiner(hblockSteps[i], hblockLLUSteps[i], hbType, checks, false, aptCodes);
                HblockAptTypologyOptions hbOptions = new HblockAptTypologyOptions { Hblock = hblocks[i] };
                // Options are stored only when at least one combination succeeded. Each key is a
                // comma-separated list of per-level counts by room type and maps to the flat
                // layouts giving that mix.
                if (combiner != null && combiner.SuccessfulCombinationsOfFlatContainers.Any())
                {
                    hbOptions.AptTypologyOptions = combiner.SuccessfulCombinationsOfFlatContainers;
                }
                all.Add(hbOptions);
            }

            int maxBlocks = 0;
            // Larger groups multiply the number of combinations scored below, since every option
            // key of every member is combined.
            if (fast) maxBlocks = 3;
            else maxBlocks = 5;
            int groupNumber = 0;
            int hblocksInGroup = 0;

            // Assigns consecutive hblocks to groups so the full cross product of options is only
            // searched within a small group. Example with maxBlocks 3: indices 0–2 go to group 0
            // and index 3 starts group 1. Sections without options still advance the counter.
            foreach (HblockAptTypologyOptions hboptions in all)
            {
                if (hboptions.AptTypologyOptions != null)
                {
                    hboptions.Group = groupNumber;
                }
                else
                {
                    // Group -1 marks a section with no options, which keeps it out of scoring and
                    // out of the totals.
                    hboptions.Group = -1;
                }
                if (++hblocksInGroup >= maxBlocks)
                {
                    hblocksInGroup = 0;
                    groupNumber++;
                }
            }


            // Distinct keeps first-seen order, so groups are solved in ascending number and their
            // level codes are appended in hblock order.
            foreach (int groupNumber1 in all.Select(c => c.Group).Where(g => g != -1).Distinct())
            {
                List<HblockAptTypologyOptions> groupHblockOptions = all.Where(c => c.Group == groupNumber1).ToList();
                List<string> allMatchingLevelCodes = new List<string>();
                List<string> allMatchingFlatCodes = new List<string>();
                // Only grouped sections reach here, so every AptTypologyOptions is non-null. Each
                // combination holds one option key per section, with c[i] belonging to
                // groupHblockOptions[i].
                Combinator<string> combinator = new Combinator<string>(groupHblockOptions.Select(c => c.AptTypologyOptions.Keys.ToList()).ToList());
                Dictionary<int, List<List<string>>> combinationScore = new Dictionary<int, List<List<string>>>();
                foreach (List<string> c in combinator.Combinations)
                {
                    int[] resultingCombination = new int[5];
                    for (int i = 0; i < c.Count; i++)
                    {
                        // A key such as 0,2,1,1,0 becomes per-level counts. These are scaled by
                        // the section's residential storeys and added slot by slot into the group
                        // total.
                        int[] combs = c[i].Split(',').Select(c1 => int.Parse(c1)).ToArray();
                        int[] hbCombination = CalculateTotalHblockAptTypology(groupHblockOptions[i].Hblock, combs);
                        resultingCombination = resultingCombination.Zip(hbCombination, (t, hb) => t + hb).ToArray();
                    }
                    // The score is the sum of absolute differences between the group's rounded
                    // percentages and the target, and lower is better. Example: [10,30,40,20,0]
                    // against [10,35,35,15,5] scores 0+5+5+5+5 = 20.
                    int score = CalculatePercentage(resultingCombination).Zip(targetCombination, (f, r) => Math.Abs(f - r)).Sum();
                    if (!combinationScore.ContainsKey(score))
                    {
                        combinationScore.Add(score, new List<List<string>>());
                    }
                    // Combinations with equal scores share one bucket, in enumeration order.
                    combinationScore[score].Add(c);
                }
                int minScore = combinationScore.Keys.Min();
                // Ties resolve to the first combination enumerated with the lowest score.
                List<string> bestSolution = combinationScore[minScore][0];

                for (int i = 0; i < bestSolution.Count; i++)
                {
                    List<List<FlatContainer>> findings = groupHblockOptions[i].AptTypologyOptions[bestSolution[i]];
                    // Within the chosen key, the first flat layout is taken as the section's level
                    // code, written as its flat ids joined by commas.
                    List<FlatContainer> best = findings[0];
                    groupHblockOptions[i].BestCombination = best;
                    string levelCode = string.Join(",", best.Select(f => f.Id));
                    allMatchingLevelCodes.Add(levelCode);
                    // all.IndexOf recovers the section's position in the full input, so the
                    // matching steps string can label each line.
                    List<string> tmp = findings.Select(c => $"{groupHblockOptions[i].Hblock.HBlockType}_{hblockSteps[all.IndexOf(groupHblockOptions[i])]}:{string.Join(",", c.Select(s => s.Id))}").ToList();
                    allMatchingFlatCodes.AddRange(tmp);
                }

                allAllLevelCodes.AddRange(allMatchingLevelCodes);

                // Every group adds its lines to this output, each prefixed with its own hblock's
                // type and steps.
                DA.SetDataList(2, allMatchingFlatCodes);
            }
            // Totals are recomputed from the chosen level codes across all groups, so the
            // percentage output covers every grouped section rather than a single group.
            int[] total = new int[5];
            // The level code list counts only grouped sections, in order, so each entry is
            // paired with its section's index among all hblocks.
            List<int> grouped = Enumerable.Range(0, all.Count).Where(k => all[k].Group != -1).ToList();
            for (int i = 0; i < allAllLevelCodes.Count; i++)
            {
                // Empty codes add nothing. Types are read after padding, so every grouped index
                // has one.
                if (!string.IsNullOrEmpty(allAllLevelCodes[i]))
                {
                    int[] tmp = GetAptTypologyFromCode(allAllLevelCodes[i], (HBlockType)hblockTypes[grouped[i]]);
                    int[] hb = CalculateTotalHblockAptTypology(hblocks[grouped[i]], tmp);
                    total = total.Zip(hb, (t, hb1) => t + hb1).ToArray();
                }
            }


            int[] percentage = CalculatePercentage(total);

            // Output 0 holds one entry per input hblock, grouped or not, taken from each options
            // object.
            DA.SetDataList(0, all.Select(c => c.LevelCode).ToList());
            // Percentages are output as one comma-separated string, starting with studios.
            DA.SetData(1, string.Join(",", percentage));
        }

        /// <summary>
        /// Calculates the percentage from the totalAptTypology
        /// </summary>
        /// <param name="totalAptTypology"></param>
        /// <returns></returns>
        private static int[] CalculatePercentage(int[] totalAptTypology)
        {
            // Each slot is rounded on its own, so the results need not sum to 100. Counts
            // [3,5,2,0,0] give [30,50,20,0,0], but [1,1,1,0,0] give [33,33,33,0,0].
            int totalFlats = totalAptTypology.Sum();
            return totalAptTypology.Select(i => (int)Math.Round(i * 100.0 / totalFlats)).ToArray();
        }

        /// <summary>
        /// Retrieves the number of apartments from the level code
        /// </summary>
        /// <param name="levelCode"></param>
        /// <param name="hbType"></param>
        /// <returns></returns>
        public static int[] GetAptTypologyFromCode(string levelCode, HBlockType hbType)
        {
            int[] result = new int[5];
            // An empty code returns null rather than zero counts.
            if (string.IsNullOrEmpty(levelCode)) return null;
            string[] splitByComma = levelCode.Split(',');
            // Example: a code with two one-room flats, an LLU entry and one three-room flat yields
            // [0,2,0,1,0].
            foreach (string s in splitByComma)
            {
                // Flat ids lead with their room count, such as 1CL_0101 or 0MD_0001 for a studio;
                // LLU entries are ignored.
                if (!s.Contains("LLU"))
                {
                    int numOfRooms = new FlatContainer(s).NumberOfRooms;
                    // Studio through 4-room; anything outside that range is dropped.
                    if (numOfRooms >= 0 && numOfRooms <= 4)
                    {
                        result[numOfRooms]++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reports the error on the component and sets the level code output to an empty list. The
        /// other outputs are left unset, and callers return right after.
        /// </summary>
        private void Quit(IGH_DataAccess dA, string errorMessage) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errorMessage);
            dA.SetData(0, new List<string>());
        }

        /// <summary>
        /// Counts the number of flats in the HBlock and returns the result
        /// </summary>
        /// <param name="hblock"></param>
        private static int[] CalculateTotalHblockAptTypology(HBlock hblock, int[] levelAptTypology)
        {
            // A null hblock yields null instead of counts.
            if (hblock == null)
                return null;
            int numberOfStories;
            // When levels exist, only residential ones are counted; otherwise one floor is
            // subtracted from the total. Example: 17 total floors with no levels and per-level
            // counts [0,2,1,1,0] give [0,32,16,16,0].
            if (hblock.Levels != null && hblock.Levels.Any())
            {
                numberOfStories = hblock.Levels.Where(l => l.LvlType == LevelType.Residential).Count();
            }
            else
            {
                numberOfStories = hblock.TotalFloors - 1;
            }
            
            return levelAptTypology.Select(i => i * numberOfStories).ToArray();
        }

        protected override System.Drawing.Bitmap Icon {
            get { return null; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("EDE1C1A4-AA43-4A50-8E47-CA16A8DC60A1"); }
        }
    }
}
