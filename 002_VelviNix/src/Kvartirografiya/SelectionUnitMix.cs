/*
 * Picks one level per floor group so that the summed apartment mix stays as close as it can to a
 * required mix. Groups are handled in order and greedily: each candidate mix is added to the
 * running total and scored with CalculateDifference, and the lowest score wins and joins the
 * total. The two constructors do the same work with level codes or with levels, and each fills
 * only its own result list plus ResultUnitMix.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya {
    public class SelectionUnitMix {
        public List<LevelCode> ResultLevelCodes { get; set; }
        public List<Level> ResultLevels { get; set; }
        public Kvartirografiya ResultUnitMix { get; set; }

        /// <summary>
        /// lvlCodesList must have at least totalFloors.Count entries. A null entry, or a group with
        /// no candidates, adds null so that result index k still lines up with floor group k.
        /// </summary>
        public SelectionUnitMix(List<List<LevelCode>> lvlCodesList, Kvartirografiya requiredUnitMix, List<int> totalFloors, int coef) {
            var lvlCodesListResult = new List<LevelCode>();
            var kvartResult = new Kvartirografiya() { AptPercentages = new List<AptPercentage>() };
            for (int k = 0; k < totalFloors.Count; k++) {
                if (lvlCodesList[k] != null) {
                    var lvlGroup = new LevelCodesGroup(lvlCodesList[k], totalFloors[k], requiredUnitMix);
                    var dictKeys = lvlGroup.DictKvart.Keys.ToList();

                    // Writes the score onto each candidate key, so the keys keep the Difference
                    // from this pass.
                    for (int i = 0; i < dictKeys.Count; i++) {
                        var cKvartR = new Kvartirografiya(dictKeys[i]) {};
                        cKvartR += kvartResult;
                        cKvartR.CalculateDifference(requiredUnitMix, coef);
                        dictKeys[i].Difference = cKvartR.Difference;
                    }

                    // OrderBy is stable, so on a tie the earliest key in the list wins; the first
                    // level stored under that key is taken.
                    var selectedKv = dictKeys.OrderBy(kv => kv.Difference).FirstOrDefault();

                    if (selectedKv == null) {
                        lvlCodesListResult.Add(null);
                    } else {
                        lvlCodesListResult.Add(lvlGroup.DictKvart[selectedKv][0]);
                        kvartResult += selectedKv;
                    }
                } else {
                    lvlCodesListResult.Add(null);
                }
            }
            // Reorders the summed percentages to follow the required mix once all groups are
            // placed.
            kvartResult.SortApartPercentageFromReqUnitMix(requiredUnitMix);
            this.ResultLevelCodes = lvlCodesListResult;
            this.ResultUnitMix = kvartResult;
        }

        public SelectionUnitMix(List<List<Level>> lvlCodesList, Kvartirografiya requiredUnitMix, List<int> totalFloors, int coef) {
            var lvlCodesListResult = new List<Level>();
            var kvartResult = new Kvartirografiya() { AptPercentages = new List<AptPercentage>() };
            for (int k = 0; k < totalFloors.Count; k++) {
                // Here an empty list, not a null one, marks a group with no candidates.
                if (lvlCodesList[k].Count != 0) {
                    var lvlGroup = new LevelCodesGroup(lvlCodesList[k], totalFloors[k], requiredUnitMix);
                    var dictKeys = lvlGroup.DictKvartLevel.Keys.ToList();

                    for (int i = 0; i < dictKeys.Count; i++) {
                        var cKvartR = new Kvartirografiya(dictKeys[i]) { };
                        cKvartR += kvartResult;
                        cKvartR.CalculateDifference(requiredUnitMix, coef);
                        dictKeys[i].Difference = cKvartR.Difference;
                    }

                    var selectedKv = dictKeys.OrderBy(kv => kv.Difference).FirstOrDefault();

                    if (selectedKv == null) {
                        lvlCodesListResult.Add(null);
                    } else {
                        lvlCodesListResult.Add(lvlGroup.DictKvartLevel[selectedKv][0]);
                        kvartResult += selectedKv;
                    }
                } else {
                    lvlCodesListResult.Add(null);
                }
            }

            kvartResult.SortApartPercentageFromReqUnitMix(requiredUnitMix);
            this.ResultLevels = lvlCodesListResult;
            this.ResultUnitMix = kvartResult;
        }
    }
}
