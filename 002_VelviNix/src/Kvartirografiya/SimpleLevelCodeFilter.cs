/*
 * Filters candidate level code strings in three stages that the constructor runs in this order:
 * dropping mirror duplicates, checking each apartment against stored area ranges and the required
 * mix, and collapsing strings that hold the same codes in a different order. Every rejected string
 * lands in MirrorsList or NotDBApts, with a reason in Warnings, and the survivors end up in
 * ResultFilterLvlCodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya {
    public class SimpleLevelCodeFilter {
        public List<string> ResultFilterLvlCodes { get; set; }
        public List<string> MirrorsList { get; set; }
        public List<string> WithoutMirrors { get; set; }
        public List<string> NotDBApts { get; set; }
        public List<string> BeforeSort { get; set; }
        public List<string> Warnings { get; set; }
        public Kvartirografiya RequiredKvartirografiya { get; set; }
        public List<string> LevelCodeStrings { get; set; }

        public SimpleLevelCodeFilter(List<string> levelCodeStrings, Kvartirografiya requiredKvartirografiya, string standartName) {

            this.LevelCodeStrings = levelCodeStrings;
            this.RequiredKvartirografiya = requiredKvartirografiya;
            this.WithoutMirrors = new List<string>();
            this.MirrorsList = new List<string>();
            this.BeforeSort = new List<string>();
            this.NotDBApts = new List<string>();
            this.Warnings = new List<string>();
            this.ResultFilterLvlCodes = new List<string>();
            RemoveMirrorString();
            CheckByTypeApt(standartName);
            SortByUnique();
        }
        /// <summary>
        /// Of a string and its mirror, whichever comes first in the input is kept; the later one
        /// goes to MirrorsList.
        /// </summary>
        private void RemoveMirrorString() {
            foreach (var str in this.LevelCodeStrings) {
                if (WithoutMirrors.Contains(MirrorLevelCodeString(str))) {
                    MirrorsList.Add(str);
                } else {
                    WithoutMirrors.Add(str);
                }
            }
        }

        private void CheckByTypeApt(string standartName) {
            // Loads all AreaRange records once and filters them in memory for each code.
            var listAreaRange = Data.MongoRepository<AreaRange, MongoDB.Bson.ObjectId>.Get();

            foreach (var strState in WithoutMirrors) {
                var hbType = strState.Split(':')[0].Split('_')[0];
                var strLcs = strState.Split(':')[1].Split(',');
                bool isContinue = true;
                foreach (var lc in strLcs) {
                    // Each code is one room-count digit followed by the apartment code; a first
                    // character that is not a digit makes int.Parse throw FormatException. Codes
                    // containing LLU skip all checks.
                    var romCount = int.Parse(lc[0].ToString());
                    var aptCode = lc.Substring(1);
                    if (!aptCode.Contains("LLU")) {
                        var inDb = listAreaRange.Where(abd => abd.AptCode == aptCode && abd.HBlockType == hbType && abd.Standard == standartName).FirstOrDefault();
                        if (inDb == null) {
                            Warnings.Add($"Не найдена квартира в базе данных размеров: {lc} - " + strState);
                            isContinue = false;
                            break;
                        }
						var aptPercents = RequiredKvartirografiya.AptPercentages.Where(a => (int)a.NumberOfRooms == romCount).ToList();
                        if (aptPercents.Count == 0) {
                            Warnings.Add($"Нет такойже комнатности в таблице квартирографии: {lc} - " + strState);
                            isContinue = false;
                            break;
                        }
                        // Takes the smallest required minimum area and the largest required
                        // maximum for this room count. The apartment is kept only if that span
                        // overlaps the stored range, so a stored 40 to 55 against a required 56 to
                        // 70 is rejected.
                        var min = aptPercents.Select(a => a.Size.MinArea).OrderBy(m => m).First();
                        var max = aptPercents.Select(a => a.Size.MaxArea).OrderBy(m => m).Last();
                        if (min >= inDb.MaxArea || max <= inDb.MinArea) {
                            Warnings.Add($"Нет подходящий площади для : {lc} (площадь из бд {Math.Round(inDb.MinArea)}-{Math.Round(inDb.MaxArea)}), (из таблицы {min}-{max}): " + strState);
                            isContinue = false;
                            break;
                        }
                    }
                }

                // A string passes only if none of its codes failed; the first failure ends its
                // loop after one warning.
                if (isContinue == true) {
                    BeforeSort.Add(strState);
                } else {
                    NotDBApts.Add(strState);
                }
            }
        }

        private void SortByUnique() {
            // With nothing left a warning is added, and the result just stays empty.
            if (BeforeSort.Count == 0) {
                Warnings.Add("Нет подходящих вариантов");
            }
            // The key is the sorted code list after the colon, so 1A,2B and 2B,1A fall into one
            // group and only the first is kept; the part before the colon is not in the key.
            var grouped = BeforeSort.GroupBy(str => string.Join(",", str.Split(':')[1].Split(',').OrderBy(c => c)));
            ResultFilterLvlCodes.AddRange(grouped.Select(g => g.First()));
        }

        /// <summary>
        /// Builds the mirrored code list of a Regular string. Leading CL codes have every L swapped
        /// for R. From the first CR code on, codes containing R have every R swapped for L. The
        /// output is those swapped codes, then the codes between, then the former CL codes, then
        /// the remaining codes, each group reversed. Any other string gets an empty list after the
        /// colon.
        /// </summary>
        private string MirrorLevelCodeString(string strLvlCode) {
            var toReturn = new List<string>();
            if (strLvlCode.Contains("Regular")) {
                var minrow = strLvlCode.Split(':')[1].Split(',').ToList();

                var first = minrow.TakeWhile(x => Regex.Match(x, "[A-Z]+").Value.StartsWith("CL")).Select(c => c.Replace('L', 'R')).Reverse().ToList();
                var med = minrow.SkipWhile(x => Regex.Match(x, "[A-Z]+").Value.StartsWith("CL")).ToList();

                var med1 = med.TakeWhile(x => !Regex.Match(x, "[A-Z]+").Value.Contains("CR")).Reverse().ToList();
                var med2 = med.SkipWhile(x => !Regex.Match(x, "[A-Z]+").Value.Contains("CR")).Where(x => Regex.Match(x, "[A-Z]+").Value.Contains("R")).Select(c => c.Replace('R', 'L')).Reverse().ToList();
                var med3 = med.SkipWhile(x => !Regex.Match(x, "[A-Z]+").Value.Contains("CR")).Where(x => !Regex.Match(x, "[A-Z]+").Value.Contains("R")).Reverse().ToList();

                toReturn.AddRange(med2);
                toReturn.AddRange(med1);
                toReturn.AddRange(first);
                toReturn.AddRange(med3);

            }
            return $"{strLvlCode.Split(':')[0]}:{string.Join(",", toReturn)}";
        }
    }
}
