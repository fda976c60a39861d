/*
 * Computes a keyed table of technical and economic figures for a set of HBlocks: footprint, floor
 * and sellable areas per level type, population and social-infrastructure needs, stair and lift
 * counts, maximum height, facade area and a facade ratio. The constructor calls the helpers in a
 * fixed sequence, and each helper appends entries to the shared Properties dictionary. The
 * constructor then reorders those entries by position and inserts summary rows. Sellable area is
 * floor area times a coefficient read from the settings under the level type name, and a block can
 * override it with its own K_<type> property. Later entries read earlier ones, so the call order
 * matters.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using VelviNix.Kvartirografiya;

namespace VelviNix
{
    public class TepCalculator
    {
        /// <summary>
        /// Insertion order is the output order. The constructor finishes by replacing this
        /// dictionary with one rebuilt in the reordered sequence.
        /// </summary>
        public Dictionary<string, double> Properties { get; set; }
        /// <summary>
        /// Requires a non-empty hBlocks, since the Max over TotalFloors throws on an empty sequence. The
        /// settings must hold the three per-thousand norms, the sqm-per-person norm and the average
        /// flat area, or the indexer throws.
        /// </summary>
        public TepCalculator(List<HBlock> hBlocks, Dictionary<string, string> tepSettings)
        {
            Properties = new Dictionary<string, double>();
            // Footprint adds one FloorArea per block, whatever the level count, and divides by
            // 10000; blocks of 1200 and 800 give 0.2.
            var sumfloor = hBlocks.Select(h => h.FloorArea).Sum();
            Properties.Add("Площадь пятна застройки", sumfloor / 10000);
            CalculateArea("Суммарная поэтажная площадь квартир", "Продаваемая площадь квартир", LevelType.Residential, hBlocks, tepSettings);
            CalculateRetailArea(hBlocks, tepSettings);
            CalculateArea("Суммарная поэтажная площадь апартаментов", "Продаваемая площадь апартаментов", LevelType.Apartment, hBlocks, tepSettings);
            CalculateArea("Суммарная поэтажная площадь офисов", "Продаваемая площадь офисов", LevelType.Office, hBlocks, tepSettings);
            CalculateArea("Площадь техэтажей", LevelType.Technical, hBlocks, tepSettings);
            CalculateArea("Площадь паркинга", LevelType.Parking, hBlocks, tepSettings);
            // Population divides sellable flat area by the area-per-person norm: 3750 / 30 = 125
            // people. With a norm of 60 places per thousand, the ДОО row becomes 125 / 1000 * 60 =
            // 7.5.
            double population = (Properties["Продаваемая площадь квартир"]) / Convert.ToDouble(tepSettings["Жилищная обесп-ть (кв.м/чел)"]);
            Properties.Add("Планируемое население", population);
            Properties.Add("Потребность в местах ДОО", population / 1000 * Convert.ToDouble(tepSettings["Кол-во детей в ДОО (мест/тыс.чел)"]));
            Properties.Add("Потребность в местах ОО", population / 1000 * Convert.ToDouble(tepSettings["Кол-во детей в ОО (мест/тыс.чел)"]));
            Properties.Add("Потребность в амбулаторно-поликлинической сети", population / 1000 * Convert.ToDouble(tepSettings["Обесп-ть поликлинками (пос/тыс.чел)"]));
            // Flat count divides the total floor area of residential levels, not the sellable
            // area, by the average flat area, and the result is not rounded.
            Properties.Add("Количество квартир", Properties["Суммарная поэтажная площадь квартир"] / Convert.ToDouble(tepSettings["Средняя площадь квартиры (кв.м)"]));
            // One stair is counted for each block that has at least one residential or apartment
            // level, whatever its height.
            var elevatorStairs = hBlocks.Where(h => h.Levels.Any(l => l.LvlType == LevelType.Residential || l.LvlType == LevelType.Apartment)).Count();
            Properties.Add("Количество лестниц", elevatorStairs);
            CalculateLiftCount("Количество лифтов", hBlocks);
            Properties.Add("Максимальная этажность", hBlocks.Select(h => h.TotalFloors).Max());
            Properties.Add("Площадь фасадов", CalculateFacadeArea(hBlocks));
            Properties.Add("Коэффициент фасадов", CalculateFacadeRatio());

            // The index arithmetic below assumes ToList yields entries in the order they were
            // added. Index 0 is the footprint, 1 to 14 are seven total/sellable pairs (flats,
            // built-in, attached and detached retail, retail sum, apartments, offices), and 15 and
            // 16 are technical floors and parking.
            var list = Properties.ToList();
            var list2 = new List<KeyValuePair<string, double>>();
            list2.AddRange(list);
            // Moves the seven totals at odd indices 1 to 13 into positions 1 to 7; for example i =
            // 2 puts list[3], the built-in retail total, at 2.
            for(int i = 1; i < 8; i++)
            {
                list2[i] = list[i * 2 - 1];
            }
            // Moves the seven sellable values at even indices 2 to 14 into positions 8 to 14.
            // Entries from 15 on keep their places.
            for (int i = 1; i < 8; i++)
            {
                list2[i + 7] = list[i * 2];
            }
            // Inserting at 1 puts the flats-plus-retail total first among the totals, which pushes
            // the totals to 2–8 and the sellable values to 9–15.
            list2.Insert(1, new KeyValuePair<string, double>("Общая суммарная площадь жилья", Properties["Суммарная поэтажная площадь квартир"] + Properties["Суммарная поэтажная площадь ритейла"]));
            // Index 9 is now the first sellable position, so this sum leads the sellable group,
            // which shifts to 10–16.
            list2.Insert(9, new KeyValuePair<string, double>("Общая продаваемая площадь жилья", Properties["Продаваемая площадь квартир"] + Properties["Продаваемая площадь ритейла"]));

            // After the two inserts, technical floors and parking sit at 17 and 18, so index 19
            // places this row right after parking and before population.
            list2.Insert(19, new KeyValuePair<string, double>("Продаваемая площадь жилого типового этажа", CalculateTypeArea(hBlocks, tepSettings)));
            Properties = list2.ToDictionary(pair => pair.Key, pair => pair.Value);
        }
        /// <summary>
        /// Adds one FloorArea per block that has any residential level, times that block's
        /// residential coefficient, however many such levels it has. A block of 800 with
        /// coefficient 0.7 adds 560 whether it has 5 or 20 residential levels. Returns 0 when the
        /// settings lack the Residential key.
        /// </summary>
        private double CalculateTypeArea(List<HBlock> hBlocks, Dictionary<string, string> tepSettings)
        {
            var levelType = LevelType.Residential;
            if (!tepSettings.ContainsKey(levelType.ToString()))
            {
                return 0;
            }
            double sum = 0;
            foreach (var h in hBlocks)
            {
                if (h.Levels.Where(l => l.LvlType == levelType).Count() > 0)
                {
                    double k = Convert.ToDouble(tepSettings[levelType.ToString()]);
                    var key = $@"K_{levelType.ToString()}";
                    if (h.Properties.ContainsKey(key))
                    {
                        k = Convert.ToDouble(h.Properties[key]);
                    }
                    sum += h.FloorArea * k;
                }
            }
            return sum;
        }
        /// <summary>
        /// Adds the total floor area and the sellable area of one level type as two entries. A
        /// block contributes its FloorArea once per matching level: 10 residential levels of 500
        /// give 5000 total and, with coefficient 0.75, 3750 sellable. Without the type's setting,
        /// both entries are still added as 0, so the entry positions do not change.
        /// </summary>
        private void CalculateArea(string key1, string key2, LevelType levelType, IEnumerable<HBlock> hBlocks, Dictionary<string, string> tepSettings)
        {
            if (!tepSettings.ContainsKey(levelType.ToString()))
            {
                Properties.Add(key1, 0);
                Properties.Add(key2, 0);
                return;
            }
            double sum1 = 0;
            double sum2 = 0;
            foreach (var h in hBlocks)
            {
                double a1 = h.Levels.Where(l => l.LvlType == levelType).Count() * h.FloorArea;
                if (a1 != 0)
                {
                    double k = Convert.ToDouble(tepSettings[levelType.ToString()]);
                    string key = $@"K_{levelType.ToString()}";
                    sum1 += a1;
                    // A block's own K_ value replaces the settings coefficient for that block
                    // only.
                    if (h.Properties.ContainsKey(key))
                    {
                        k = Convert.ToDouble(h.Properties[key]);
                    }
                    sum2 += a1 * k;
                }
            }
            Properties.Add(key1, sum1);
            Properties.Add(key2, sum2);
        }
        /// <summary>
        /// Adds only the total floor area for a type that has no sellable share. The setting's
        /// presence is checked, but its value is not read here.
        /// </summary>
        private void CalculateArea(string key1, LevelType levelType, IEnumerable<HBlock> hBlocks, Dictionary<string, string> tepSettings)
        {
            if (!tepSettings.ContainsKey(levelType.ToString()))
            {
                Properties.Add(key1, 0);
                return;
            }
            var area = hBlocks.Select(h => h.Levels.Where(l => l.LvlType == levelType).Count() * h.FloorArea).Sum();
            Properties.Add(key1, area);
        }
        /// <summary>
        /// Splits retail floor area by each block's RetailType into built-in, attached and detached
        /// sums, each with a sellable counterpart. The overall retail totals are added last, as the
        /// final two of its eight entries.
        /// </summary>
        private void CalculateRetailArea(IEnumerable<HBlock> hBlocks, Dictionary<string, string> tepSettings)
        {
            LevelType levelType = LevelType.Retail;
            string key1 = "Суммарная поэтажная площадь ритейла";
            string key2 = "Продаваемая площадь ритейла";
            // Without a retail setting all eight keys are still recorded as 0, in the same order,
            // since the reordering in the constructor depends on it.
            if (!tepSettings.ContainsKey(levelType.ToString()))
            {
                Properties.Add("Суммарная поэтажная площадь встроенного ритейла", 0);
                Properties.Add("Продаваемая площадь встроенного ритейла", 0);
                Properties.Add("Суммарная поэтажная площадь пристроенного ритейла", 0);
                Properties.Add("Продаваемая площадь пристроенного ритейла", 0);
                Properties.Add("Суммарная поэтажная площадь отдельностоящего ритейла", 0);
                Properties.Add("Продаваемая площадь отдельностоящего ритейла", 0);
                Properties.Add(key1, 0);
                Properties.Add(key2, 0);
                return;
            }
            double sumBuildIn = 0;
            double sumBuildInSold = 0;
            double sumBuildOut = 0;
            double sumBuildOutSold = 0;
            double sumSeparate = 0;
            double sumSeparateSold = 0;
            foreach (var h in hBlocks)
            {
                var c = h.Levels.Where(l => l.LvlType == levelType).Count();
                if (c != 0)
                {
                    double k = Convert.ToDouble(tepSettings[levelType.ToString()]);
                    string key = $@"K_{levelType.ToString()}";
                    if (h.Properties.ContainsKey(key))
                    {
                        k = Convert.ToDouble(h.Properties[key]);
                    }
                    // A block without RetailType counts as built-in. A value that matches none of
                    // the three strings leaves the block out of every retail sum.
                    var s = "Встроенный";
                    if (h.Properties.ContainsKey("RetailType"))
                    {
                        s = h.Properties["RetailType"];
                    }
                    if (s == "Встроенный")
                    {
                        double s1 = h.FloorArea * c;
                        sumBuildIn += s1;
                        sumBuildInSold += s1 * k;
                    }
                    else if (s == "Пристроенный")
                    {
                        double s1 = h.FloorArea * c;
                        sumBuildOut += s1;
                        sumBuildOutSold += s1 * k;
                    }
                    else if (s == "Отдельностоящий")
                    {
                        double s1 = h.FloorArea * c;
                        sumSeparate += s1;
                        sumSeparateSold += s1 * k;
                    }
                }
            }
            Properties.Add("Суммарная поэтажная площадь встроенного ритейла", sumBuildIn);
            Properties.Add("Продаваемая площадь встроенного ритейла", sumBuildInSold);

            Properties.Add("Суммарная поэтажная площадь пристроенного ритейла", sumBuildOut);
            Properties.Add("Продаваемая площадь пристроенного ритейла", sumBuildOutSold);

            Properties.Add("Суммарная поэтажная площадь отдельностоящего ритейла", sumSeparate);
            Properties.Add("Продаваемая площадь отдельностоящего ритейла", sumSeparateSold);
            Properties.Add(key1, sumBuildIn + sumBuildOut + sumSeparate);
            Properties.Add(key2, sumBuildInSold + sumBuildOutSold + sumSeparateSold);
        }

        /// <summary>
        /// Sets the lift count per block from its floor count: under 10 gives 1, 10 to 19 gives 2,
        /// and 20 or more gives 3. Blocks of 9, 12 and 25 floors give 6 in total.
        /// </summary>
        private void CalculateLiftCount(string key, IEnumerable<HBlock> hBlocks)
        {
            int liftCount = 0;
            foreach (var block in hBlocks)
            {
                if (block.TotalFloors < 10)
                {
                    liftCount++;
                }
                else if (block.TotalFloors < 20)
                {
                    liftCount += 2;
                }
                else
                {
                    liftCount += 3;
                }
            }
            Properties.Add(key, liftCount);
        }

        /// <summary>
        /// Sums wall area level by level for residential and apartment blocks, adding a parapet
        /// band when the block gives a parapet height.
        /// </summary>
        private double CalculateFacadeArea(IEnumerable<HBlock> hBlocks)
        {
            double area = 0;
            var buildings = Util.GetMeshes(hBlocks);
            foreach (var h in hBlocks)
            {
                string bt = null;
                h.Properties?.TryGetValue("typeSection", out bt);
                // Blocks with no typeSection are included. A typeSection other than Apartment or
                // Residential skips the block.
                if (!string.IsNullOrEmpty(bt) && bt != LevelType.Apartment.ToString() && bt != LevelType.Residential.ToString())
                {
                    continue;
                }
                var boundary = h.Boundary;
                double z = 0;
                // The parapet is added to this new list, so the block's own Levels list is not
                // changed.
                var levels = h.Levels.Select(l => new Level(l)).ToList();
                string ps = null;
                h.Properties?.TryGetValue("ParapetHeight", out ps);
                if(!string.IsNullOrEmpty(ps))
                {
                    // ParapetHeight is parsed with double.Parse under the current culture, which
                    // throws if the text is not a number.
                    levels.Add(new Level("parapet", Plane.WorldXY, double.Parse(ps)));
                }
                foreach (var level in levels)
                {
                    // z rises before use, so each boundary copy sits at the top of its level. z
                    // only moves the curves; it does not change the area added.
                    z += level.Height;
                    var matrix = Transform.Translation(new Vector3d(0, 0, z));
                    var curveUp = boundary.DuplicateCurve();
                    curveUp.Transform(matrix);
                    var curveLines = new List<Curve>();
                    // The boundary is offset 1000 outward and inward with mitred corners and butt
                    // ends, taking the first curve each offset returns. The longer of the two
                    // results supplies the segments to match.
                    curveLines.Add(ClipperTools.Offset(curveUp, 1000, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etOpenButt)[0]);
                    curveLines.Add(ClipperTools.Offset(curveUp, -1000, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etOpenButt)[0]);
                    var curveLine = curveLines.OrderBy(c => c.GetLength()).LastOrDefault();
                    foreach (var frontSideLine in curveLine.DuplicateSegments())
                    {
                        bool flag = true;
                        var pt = frontSideLine.PointAtNormalizedLength(0.5);
                        if (frontSideLine != null & flag)
                        {
                            // Each offset segment adds the length of the boundary segment whose
                            // midpoint is nearest its own, times the level height, divided by
                            // 1000000. A 20000-long side on a 3000-high level adds 60.
                            var c = curveUp.DuplicateSegments().OrderBy(c1 => c1.PointAtNormalizedLength(0.5).DistanceTo(pt)).FirstOrDefault();
                            area += c.GetLength() * level.Height / 1000000;
                        }
                    }
                }
            }
            return area;
        }
        /// <summary>
        /// Divides facade area by the sum of sellable flats, apartments and built-in retail,
        /// rounded to two decimals, so 5400 / 3600 gives 1.5. Any exception returns 0, but a zero
        /// denominator does not throw for doubles and gives Infinity or NaN instead.
        /// </summary>
        private double CalculateFacadeRatio()
        {
            try
            {
                return Math.Round(Properties["Площадь фасадов"] / (Properties["Продаваемая площадь квартир"] + Properties["Продаваемая площадь апартаментов"] + Properties["Продаваемая площадь встроенного ритейла"]), 2);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
