using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Класс ответственен за создание возможных комбинаций расположения квартир для заданной структуры и хблока.
    /// </summary>
    public class LevelCodesCombinator
    {
        private double _aboveCorridorWidth;
        private double _corridorWidth;
        private double _belowCorridorWidth;

        public double IncrementStep { get; set; }
        public double IncrementDepth { get; set; }
        public List<double> PossibleHorisontalSteps { get; private set; }
        public List<double> PossibleVerticalSteps { get; private set; }

        private readonly List<string> bottomApts = new List<string>
        {
            ApartmentLocation.MD.ToString(),
            ApartmentLocation.CL.ToString(),
            ApartmentLocation.CR.ToString(),
            ApartmentLocation.BR.ToString(),
            ApartmentLocation.BL.ToString(),
        };

        private readonly List<string> topApts = new List<string>
        {
            ApartmentLocation.MU.ToString(),
            ApartmentLocation.CL.ToString(),
            ApartmentLocation.CR.ToString(),
            ApartmentLocation.TR.ToString(),
            ApartmentLocation.TL.ToString(),
            ApartmentLocation.LLU.ToString(),
        };

        /// <summary>
        /// This constructor sets only the increment fields, so the horizontal step list and
        /// corridor widths stay unset.
        /// </summary>
        public LevelCodesCombinator(double step, double maxStep)
        {
            this.IncrementStep = step;
            this.IncrementDepth = maxStep;
        }

        /// <summary>
        /// This constructor sets only the regular-section fields, so IncrementStep stays 0.
        /// </summary>
        public LevelCodesCombinator(List<double> possibleHorisontalSteps, double aboveCorridorWidth, double corridorWidth, double belowCorridorWidth)
        {
            this.PossibleHorisontalSteps = possibleHorisontalSteps;

            this._aboveCorridorWidth = aboveCorridorWidth;
            this._corridorWidth = corridorWidth;
            this._belowCorridorWidth = belowCorridorWidth;
        }

        public LevelCodesCombinator()
        {
        }

        /// <summary>
        /// Находит возможные комбинации
        /// </summary>
        public List<LevelCode> FindCombinations(HBlock hblock, string levelCodeString)
        {
            var levelCode = new LevelCode(levelCodeString);
            // The default core width is 6400 + 800 = 7200 mm. It is used whenever the hblock gives
            // 0.
            double lluWidth = 6400.0 + 800.0;
            if (hblock.LluWidth != 0)
            {
                lluWidth = hblock.LluWidth;
            }
            else lluWidth = 6400.0 + 800.0;

            switch (hblock.HBlockType)
            {
                case HBlockType.Regular:
                    return GetRegularCombinations(hblock, levelCode);
                case HBlockType.Corner:
                    return GetCornerCombinations(hblock, levelCode, lluWidth);
                case HBlockType.Tower:
                    return GetTowerCombinations(hblock, levelCode, lluWidth);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Создает все возможные варианты расположения квартир для башни.
        /// </summary>
        /// <param name="hblock">Хблок</param>
        /// <param name="levelCode">Структура уровня</param>
        /// <returns>Все возможные варианты расположения квартир для башни в виде списка LevelCode</returns>
        private List<LevelCode> GetTowerCombinations(HBlock hblock, LevelCode levelCode, double lluWidth)
        {
            List<List<List<double>>> allSides = new List<List<List<double>>>();
            return GenerateAllPossibleLevelCodes(hblock, levelCode, allSides);
        }

        /// <summary>
        /// Создает все возможные варинты расположения квартир для угловой секции.
        /// </summary>
        /// <param name="hblock">Секция.</param>
        /// <param name="levelCode">Структура уровня</param>
        /// <param name="lluWidth">Ширина lluWidth</param>
        /// <returns>Список LevelCode.</returns>
        private List<LevelCode> GetCornerCombinations(HBlock hblock, LevelCode levelCode, double lluWidth)
        {
            var allSides = new List<List<List<double>>>();
            return this.GenerateAllPossibleLevelCodes(hblock, levelCode, allSides);
        }

        /// <summary>
        /// Создает все возможные варианты расположения квартир для секции (P/P1/P+).
        /// </summary>
        /// <param name="hblock">Секция</param>
        /// <param name="levelCode">Структура уровня</param>
        /// <param name="sideSteps">Все возможные конфигурации расположения квартир вдоль секции по 4 сторонам в виде
        /// List<верх,низ,левая_и_правая_ЛЛУ, внутренняя_сторона_ЛЛУ >.</param>
        /// <returns>Список LevelCode</returns>
        private List<LevelCode> GenerateAllPossibleLevelCodes(
            HBlock hblock,
            LevelCode levelCode,
            List<List<List<double>>> sideSteps)
        {
            // This expands the per-side alternatives into combinations. Index 0 of each
            // combination is read as the top side's horizontal steps.
            var combinedSideSteps = new Combinator<List<double>>(sideSteps);
            var allCombinations = combinedSideSteps.Combinations;

            var res = new List<LevelCode>();

            // Комбинации для каждой конфигурации расстановок шагов.
            for (int allCombinationsIdx = 0; allCombinationsIdx < allCombinations.Count; allCombinationsIdx++)
            {
                // Первый combination[0] - это верхняя сторона - горизонтальные шаги.
                var topStepsCombination = allCombinations[allCombinationsIdx][0];

                // Одна комбинация для всех этажей.
                var level = new LevelCode()
                {
                    CellLayout = new CellLayout(levelCode.CellLayout),
                    PlacedAptContainers = new List<PlacedAptContainer>()
                };

                // Одна комбинация для одного этажа.
                for (int placedAptIdx = 0; placedAptIdx < levelCode.PlacedAptContainers.Count; placedAptIdx++)
                {
                    var aptCode = new PlacedAptContainer(levelCode.PlacedAptContainers[placedAptIdx]);
                    switch (hblock.HBlockType)
                    {
                        case HBlockType.Regular:
                            // minX and maxX are the apartment's absolute column range. The steps
                            // for that range are taken from the top-side step sequence; for
                            // example, columns 2..4 take steps at indices 2, 3 and 4.
                            int minX = aptCode.AptContainer.CellsContainer.Cells.Min(c => c.Origin.X + aptCode.Origin.X);
                            int maxX = aptCode.AptContainer.CellsContainer.Cells.Max(c => c.Origin.X + aptCode.Origin.X);
                            List<double> currentHorizontalSteps = topStepsCombination.Skip(minX).Take(maxX - minX + 1).ToList();
                            aptCode.AptContainer.HorizontalSteps = currentHorizontalSteps;
                            aptCode.AptContainer.SetRegularVerticalSteps(_aboveCorridorWidth, _corridorWidth, _belowCorridorWidth);
                            break;
                        default:
                            break;
                    }

                    // A further copy is added, so a later change to aptCode does not affect the
                    // stored level.
                    level.PlacedAptContainers.Add(new PlacedAptContainer(aptCode));
                }

                level.GenerateLevelCoordinates();
                res.Add(level);
            }

            return res;
        }

        private static List<double> AddAptSteps(Queue<double> combinations, int numberOfSteps)
        {
            var aptSteps = new List<double>();
            for (int i = 0; i < numberOfSteps; i++)
            {
                // This throws if the queue holds fewer than numberOfSteps values. The dequeued
                // values are removed from the caller's queue.
                aptSteps.Add(combinations.Dequeue());
            }
            return aptSteps;
        }

        /// <summary>
        /// Создает все возможные комбинации расположения квартир вдоль секции по одной (верхней) стороне.
        /// </summary>
        /// <param name="hblock">HBlock</param>
        /// <param name="levelCode">LevelCode</param>
        private List<LevelCode> GetRegularCombinations(HBlock hblock, LevelCode levelCode)
        {
            var boundary = hblock.Boundary.DuplicateSegments();
            // длина самой длинной стороны секции, округлённая до десятых долей
            double length = Math.Round(boundary.OrderByDescending(s => s.GetLength()).First().GetLength() * 10) / 10;
            // Суммируем комбинации, которые нам подходят - ее должны поместиться в  length, так мы
            // фиксируем количество квартир и отбрасывем не влезающие в решение комбинации.
            var fittingCombinations = new Combinator<double>(Enumerable.Repeat(this.PossibleHorisontalSteps,
                Convert.ToInt32(hblock.Size)).ToList()).Combinations.Where(c => c.Sum() == length).ToList();

            var apartmentHorisontalSteps = new List<List<List<double>>>() { fittingCombinations };
            return GenerateAllPossibleLevelCodes(hblock, levelCode, apartmentHorisontalSteps);
        }

        /// <summary>
        /// Возвращает шаги между точек на нижней стороне.
        /// </summary>
        /// <param name="levelCode">LevelCode</param>
        /// <param name="bottomLength">Длина нижней стороны.</param>
        /// <returns>Шаги между точек на нижней стороне.</returns>
        private List<List<double>> GetBottomSteps(LevelCode levelCode, double bottomLength)
        {
            var bottomApts = levelCode
                .PlacedAptContainers
                .Where(ac => ac.AptContainer.CellsContainer.BottomWindowsCount > 0)
                .Where(ac => this.bottomApts.Contains(ac.AptContainer.CellsContainer.ApartmentLocation.ToString()))
                .ToList();

            // Each apartment's bottom window count sets how many steps it takes on the bottom
            // side.
            var bottomSteps = bottomApts.Select(ac => ac.AptContainer.CellsContainer.BottomWindowsCount).ToList();

            return GetSideLengthCombinations(bottomLength, bottomSteps);
        }

        private List<List<double>> GetAllTopSteps(LevelCode levelCode, double lluWidth, double length)
        {
            List<PlacedAptContainer> topApts = levelCode
                .PlacedAptContainers
                .Where(ac => ac.AptContainer.CellsContainer.TopWindowsCount > 0)
                .ToList();

            // The core is taken out before splitting the remaining length and put back at the same
            // index afterward. If no core is present the index is -1 and RemoveAt throws.
            var lluIndex = topApts.FindIndex(ac => ac.AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.LLU);
            topApts.RemoveAt(lluIndex);

            var topSteps = topApts.Select(ac => ac.AptContainer.CellsContainer.TopWindowsCount).ToList();

            // The apartments share whatever top length is left after the core. For example, 30000
            // - 7200 leaves 22800.
            var availableLength = length - lluWidth;
            var topcomb = this.GetSideLengthCombinations(availableLength, topSteps);

            for (int i = 0; i < topcomb.Count; i++)
            {
                topcomb[i].Insert(lluIndex, lluWidth);
            }
            return topcomb;
        }

        /// <summary>
        /// Создает все возможные комбинации для одной стороны апартаментов. 
        /// В одной комбинации - для одной стороны всех апартаментов.
        /// </summary>
        /// <param name="segmentLength">Длина стороны.</param>
        /// <param name="numSteps">Количество точек (размер шага), что соответствует числу комнат.</param>
        /// <returns>Все возможные комбинации для одной стороны апартаментов.</returns>
        private List<List<double>> GetSideLengthCombinations(double segmentLength, List<int> numSteps)
        {
            // округляем до десятых долей
            segmentLength = Math.Round(segmentLength * 10) / 10;

            if (segmentLength % this.IncrementStep != 0)
            {
                segmentLength -= segmentLength % this.IncrementStep;
            }
            // Общее число шагов.
            var totalSteps = numSteps.Sum();

            // Each step is 3300, 3600 or 3900, so there are 3^n candidate sequences, where n is
            // the total step count.
            var stepCombinator = new Combinator<double>(Enumerable.Repeat(new List<double> { 3300.0, 3600.0, 3900.0 }, totalSteps).ToList());

            return stepCombinator
                .Combinations
                .Where(c => c.Sum() == segmentLength)
                .ToList();
        }

        /// <summary>
        /// Создает поочередные шаги для каждого из апартаментов, учитывая конструктив/допуск для наиболее приближенного шага 
        /// (1-я дельта проверяется у всех - 2-я - переход ко 2-у апартаменту - проверка - 3-я - c 1-го - проверка).
        /// </summary>
        /// <param name="steps">Шаги уже сгенерированы, но не учитывают все допуски/конструктив. Только первую дельту. Тут вторая и т.д.</param>
        private List<List<double>> GenerateIncrList(List<double> steps)
        {
            var res = new List<List<double>>();
            foreach (var step in steps)
            {
                var oneAptSteps = new List<double>();
                // The list runs step-Depth up to step+Depth in IncrementStep increments. For
                // example, step 3600 with increment 300 and depth 600 gives 3000, 3300, 3600,
                // 3900, 4200. The first loop builds the values in descending order, and Reverse
                // puts them ascending.
                for (double g = -this.IncrementStep; g >= -this.IncrementDepth; g -= this.IncrementStep)
                {
                    oneAptSteps.Add(step + g);
                }
                oneAptSteps.Reverse();
                for (double g = 0; g <= this.IncrementDepth; g += this.IncrementStep)
                {
                    oneAptSteps.Add(step + g);
                }
                res.Add(oneAptSteps);
            }
            return res;
        }

        public static double CalculateAptArea(AptConfiguration conf, AptContainer aptCode, HBlock hblock)
        {
            string hBlockTopWidth1;
            hblock.Properties.TryGetValue("HBlockTopWidth1", out hBlockTopWidth1);

            string corridorWidth;
            hblock.Properties.TryGetValue("CorridorWidth", out corridorWidth);

            string towerSideFlatWidth;
            hblock.Properties.TryGetValue("TowerSideFlatWidth", out towerSideFlatWidth);

            // Missing or empty properties fall back to defaults in millimetres.
            if (string.IsNullOrEmpty(hBlockTopWidth1))
            {
                hBlockTopWidth1 = "6000";
            }

            if (string.IsNullOrEmpty(corridorWidth))
            {
                corridorWidth = "2000";
            }

            if (string.IsNullOrEmpty(towerSideFlatWidth))
            {
                towerSideFlatWidth = "6000";
            }

            // Each contour line size is an arithmetic expression over these names. The names are
            // replaced by plain text substitution in dictionary order, so a name that is a
            // substring of another (such as "llu" within a longer name) can corrupt the longer
            // one.
            var rules = new Dictionary<string, string>
            {
                { "step", hblock.StepsWidth.ToString(CultureInfo.InvariantCulture) },
                { "width", Util.GetHblockWidth(hblock).ToString(CultureInfo.InvariantCulture) },
                { "length", Util.GetHblockLength(hblock).ToString(CultureInfo.InvariantCulture) },
                { "topWidth", hBlockTopWidth1 },
                { "corridor", corridorWidth },
                { "llu", hblock.LluWidth.ToString(CultureInfo.InvariantCulture) },
                { "upLength", aptCode.TopLength.ToString(CultureInfo.InvariantCulture) },
                { "downLength", aptCode.BottomLength.ToString(CultureInfo.InvariantCulture) },
                { "sideFlat", towerSideFlatWidth },
            };

            // Находим контур, нам нужны все его размеры.
            AptContour contour = null;
            // Contours are matched on the simple id or its L/R mirror, so one contour serves both
            // hands. When nothing matches, contour is null and the next line throws.
            contour = conf
                .AptData
                .Contours
                .Where(c => c.Id == aptCode.CellsContainer.GetSimpleId()
                         || c.Id == aptCode.CellsContainer.GetSimpleId().Replace('L', 'R')
                         || c.Id == aptCode.CellsContainer.GetSimpleId().Replace('R', 'L'))
                .Where(c => c.HBlockTypes.Contains(hblock.HBlockType))
                .FirstOrDefault();

            // Коэффициент, характеризующий зависимость между полной и жилой площадями для данного типа квартиры.
            var areaRatio = conf.AptData.AreaRatio[(FlatSize)(int)Math.Floor(contour.RoomCount)];
            var points = new List<Point3d> { new Point3d(0, 0, 0) };

            // Сдвигаем точку согласно линиям.
            for (int i = 0; i < contour.Lines.Count; i++)
            {
                var line = contour.Lines[i];
                var direction = new Vector3d(0, 0, 0);
                switch (line.LineDirection.ToString())
                {
                    case "Up":
                        direction = new Vector3d(0, 1.0, 0);
                        break;
                    case "Down":
                        direction = new Vector3d(0, -1.0, 0);
                        break;
                    case "Left":
                        direction = new Vector3d(-1.0, 0, 0);
                        break;
                    case "Right":
                        direction = new Vector3d(1.0, 0, 0);
                        break;
                }

                var lineSizeInput = line.LineSize.ToString();
                var result = rules.Aggregate(
                    lineSizeInput,
                    (current, value) => current.Replace(value.Key, value.Value));

                var table = new System.Data.DataTable();
                // DataTable.Compute evaluates the substituted expression, for example
                // "6000-2000/2" gives 5000.
                var targetLength = Convert.ToDouble(table.Compute(result, null));
                // Every line moves on from the previous point along an axis, so the contour has to
                // close for the area to be meaningful.
                points.Add(points[i] + direction * targetLength);
            }

            var polyline = new Polyline(points);

            // Перевод из мм^2 в м^2.
            var apartmentArea = Util.ComputeClosedPolylineArea(polyline) / 1000000;
            return apartmentArea * areaRatio;
        }
    }
}
