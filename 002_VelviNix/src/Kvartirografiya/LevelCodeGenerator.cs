using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Класс отвечает за генерацию структуры уровней. На данный момент не учитывается пересечение структур с рамками квартир.
    /// </summary>
    public class LevelCodeGenerator
    {
        public List<List<string>> LevelCodes { get; set; }

        public int[] Percentage { get; set; }

        public List<string> Exceptions { get; set; }

        /// <summary>
        /// Hblocks are matched to lluSteps by index, so lluSteps needs at least as many entries as
        /// hblocks. Any hblock that fails validation or has no combinations adds null, so LevelCodes
        /// indices match hblock indices.
        /// </summary>
        public LevelCodeGenerator(List<HBlock> hblocks, List<int> lluSteps, int[] aptTopologyRequired, List<string> aptCodes)
        {
            Exceptions = new List<string>();
            Percentage = new int[5];
            LevelCodes = new List<List<string>>();
            // This holds running totals across the sections already processed. Each section's
            // choice is scored against the accumulated mix, which makes the result depend on
            // hblock order.
            var totalApts = new int[5] { 0, 0, 0, 0, 0 };
            for (var i = 0; i < hblocks.Count; i++)
            {
                var hblock = hblocks[i];

                if (hblock == null || hblock.Windows == null || !hblock.Windows.Any())
                {
                    this.Exceptions.Add("Hblock " + hblock?.Id + " = null или в нем нет окон");
                    LevelCodes.Add(null);
                    continue;
                }
                else if (hblock.HBlockType == HBlockType.Corner)
                {
                    // A corner step must read like "7x5L" or "7x5R". The trailing letter later
                    // decides whether the apartment cells get flipped.
                    if (!Regex.IsMatch(hblocks[i].Size, "^\\d+x\\d+[LR]$"))
                    {
                        Exceptions.Add($"Неправильный формат шага {hblock.Size} для типа {hblock.HBlockType}");
                        LevelCodes.Add(null);
                        continue;
                    }
                }
                else if (hblock.HBlockType == HBlockType.Tower)
                {
                    // A tower step must read like "6x6T".
                    if (!Regex.IsMatch(hblocks[i].Size, "^\\d+x\\d+T$"))
                    {
                        Exceptions.Add($"Неправильный формат шага {hblock.Size} для типа {hblock.HBlockType}");
                        LevelCodes.Add(null);
                        continue;
                    }
                }
                else
                {
                    // Any other section type expects a bare step count such as "8", which
                    // GetRegularCombinations later converts to an integer.
                    if (!Regex.IsMatch(hblocks[i].Size, "^\\d+$"))
                    {
                        Exceptions.Add($"Неправильный формат шага {hblock.Size} для типа {hblock.HBlockType}");
                        LevelCodes.Add(null);
                        continue;
                    }
                }

                var insolChecks = hblock.Windows.Select(w => w.Insol).ToList();
                var fc = new FlatCombiner(hblock.Size, lluSteps[i], hblock.HBlockType, insolChecks, false, aptCodes);

                if (!fc.SuccessfulCombinationsOfFlatContainers.Any())
                {
                    Exceptions.Add("Нет комбинаций квартир для секции " + hblock.Id);
                    LevelCodes.Add(null);
                    continue;
                }

                var minDiff = int.MaxValue;
                var minArray = new int[5];
                var minFcc = new List<List<FlatContainer>>();

                foreach (var key in fc.SuccessfulCombinationsOfFlatContainers.Keys)
                {
                    // Each key is a comma-separated list of apartment counts on a single floor for
                    // each type, for example "1,2,1,0,0". The later Zip against five-element
                    // arrays ignores anything past the shorter length.
                    var levelApts = key.Split(',').Select(v => Convert.ToInt32(v)).ToArray();
                    var currenApts = CalculateTotalHblockAptTypology(hblock, levelApts);
                    var resApts = totalApts.Zip(currenApts, (t, c) => t + c).ToArray();
                    var currentPercentage = CalculatePercentage(resApts);
                    var diff = CalculateDifference(aptTopologyRequired, currentPercentage);

                    // The comparison is strict, so when diffs tie the first key in dictionary
                    // enumeration order wins.
                    if (diff < minDiff)
                    {
                        minDiff = diff;
                        minArray = resApts;
                        minFcc = fc.SuccessfulCombinationsOfFlatContainers[key];
                    }
                }

                // Only the winning combination's counts are carried forward, so later sections are
                // scored against it.
                totalApts = minArray;
                var levelCodeList = minFcc.Select(c => CreateLevelCodeString(hblock, c)).ToList();

                LevelCodes.Add(levelCodeList);
            }
            Percentage = CalculatePercentage(totalApts);
        }

        /// <summary>
        /// Формирует строку в формате {тип_секции}_{шаг}:id1,id2,id3,(...)idN.
        /// </summary>
        /// <param name="hblock">Секция, в которой формируется строка</param>
        /// <param name="flats">Квартиры для 'выкладки' в секции hblock</param>
        /// <returns>Строка в формате {тип_секции}_{шаг}:id1,id2,id3,(...)idN</returns>
        private static string CreateLevelCodeString(HBlock hblock, List<FlatContainer> flats)
        {
            // Right-handed corners are stored as mirrored left-handed ones. Each cell set is
            // flipped and re-encoded as room count plus simple id.
            if (hblock.HBlockType == HBlockType.Corner && hblock.Size.Contains("R"))
            {
                List<CellsContainer> lcc = new List<CellsContainer>();
                for (int i = 0; i < flats.Count; i++)
                {
                    var identity = new CellsContainer(flats[i].Id);
                    identity.Flip();
                    lcc.Add(identity);
                }

                return $"{hblock.HBlockType}_{hblock.Size}:{String.Join(",", lcc.Select(cont => cont.GetNumberOfRooms().ToString() + cont.GetSimpleId()))}";
            }

            return $"{hblock.HBlockType}_{hblock.Size}:{String.Join(",", flats.Select(cont => cont.Id))}";
        }

        /// <summary>
        /// Считает разницу плана в квартирах.
        /// </summary>
        /// <param name="aptTopologyRequired">Текущее необходимое распределение квартир.</param>
        /// <param name="currentPercentage">Фактическое распределение квартир ({min}-{max}).</param>
        /// <returns>Сумма отклонений фактического распределения от необходимого.</returns>
        private static int CalculateDifference(int[] aptTopologyRequired, int[] currentPercentage)
        {
            // This is the sum of absolute percentage-point gaps. For example, required
            // {20,30,30,20,0} against actual {25,25,30,20,0} gives 5+5 = 10.
            return aptTopologyRequired.Zip(currentPercentage, (r, c) => Math.Abs(r - c)).Sum();
        }

        /// <summary>
        /// Считает сумму квартир в секции
        /// </summary>
        /// <param name="hblock">Секция</param>
        /// <param name="levelAptTypology">Текущее распределение квартир на одном этаже.</param>
        /// <returns>Распределение квартир в одной секции.</returns>
        private static int[] CalculateTotalHblockAptTypology(HBlock hblock, int[] levelAptTypology)
        {
            int numberOfStories;
            if (hblock == null)
            {
                return null;
            }
            if (hblock.Levels != null && hblock.Levels.Any())
            {
                // Only residential levels count. A section whose level list has no residential
                // levels contributes zero apartments.
                numberOfStories = hblock.Levels.Where(l => l.LvlType == LevelType.Residential).Count();
            }
            else
            {
                // Without a level list, one floor is treated as non-residential. For example,
                // TotalFloors 17 gives 16 apartment floors.
                numberOfStories = hblock.TotalFloors - 1;
            }
            return levelAptTypology.Select(i => i * numberOfStories).ToArray();
        }

        /// <summary>
        /// Считает проценты распределения разных типов квартир в виде [0]-[1]-[2]-[3]-[4]
        /// </summary>
        /// <param name="totalAptTypology">Распределение квартир в секции</param>
        /// <returns>
        /// Фактическое распределение квартир ({min}-{max}).
        /// </returns>
        private static int[] CalculatePercentage(int[] totalAptTypology)
        {
            var totalFlats = totalAptTypology.Sum();
            // Returning all zeros avoids dividing by zero when there are no apartments.
            if (totalFlats == 0)
            {
                return new int[totalAptTypology.Length];
            }
            // Each share is rounded on its own, so the results may not add up to exactly 100. For
            // example, {1,1,1} gives {33,33,33}.
            return totalAptTypology.Select(i => (int)Math.Round(i * 100.0 / totalFlats)).ToArray();
        }
    }
}
