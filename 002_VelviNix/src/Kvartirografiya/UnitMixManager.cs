/*
 * Assigns apartment level layouts to a list of HBlocks so they match a required unit mix, and
 * accumulates the resulting mix in ResUnitMix. When no levels are supplied, it generates candidate
 * level codes for each HBlock and splits the HBlocks into groups. Within each group it pairs every
 * code with that HBlock's cell layouts, and area estimation and selection then pick the codes. The
 * chosen codes are turned into levels on the HBlocks. The importance sort is undone at the end
 * through a stored original index, so HBlocks comes back in the caller's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelviNix.Data;
using VelviNix.Data.Models;

namespace VelviNix.Kvartirografiya
{
    public class UnitMixManager
    {
        public List<HBlock> HBlocks { get; set; }
        public Dictionary<string, List<CellLayout>> CellLayoutDic { get; set; }
        public Kvartirografiya ResUnitMix { get; set; }

        public UnitMixManager(List<HBlock> hblocks, Standard standard,
            UnitMixDB unitMixDB, List<AptContainerAreaMongo> aptAreasDb, int maxNumberOfHblockInGroup = 10, List<Level> levelsOut = null)
        {
            // Removing before adding keeps a rerun on the same HBlocks from failing on a duplicate
            // originalIndex key.
            for (int i = 0; i < hblocks.Count; i++)
            {
                hblocks[i].Properties.Remove("originalIndex");
                hblocks[i].Properties.Add("originalIndex", i.ToString());
            }

            HBlocks = HBlockExtension.SortByImportanceForKvartirografiya(hblocks);
            ResUnitMix = new Kvartirografiya() { AptPercentages = new List<AptPercentage>() };

            if (levelsOut == null || levelsOut.Count == 0)
            {
                var levelCodes = new List<LevelCode>();

                var percentes = unitMixDB.UnitMix.Percentage.Select(p => (int)p);
                List<int> steps = HBlocks.Select(hblock => LLUConfiguration.GetLLUStep(hblock, standard.LLUConfigurations)).ToList();

                LevelCodeGenerator levelCodeGenerator = new LevelCodeGenerator(HBlocks, steps, percentes.ToArray(), standard.AptCodes);
                List<List<string>> variants = levelCodeGenerator.LevelCodes;

                int maxLevelCodes = 10;

                List<List<string>> assemblyLevels = new List<List<string>>();


                foreach (var hblockLevelCodes in variants)
                {
                    // Null variants are kept as null so that each list position still lines up
                    // with the HBlock at the same index.
                    if (hblockLevelCodes == null)
                    {
                        assemblyLevels.Add(hblockLevelCodes);
                        continue;
                    }
                    Random rnd = new Random();
                    // Shuffles the codes and keeps at most maxLevelCodes (10) of them; for
                    // example, 25 candidates shrink to a random 10.
                    assemblyLevels.Add(hblockLevelCodes.OrderBy(x => rnd.Next()).Take(maxLevelCodes).ToList());
                }


                // разделяются списки по maxNumberOfHblockInGroup парным образом с HBlocks и assemblyLevels
                List<List<HBlock>> groupsHBlocks = Util.SplitList(HBlocks, maxNumberOfHblockInGroup).ToList();
                List<List<List<string>>> groupsAssemblyLevels = Util.SplitList(assemblyLevels, maxNumberOfHblockInGroup).ToList();

                // каждая группа обрабатывается отдельно
                for (int i = 0; i < groupsHBlocks.Count; i++)
                {
                    // The dictionary is replaced for each group, so after the loop it holds only
                    // the last group's layouts.
                    CellLayoutDic = new Dictionary<string, List<CellLayout>>();
                    var cellLayoutsGroups =
                        groupsHBlocks[i].Select(
                                h => new HBlockStepsGenerator(h, db: true, CellLayoutDic, standard.Name).CellLayouts)
                            .ToList();

                    List<List<LevelCode>> assLevScopes = new List<List<LevelCode>>();

                    // Index l addresses both this group's level-code lists and cellLayoutsGroups,
                    // which relies on both splits producing chunks of equal size.
                    for (int l = 0; l < groupsAssemblyLevels[i].Count; l++)
                    {
                        var tempLCodes = new List<LevelCode>();
                        if (groupsAssemblyLevels[i][l] != null)
                        {
                            foreach (var levelcode in groupsAssemblyLevels[i][l])
                            {
                                foreach (var cellLayout in cellLayoutsGroups[l])
                                {
                                    var lCodeWithCellLayout = new LevelCode(levelcode, cellLayout);
                                    tempLCodes.Add(lCodeWithCellLayout);
                                }
                            }
                        }
                        // An empty list is still added for a null entry to keep positions aligned.
                        assLevScopes.Add(tempLCodes);
                    }

                    var approximateArea = new ApproximateArea(assLevScopes, aptAreasDb);
                    var selection = new SelectionUnitMix(approximateArea.LevelCodesWithArea, unitMixDB.UnitMix, groupsHBlocks[i].Select(h => h.TotalFloors).ToList(), coef: 100);
                    ResUnitMix += selection.ResultUnitMix;
                    // Results are appended group by group, so levelCodes index i matches HBlocks
                    // index i in importance order.
                    levelCodes.AddRange(selection.ResultLevelCodes);
                }


                for (int i = 0; i < HBlocks.Count; i++)
                {
                    if (levelCodes[i] != null)
                    {
                        Util.CreateLevelFromLevelCode(HBlocks[i], levelCodes[i]);
                    }
                }
            }
            else
            {
                ResUnitMix.SortApartPercentageFromReqUnitMix(unitMixDB.UnitMix);
            }

            HBlocks = HBlocks.OrderBy(h => int.Parse(h.Properties["originalIndex"])).ToList();

        }
    }
}
