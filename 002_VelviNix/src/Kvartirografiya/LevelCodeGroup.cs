/*
 * Groups floor layouts by their apartment distribution and works out the stair-lift core step
 * count for a block. Each constructor turns every input into a Kvartirografiya measured against
 * the required one, and collects inputs with equal distributions under one key. GetLLUStep picks
 * the first configuration that matches the block type and floor count, and returns the number of
 * top horizontal steps of that configuration's apartment code.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    public class LevelCodesGroup
    {
        public int TotalFloors { get; set; }
        public Dictionary<Kvartirografiya, List<LevelCode>> DictKvart { get; set; }
        public Dictionary<Kvartirografiya, List<Level>> DictKvartLevel { get; set; }

        public LevelCodesGroup(List<LevelCode> lvlCodes, int totalFloors, Kvartirografiya requiredKvartirografiya)
        {
            this.TotalFloors = totalFloors;
            // Keys are compared with KvartiorgrafiyaComparer, so distributions it treats as equal
            // share one list, and each list keeps the order of lvlCodes. This constructor sets
            // only DictKvart, so DictKvartLevel stays null.
            var singleFloorStructure = new Dictionary<Kvartirografiya, List<LevelCode>>(new KvartiorgrafiyaComparer());

            // Создаем распределения квартир на 1 этаже
            foreach (var level in lvlCodes)
            {
                var kvart = new Kvartirografiya(level, requiredKvartirografiya);
                if (!singleFloorStructure.ContainsKey(kvart))
                {
                    singleFloorStructure.Add(kvart, new List<LevelCode>());
                }
                singleFloorStructure[kvart].Add(level);
            }

            this.DictKvart = singleFloorStructure;
        }

        /// <summary>
        /// Same grouping as the constructor above, but for Level objects, and it fills only
        /// DictKvartLevel.
        /// </summary>
        public LevelCodesGroup(List<Level> lvlCodes, int totalFloors, Kvartirografiya requiredKvartirografiya)
        {
            this.TotalFloors = totalFloors;
            var singleFloorStructure = new Dictionary<Kvartirografiya, List<Level>>(new KvartiorgrafiyaComparer());

            // Создаем распределения квартир на 1 этаже
            for (int i = 0; i < lvlCodes.Count; i++)
            {
                var kvart = new Kvartirografiya(lvlCodes[i], requiredKvartirografiya);
                if (!singleFloorStructure.ContainsKey(kvart))
                {
                    singleFloorStructure.Add(kvart, new List<Level>());
                }
                singleFloorStructure[kvart].Add(lvlCodes[i]);
            }

            this.DictKvartLevel = singleFloorStructure;
        }
    }

    public class LLUConfiguration
    {
        public string AptCode { get; set; }

        public HBlockType HBlockType { get; set; }

        public int FromFloors { get; set; }

        public int ToFloors { get; set; }

        public static int GetLLUStep(HBlock hb, List<LLUConfiguration> lluConfigurations)
        {
            // The lower bound is exclusive and the upper bound inclusive: FromFloors 9 and
            // ToFloors 17 match blocks with 10 to 17 floors. When several configurations match,
            // the first in list order wins.
            var lluConfiguration = lluConfigurations.Where(l => l.HBlockType == hb.HBlockType
                 && l.FromFloors < hb.TotalFloors
                 && !(hb.TotalFloors > l.ToFloors)).FirstOrDefault();

            if (lluConfiguration == null)
            {
                // With no matching configuration, the step count falls back to 2.
                return 2;
            }

            var aptSteps = new AptContainer(lluConfiguration.AptCode).HorizontalStepsDic[HorizontalSizeAnchor.Top];
            return aptSteps.Count();
        }
    }
}
