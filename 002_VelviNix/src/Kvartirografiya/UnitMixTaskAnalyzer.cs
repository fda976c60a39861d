using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Driver;
using VelviNix.Data;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Класс реализующий функционал сопоставления площадей квартир
    /// из задания на квартирографию, с одной стороны, и площадей квартир
    /// из базы по типам секций, с другой стороны
    /// </summary>
    public class UnitMixTaskAnalyzer : IUnitMixTaskAnalyzer
    {
        public List<IAptAreasInHblocksAndTask> Result { get; set; }

        public UnitMixTaskAnalyzer(Kvartirografiya unitMix, List<string> aptCodes, string standardName)
        {
            var result = new List<IAptAreasInHblocksAndTask>();
            var dbAreaRanges = GetAptAreaRangesByStandard(standardName);
            var aptPercentages = unitMix.AptPercentages;

            foreach (var aptCode in aptCodes)
            {
                var flatContainer = new FlatContainer(aptCode);
                var roomCount = flatContainer.NumberOfRooms;
                var flatContainerToString = flatContainer.ToString();
                // Only codes whose room count appears in the task end up in Result.
                var task = GetAptAreaRangeFromTask(aptPercentages, roomCount);
                if (task != null)
                {
                    var areaRanges = GetAptAreaRangesFromDB(dbAreaRanges, flatContainerToString);
                    areaRanges.Task = task;
                    result.Add(areaRanges);
                }
            }

            Result = result;
        }

        /// <summary>
        /// Метод запрашивает базу в части площадей квартир
        /// Ищет по названию стандарта
        /// </summary>
        private static List<AreaRange> GetAptAreaRangesByStandard(string standardName)
        {
            FilterDefinitionBuilder<AreaRange> filterDefinitionBuilder = new FilterDefinitionBuilder<AreaRange>();
            FilterDefinition<AreaRange> filter = filterDefinitionBuilder.Eq(ar => ar.Standard, standardName);
            return MongoRepository<AreaRange, MongoDB.Bson.ObjectId>.Get(filter);
        }

        /// <summary>
        /// Метод фильтрует квартирограмму по кол-ву комнат, выбирает площади и возвращает диапазон
        /// для фильтрации по базе квартир
        /// </summary>
        /// <param name="aptPercentages"></param>
        /// <param name="roomCount"></param>
        private static AptAreaRange GetAptAreaRangeFromTask(List<AptPercentage> aptPercentages, int roomCount)
        {
            var roomPercentageGroup = aptPercentages.Where(percentage => (int) percentage.NumberOfRooms == roomCount);
            if (!roomPercentageGroup.Any())
            {
                return null;
            }

            // The range spans every size with this room count; for example, sizes 35–40 and 42–48
            // give 35–48.
            double minArea = roomPercentageGroup.Select(percentage => percentage.Size.MinArea).Min();
            double maxArea = roomPercentageGroup.Select(percentage => percentage.Size.MaxArea).Max();
            return new AptAreaRange(minArea, maxArea);
        }

        /// <summary>
        /// Метод фильтрует полученные данные БД по коду квартиры и собирает
        /// диапазоны площадей для различных типов секций
        /// </summary>
        private static AptAreasByHbTypeAndTask GetAptAreaRangesFromDB(List<AreaRange> dbAreaRanges, string fullAptCode)
        {
            string aptCode = CleanAptCodeRoomCount(fullAptCode);

            var hBlockTypeAreas = new Dictionary<HBlockType, AptAreaRange>();
            foreach (AreaRange areaRange in dbAreaRanges)
            {
                if (areaRange.AptCode == aptCode)
                {
                    var aptAreaRange = new AptAreaRange(areaRange.MinArea, areaRange.MaxArea);
                    // Enum.Parse throws when a stored type name is not a HBlockType member.
                    var hbType = (HBlockType) Enum.Parse(typeof(HBlockType), areaRange.HBlockType);
                    // If several records share a section type, the first one is kept.
                    if (!hBlockTypeAreas.ContainsKey(hbType))
                    {
                        hBlockTypeAreas.Add(hbType, aptAreaRange);
                    }
                }
            }

            return new AptAreasByHbTypeAndTask()
            {
                AptCode = fullAptCode,
                HBlockTypeAreas = hBlockTypeAreas
            };
        }

        /// <summary>
        /// Метод очищает код квартиры от количества комнат
        /// </summary>
        private static string CleanAptCodeRoomCount(string aptCode)
        {
            // Removes only one leading digit, so "2K" becomes "K", but "10K" becomes "0K".
            var regex = new Regex("^\\d{1}");
            return regex.Replace(aptCode, string.Empty);
        }
    }
}
