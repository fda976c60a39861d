/*
 * Holds one apartment variant: its cell layout in a CellsContainer, the step sizes along each
 * side, the room count, the area and the catalogue attributes, and converts all of it to and from
 * a text code. Instances come from a code string, a database record, another instance or a cell
 * container; each of these constructors fills the per-side step dictionaries, which ToString, the
 * lengths, CalculatePerimeterArea and Flip read. The flat HorizontalSteps and VerticalSteps lists
 * are still read by GetCombinations and written by the preview sizing, which then copy their
 * values into the dictionaries. GetCombinations expands one apartment into size variants and
 * rescales each variant's area by the source's ratio of stated to computed area. Area and
 * RoomCount fall back to values computed from the cells when they are not set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Массив с параметрами одной квартиры. Соответствует одной строке в базе (ApartmentsLayouts exported XLSB)
    /// </summary>
    public class AptContainer
    {
        /// <summary>
        /// The full apartment code from ToString, rebuilt on every read, so it follows any later
        /// change to steps, cells or flags.
        /// </summary>
        public string Id => ToString();
        /// <summary>
        /// -1 means no count has been set; while the value is negative the getter counts rooms from
        /// the cells instead.
        /// </summary>
        private int _roomCount = -1;
        public int RoomCount {
            get {
                // With no stored count this asks CellsContainer, so reading RoomCount on an
                // instance without a container throws NullReferenceException.
                if (_roomCount < 0) {
                    return CellsContainer.GetNumberOfRooms();
                } else {
                    return _roomCount;
                }
            }
            // The value is also pushed into the current container so both agree; a container
            // assigned later does not receive it.
            set {
                _roomCount = value;
                if (CellsContainer != null) {
                    CellsContainer.RoomCount = value;
                }
            }
        }
        /// <summary>
        /// Values below 10, including the default 0, are read as "no stated area" by the getter.
        /// </summary>
        private double _area;
        /// <summary>
        /// Площадь квартиры в квадратных метрах
        /// </summary>
        public double Area {
            get {
                // Any stored area under 10 is replaced by the area computed from cells and steps
                // times the container's AreaRatio; for example a perimeter area of 50 with a ratio
                // of 1.2 gives 60.
                if (_area < 10) {
                    return CalculatePerimeterArea(this) * CellsContainer.AreaRatio;
                }
                else {
                    return _area;
                }
            }
            set => _area = value;
        }
        /// <summary>
        /// Allowed sizes for ordinary row steps; GetCombinations offers all four for every row step
        /// found in this list, and the row checks below test membership in it.
        /// </summary>
        private static List<double> verticalStepsVariants = new List<double>() {
            6520,
            6820,
            7120,
            7420
        };
        /// <summary>
        /// Allowed column sizes; GetCombinations offers all four for every horizontal position,
        /// whatever the current value there.
        /// </summary>
        private static List<double> horizontalStepsVariants = new List<double>() {
            3300,
            3600,
            3900,
            4200
        };
        /// <summary>
        /// Corridor row width; a row step equal to it stays fixed in GetCombinations and marks the
        /// corridor row in CorridorPositionIsCorrect.
        /// </summary>
        private static List<double> corridorWidthVariants = new List<double>() {
            2230
        };
        /// <summary>
        /// "S" - 3300 "M" - 3600 "L" - 3900 "XL" - 4200
        /// </summary>
        private static Dictionary<string, double> horisontalSizesVariants = new Dictionary<string, double>() {
            { "S", 3300},
            { "M", 3600},
            { "L", 3900},
            { "XL", 4200}
        };
        /// <summary>
        /// "Площадь по классу квартиры согласно Методическим указательниям «Формирование базы ГЭОН» от 28.02.2017г."
        /// </summary>
        public string Class { get; set; }
        /// <summary>
        /// "Обозначение Евро-квартиры: E-Евро; K-не Евро"
        /// </summary>
        public bool Euro { get; set; }
        /// <summary>
        /// "Тип планировки 89-серии: 1-рядовая; 2-угловая; 3-рядовая с лифтом; 4 - Угловая с лифтом"
        /// </summary>
        public int LayoutType { get; set; }
        /// <summary>
        /// "Имя файла Revit в котором расположен данный вариант"
        /// </summary>
        public string RevitFileName { get; set; }
        /// <summary>
        /// Контайнер с ячейками и параметрами модуля квартиры
        /// </summary>
        public CellsContainer CellsContainer { get; set; }

        /// <summary>
        /// Сложенная длина размера со стороны Top для квартир CL и CR 
        /// </summary>
        public double TopLength => HorizontalStepsDic[HorizontalSizeAnchor.Top].Sum();

        /// <summary>
        /// Сложенная длина размера со стороны Left для квартир TL, TR, BL, BR и ML
        /// </summary>
        public double LeftLength => VerticalStepsDic[VerticalSizeAnchor.Left].Sum();

        /// <summary>
        /// Шаги по горизонтали. Позиция элемента в списке соотвествует колонке модуля квартиры. 
        /// Будет содержать только те позиции, которым можно присвоить размер, независимо от того,
        /// имеет ли колонка ячейку
        /// </summary>
        public Dictionary<HorizontalSizeAnchor, List<double>> HorizontalStepsDic { get; set; }
        /// <summary>
        /// Шаги по вертикали. Позиция элемента в списке соотвествует строке модуля квартиры. 
        /// Будет содержать только те позиции, которым можно присвоить размер, независимо от того,
        /// имеет ли строка ячейку
        /// </summary>
        public Dictionary<VerticalSizeAnchor, List<double>> VerticalStepsDic { get; set; }

        /// <summary>
        /// Сложенная габаритная длина по горизонтали
        /// </summary>
        public double HorizontalLength => CalculateHorizontalLength();

        /// <summary>
        /// Сложенная габаритная длина по вертикали
        /// </summary>
        public double VerticalLength => CalculateVerticalLength();

        /// <summary>
        /// Размер для привязки сверху дома. Если квартира не сверху - это пустой лист
        /// </summary>
        [Obsolete("Нужно использовать HorizontalStepsDic")]
        public List<double> TopSteps { get; private set; }

        /// <summary>
        /// Размер для привязки снизу дома. Если квартира не снизу - это пустой лист
        /// </summary>
        [Obsolete("Нужно использовать HorizontalStepsDic")]
        public List<double> BottomSteps { get; private set; }

        /// <summary>
        /// Шаги по горизонтали. Рассчитываются на основании ширины квартиры и общей площади. Не являются реальными размерами
        /// </summary>
        [Obsolete("Нужно использовать HorizontalStepsDic")]
        public List<double> HorizontalSteps {
            get {
                return _horizontalSteps;
            }
            set {
                _horizontalSteps = value;
                // Setting the flat list on an instance without a container creates a default one,
                // so code that reads CellsContainer afterwards finds an object.
                if (CellsContainer == null) {
                    CellsContainer = new CellsContainer();
                }
            }
        }

        /// <summary>
        /// Сложенная длина размера со стороны Bottom для квартир CL и CR 
        /// </summary>
        public double BottomLength => HorizontalStepsDic[HorizontalSizeAnchor.Bottom].Sum();

        /// <summary>
        /// Шаги по вертикали. Рассчитываются на основании высоты квартиры и общей площади. Не являются реальными размерами
        /// </summary>
        [Obsolete("Нужно использовать VerticalStepsDic")]
        public List<double> VerticalSteps {
            get {
                return _verticalSteps;
            }
            set {
                _verticalSteps = value;
            }
        }

        public bool IsValid => true;

        private List<double> _horizontalSteps;
        private List<double> _verticalSteps;


        /// <summary>
        /// Leaves every member at its default: no container and null step dictionaries, so
        /// ToString, TopLength and LeftLength throw until those are assigned.
        /// </summary>
        public AptContainer() { }

        /// <summary>
        /// Accepts either a short code that carries only a window code or the full code written by
        /// ToString.
        /// </summary>
        public AptContainer(string aptCode) {
            CellsContainer = new CellsContainer(aptCode);

            // Codes made only of word characters and ending in an underscore and four digits, such
            // as "2K_1010", take the short path: steps are marked from the cells and no side
            // groups are read.
            if (Regex.IsMatch(aptCode, @"^\w+_\d{4}$")) {

                CreateDefaultStepsFromCellContainer(CellsContainer);

                // A leading digit gives the room count ("2K_1010" gives 2); without one the rooms
                // are counted from the cells.
                if (char.IsDigit(aptCode[0])) {
                    RoomCount = Convert.ToInt32(aptCode[0].ToString());
                }
                else {
                    RoomCount = CellsContainer.GetNumberOfRooms();
                }
                return;
            }

            // Full codes carry their steps in side groups such as L(...) and T(...); a side
            // without a group gets an empty list.
            SetStepsFromCode(aptCode);

            string[] aptCodeSplitted = aptCode.Split('_');
            // The first digit of the first part is the room count ("2E" gives 2), and Euro is true
            // only when that part contains "E", so "2K" gives false.
            RoomCount = int.Parse(Regex.Match(aptCodeSplitted[0], @"\d").Value);
            Euro = Regex.IsMatch(aptCodeSplitted[0], "E");
            // The second part must be an ApartmentLocation member name exactly as written,
            // otherwise Enum.Parse throws.
            ApartmentLocation loc = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), aptCodeSplitted[1]);

            string cellWindowsCode = aptCodeSplitted[aptCodeSplitted.Length - 2];
            string moduleCode = cellWindowsCode.Substring(1, cellWindowsCode.Length - 2);
            // The last underscore part is the layout type, so a code ending in "_1" gives
            // LayoutType 1.
            LayoutType = int.Parse(aptCodeSplitted.Last());
        }


        /// <summary>
        /// All six keys are always added, empty when the side has no group, because ToString looks
        /// each of them up and would throw KeyNotFoundException on a missing one.
        /// </summary>
        private void SetStepsFromCode(string aptCode) {
            HorizontalStepsDic = new Dictionary<HorizontalSizeAnchor, List<double>>();
            HorizontalStepsDic.Add(HorizontalSizeAnchor.Top, ParseStepsFromSpecifiedSide(aptCode, "T"));
            HorizontalStepsDic.Add(HorizontalSizeAnchor.Bottom, ParseStepsFromSpecifiedSide(aptCode, "B"));
            HorizontalStepsDic.Add(HorizontalSizeAnchor.HorizontalMiddle, ParseStepsFromSpecifiedSide(aptCode, "H"));

            VerticalStepsDic = new Dictionary<VerticalSizeAnchor, List<double>>();
            VerticalStepsDic.Add(VerticalSizeAnchor.Left, ParseStepsFromSpecifiedSide(aptCode, "L"));
            VerticalStepsDic.Add(VerticalSizeAnchor.Right, ParseStepsFromSpecifiedSide(aptCode, "R"));
            VerticalStepsDic.Add(VerticalSizeAnchor.VerticalMiddle, ParseStepsFromSpecifiedSide(aptCode, "V"));
        }

        /// <summary>
        /// For side "L" in "2E_CL_0101_L(6520,2230,6520)_..." this returns [6520, 2230, 6520]; the
        /// first occurrence of the letter followed by "(" is used, and values are parsed with the
        /// current culture, the same culture string.Join uses in ToString.
        /// </summary>
        private static List<double> ParseStepsFromSpecifiedSide(string aptCode, string sideLetter) {
            string pattern = $@"{sideLetter}\(([^)]+)\)";
            Match match = Regex.Match(aptCode, pattern);
            return match.Success ? match.Groups[1].Value.Split(',').Select(step => Convert.ToDouble(step)).ToList() : new List<double>();
        }

        /// <summary>
        /// Builds an apartment from a database row: attributes are copied, the comma-separated step
        /// strings are parsed with the invariant culture ("6520,2230" gives [6520, 2230]), and the
        /// step counts tell the cell container how many columns and rows the module code covers.
        /// </summary>
        public AptContainer(AptContainerDb db) {
            // Assigned through the property, so a stored area under 10 is later replaced by the
            // computed one when Area is read.
            Area = db.Area;
            Euro = db.Euro;
            Class = db.Class;
            LayoutType = db.LayoutType;
            RoomCount = db.RoomCount;
            RevitFileName = db.RevitFileName;

            // The stored location code must be an ApartmentLocation member name, otherwise
            // Enum.Parse throws.
            ApartmentLocation aptLocation = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), db.AptLocationCode);

            List<double> horizontalSteps = db.HorisontalStepsString.Split(',').Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList();
            List<double> verticalSteps = db.VerticalStepsString.Split(',').Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList();

            CellsContainer = new CellsContainer() { ApartmentLocation = aptLocation };
            CellsContainer.CreateCellsFromHorizontalAndVerticalSteps(db.ModuleCodeString, aptLocation, horizontalSteps.Count, verticalSteps.Count);

            // The record does not say which side a step list belongs to, so every side gets a
            // copy of it; ToString, the lengths and the copy constructor read these dictionaries.
            HorizontalSteps = horizontalSteps;
            VerticalSteps = verticalSteps;
            HorizontalStepsDic = new[] { HorizontalSizeAnchor.Top, HorizontalSizeAnchor.Bottom, HorizontalSizeAnchor.HorizontalMiddle }.ToDictionary(a => a, a => new List<double>(horizontalSteps));
            VerticalStepsDic = new[] { VerticalSizeAnchor.Left, VerticalSizeAnchor.Right, VerticalSizeAnchor.VerticalMiddle }.ToDictionary(a => a, a => new List<double>(verticalSteps));

        }

        public AptContainer(AptContainer other) {
            // Read through the getter, so a computed area of 10 or more becomes a stored value in
            // the copy.
            Area = other.Area;
            Class = other.Class;
            Euro = other.Euro;

            LayoutType = other.LayoutType;
            RevitFileName = other.RevitFileName;
            // Assigned before the container exists, so the setter only stores it: the copy keeps
            // the source's count, stated or computed, as a fixed value.
            RoomCount = other.RoomCount;
            // The container is assigned before the step lists so the HorizontalSteps setter finds
            // it and does not create an empty one.
            CellsContainer = new CellsContainer(other.CellsContainer);

            // The flat lists stay null after the code-string and cell constructors, so they are
            // copied only when present.
            if (other.HorizontalSteps != null) {
                HorizontalSteps = new List<double>(other.HorizontalSteps);
            }

            if (other.VerticalSteps != null) {
                VerticalSteps = new List<double>(other.VerticalSteps);
            }

            // Each side list is copied, so GetCombinations can overwrite a variant's steps without
            // touching the source; the source's dictionaries must not be null.
            HorizontalStepsDic = other.HorizontalStepsDic.ToDictionary(entry => entry.Key, entry => new List<double>(entry.Value));
            VerticalStepsDic = other.VerticalStepsDic.ToDictionary(entry => entry.Key, entry => new List<double>(entry.Value));

        }




        /// <summary>
        /// Steps are marked from the cells; RoomCount stays unset and is counted from the cells,
        /// Euro stays false and LayoutType stays 0.
        /// </summary>
        public AptContainer(CellsContainer cellContainer) {
            CreateDefaultStepsFromCellContainer(cellContainer);
        }

        /// <summary>
        /// Each side gets one position per column or row; positions used by a cell on that side get
        /// 1000 and the rest 0, and a side left all zero becomes an empty list so ToString omits
        /// it. Example with 3 columns and Top cells at X 0 and -1: -1 wraps to 2, Top is [1000, 0,
        /// 1000], and Bottom with no cells is [].
        /// </summary>
        private void CreateDefaultStepsFromCellContainer(CellsContainer cellContainer) {

            // A null container throws before any dictionary is built, so the instance is never
            // left half filled.
            this.CellsContainer = cellContainer ?? throw new NullReferenceException();

            HorizontalStepsDic = new Dictionary<HorizontalSizeAnchor, List<double>>
            {
                { HorizontalSizeAnchor.Top, Enumerable.Repeat(0.0, cellContainer.HorizontalStepsCount).ToList() },
                { HorizontalSizeAnchor.Bottom, Enumerable.Repeat(0.0, cellContainer.HorizontalStepsCount).ToList() },
                { HorizontalSizeAnchor.HorizontalMiddle, Enumerable.Repeat(0.0, cellContainer.HorizontalStepsCount).ToList() }
            };

            VerticalStepsDic = new Dictionary<VerticalSizeAnchor, List<double>>
            {
                { VerticalSizeAnchor.Left, Enumerable.Repeat(0.0, cellContainer.VerticalStepsCount).ToList() },
                { VerticalSizeAnchor.Right, Enumerable.Repeat(0.0, cellContainer.VerticalStepsCount).ToList() },
                { VerticalSizeAnchor.VerticalMiddle, Enumerable.Repeat(0.0, cellContainer.VerticalStepsCount).ToList() }
            };

            foreach (var cell in cellContainer.Cells) {
                // Negative origins count from the end; adding the count before the modulo keeps
                // the index in range for values down to minus the count, e.g. X -1 with 3 columns
                // gives 2.
                int modSafeHorizontal = (cell.Origin.X + cellContainer.HorizontalStepsCount) % cellContainer.HorizontalStepsCount;
                int modSafeVertical = (cell.Origin.Y + cellContainer.VerticalStepsCount) % cellContainer.VerticalStepsCount;

                HorizontalStepsDic[cell.Origin.HorizontalSizeAnchor][modSafeHorizontal] = 1000;
                VerticalStepsDic[cell.Origin.VerticalSizeAnchor][modSafeVertical] = 1000;
            }

            // A side whose positions are all still 0 carried no cell, so its list is replaced with
            // an empty one.
            for(int i = 0; i < HorizontalStepsDic.Count; i++) {
                var key = HorizontalStepsDic.ElementAt(i).Key;

                if (HorizontalStepsDic[key].Sum() == 0) {
                    HorizontalStepsDic[key] = new List<double>();
                }
            }

            for (int i = 0; i < VerticalStepsDic.Count; i++) {
                var key = VerticalStepsDic.ElementAt(i).Key;

                if (VerticalStepsDic[key].Sum() == 0) {
                    VerticalStepsDic[key] = new List<double>();
                }
            }
        }

        /// <summary>
        /// Writes rooms, E or K, location and the left, top, right and bottom window counts, then
        /// each non-empty side group in the fixed order L, T, R, B, H, V, then the module code in
        /// parentheses and the layout type, e.g.
        /// "2E_CL_0101_L(6520,2230,6520)_T(3300,3600)_(...)_1". Each window count is written as its
        /// own number, so a count above 9 takes two characters.
        /// </summary>
        public override string ToString() {
            string euroString = Euro ? "E" : "K";
            string s = $"{RoomCount}{euroString}_";
            s += $"{CellsContainer?.ApartmentLocation}_";
            s += $"{CellsContainer.LeftWindowsCount}{CellsContainer.TopWindowsCount}{CellsContainer.RightWindowsCount}{CellsContainer.BottomWindowsCount}_";
            // A side whose steps sum to 0, empty or all zero, is left out; all six keys must exist
            // or the lookup throws KeyNotFoundException.
            if (VerticalStepsDic[VerticalSizeAnchor.Left].Sum() != 0)
                s += "L(" + string.Join(",", VerticalStepsDic[VerticalSizeAnchor.Left]) + ")_";
            if (HorizontalStepsDic[HorizontalSizeAnchor.Top].Sum() != 0)
                s += "T(" + string.Join(",", HorizontalStepsDic[HorizontalSizeAnchor.Top]) + ")_";
            if (VerticalStepsDic[VerticalSizeAnchor.Right].Sum() != 0)
                s += "R(" + string.Join(",", VerticalStepsDic[VerticalSizeAnchor.Right]) + ")_";
            if (HorizontalStepsDic[HorizontalSizeAnchor.Bottom].Sum() != 0)
                s += "B(" + string.Join(",", HorizontalStepsDic[HorizontalSizeAnchor.Bottom]) + ")_";
            if (HorizontalStepsDic[HorizontalSizeAnchor.HorizontalMiddle].Sum() != 0)
                s += "H(" + string.Join(",", HorizontalStepsDic[HorizontalSizeAnchor.HorizontalMiddle]) + ")_";
            if (VerticalStepsDic[VerticalSizeAnchor.VerticalMiddle].Sum() != 0)
                s += "V(" + string.Join(",", VerticalStepsDic[VerticalSizeAnchor.VerticalMiddle]) + ")_";
            s += $"({CellsContainer?.ModuleCodeString})_{LayoutType}";
            return s;
        }

        /// <summary>
        /// Empty string when there is no container or it has no cells.
        /// </summary>
        public string ModuleCodeString => GetModuleCodeString();

        private string GetModuleCodeString() {
            if (CellsContainer != null && CellsContainer.Cells != null) {
                return CellsContainer.GetModuleCodeString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The longest side wins: Top [3300, 3600] sums to 6900 and Bottom [3300] to 3300, so the
        /// length is 6900; a null dictionary gives 0.
        /// </summary>
        private double CalculateHorizontalLength() {
            if (HorizontalStepsDic == null) return 0;
            return HorizontalStepsDic.Values.Max(s => s.Sum());
        }

        private double CalculateVerticalLength() {
            if (VerticalStepsDic == null) return 0;
            return VerticalStepsDic.Values.Max(s => s.Sum());
        }

        /// <summary>
        /// Mirrors the apartment: the container flips its cells, every horizontal list is reversed
        /// in place, and the Left and Right lists swap while the middle list keeps its key.
        /// Example: Top [3300, 3600] becomes [3600, 3300] and the old Left list becomes Right.
        /// Because reversal is in place, any other holder of those list objects sees the new order.
        /// </summary>
        public void Flip() {
            CellsContainer.Flip();

            var newHorStepsDic = new Dictionary<HorizontalSizeAnchor, List<double>>();

            foreach (KeyValuePair<HorizontalSizeAnchor, List<double>> entry in HorizontalStepsDic) {
                var updatedList = entry.Value;
                updatedList.Reverse();
                newHorStepsDic.Add(entry.Key, updatedList);
            }

            HorizontalStepsDic = newHorStepsDic;

            var newVerStepsDic = new Dictionary<VerticalSizeAnchor, List<double>>();

            foreach (KeyValuePair<VerticalSizeAnchor, List<double>> entry in VerticalStepsDic) {

                if (entry.Key == VerticalSizeAnchor.Left) {
                    newVerStepsDic.Add(VerticalSizeAnchor.Right, entry.Value);
                }
                else if (entry.Key == VerticalSizeAnchor.Right) {
                    newVerStepsDic.Add(VerticalSizeAnchor.Left, entry.Value);
                }
                else {
                    newVerStepsDic.Add(entry.Key, entry.Value);
                }
            }

            VerticalStepsDic = newVerStepsDic;
        }

        public void SetInterfacePreviewSizes(HBlockType hblockType) {
            // Only the Regular block type changes sizes; any other type leaves all steps
            // untouched.
            switch (hblockType) {
                case HBlockType.Regular:
                    SetSameHorizontalSteps(3000);
                    // VerticalSteps is chosen by location, e.g. CL gets [6000, 2000, 6000]; the
                    // loop below copies it cyclically, so a side list with one row takes 6000.
                    SetRegularVerticalSteps(6000, 2000, 6000);
                    // The outline is built from the step dictionaries, so the rows take these sizes too.
                    foreach (var steps in VerticalStepsDic.Values)
                        for (var i = 0; i < steps.Count; i++) steps[i] = VerticalSteps[i % VerticalSteps.Count];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every step of every side takes this length; the step counts stay as they are.
        /// </summary>
        public void SetSameHorizontalSteps(double stepsLength) {
            // An empty side list stays empty and so stays out of the code string.
            foreach (var steps in HorizontalStepsDic.Values)
                for (var i = 0; i < steps.Count; i++) steps[i] = stepsLength;
        }

        /// <summary>
        /// Writes only the flat VerticalSteps list, one entry per row band for the location: centre
        /// locations get above, corridor and below; CLU and CRU get above and corridor; lower-edge
        /// locations get below; upper-edge locations get above; any other location gets a single
        /// 6520. Callers copy the list into VerticalStepsDic themselves.
        /// </summary>
        public void SetRegularVerticalSteps(double aboveCorridor, double corridor, double belowCorridor) {
            switch (CellsContainer.ApartmentLocation) {
                case ApartmentLocation.CL:
                case ApartmentLocation.CR:
                    VerticalSteps = new List<double>() { aboveCorridor, corridor, belowCorridor };
                    break;
                case ApartmentLocation.CLU:
                case ApartmentLocation.CRU:
                    VerticalSteps = new List<double>() { aboveCorridor, corridor };
                    break;
                case ApartmentLocation.CLD:
                case ApartmentLocation.CRD:
                case ApartmentLocation.MD:
                case ApartmentLocation.BL:
                case ApartmentLocation.ML:
                case ApartmentLocation.MR:
                case ApartmentLocation.BR:
                    VerticalSteps = new List<double>() { belowCorridor };
                    break;
                case ApartmentLocation.MU:
                case ApartmentLocation.TL:
                case ApartmentLocation.LLU:
                case ApartmentLocation.TR:
                    VerticalSteps = new List<double>() { aboveCorridor };
                    break;
                default:
                    VerticalSteps = new List<double>() { 6520 };
                    break;
            }
        }

        /// <summary>
        /// Requires the flat HorizontalSteps and VerticalSteps lists to be set. The area ratio
        /// keeps each variant's area in the same proportion to its computed area as the source; for
        /// example a stated 60 over a computed 50 gives 1.2.
        /// </summary>
        public static List<AptContainer> GetCombinations(AptContainer aptCont) {
            double areaRatio = aptCont.Area / CalculatePerimeterArea(aptCont);
            int horizontalCount = aptCont.HorizontalSteps.Count;
            int verticalCount = aptCont.VerticalSteps.Count;

            // Every horizontal position is offered all four column sizes, even when its current
            // value is not one of them.
            List<List<double>> horizontalVariants = Enumerable.Repeat(horizontalStepsVariants, horizontalCount).ToList();
            List<List<double>> verticalVariants = new List<List<double>>();

            // A regular row gets the four row sizes, a corridor row keeps its width, and any other
            // value throws with that value in the message.
            foreach (double vertical in aptCont.VerticalSteps) {
                if (verticalStepsVariants.Contains(vertical)) {
                    verticalVariants.Add(verticalStepsVariants);
                }
                else if (corridorWidthVariants.Contains(vertical)) {
                    verticalVariants.Add(corridorWidthVariants);
                }
                else {
                    throw new Exception($"Нет варианта для высоты {vertical}");
                }
            }

            List<List<double>> closuredVariants = new List<List<double>>();
            closuredVariants.AddRange(horizontalVariants);
            closuredVariants.AddRange(verticalVariants);

            // Variant lists are ordered columns first, then rows, so each combination is split by
            // the column count below.
            Combinator<double> combinator = new Combinator<double>(closuredVariants);
            List<List<double>> combinations = combinator.Combinations;

            List<AptContainer> variants = new List<AptContainer>();

            foreach (List<double> list in combinations) {
                // The copy constructor deep-copies the source, then the flat lists are replaced
                // with this combination's values.
                AptContainer newContainer = new AptContainer(aptCont) {
                    HorizontalSteps = list.Take(aptCont.HorizontalSteps.Count).ToList(),
                    VerticalSteps = list.Skip(aptCont.HorizontalSteps.Count).ToList()
                };

                // The area and the code are built from the step dictionaries, so they take the
                // variant's sizes too.
                foreach (var steps in newContainer.HorizontalStepsDic.Values)
                    for (var i = 0; i < steps.Count; i++) steps[i] = newContainer.HorizontalSteps[i % newContainer.HorizontalSteps.Count];
                foreach (var steps in newContainer.VerticalStepsDic.Values)
                    for (var i = 0; i < steps.Count; i++) steps[i] = newContainer.VerticalSteps[i % newContainer.VerticalSteps.Count];

                // Variants have no Revit file of their own.
                newContainer.RevitFileName = null;

                // A combination equal to the source's steps yields the source instance itself,
                // keeping its file name and area; changes to that element of the result change the
                // input.
                if (newContainer.HorizontalSteps.SequenceEqual(aptCont.HorizontalSteps) &&
                    newContainer.VerticalSteps.SequenceEqual(aptCont.VerticalSteps)) {
                    newContainer = aptCont;
                }
                else {
                    // The variant's computed area scaled by the source ratio: with a ratio of 1.2
                    // and a computed 55 the area is 66.
                    newContainer.Area = CalculatePerimeterArea(newContainer) * areaRatio;
                }

                variants.Add(newContainer);
            }

            return variants;
        }

        /// <summary>
        /// Sums, for each cell, its column step times its row step times its Scale, and converts to
        /// square metres. Example: one cell with steps 3300 and 6520 and Scale 1 gives 21,516,000,
        /// which is 21.516.
        /// </summary>
        public static double CalculatePerimeterArea(AptContainer apartContainer) {
            double area = 0;
            foreach (AptCell cell in apartContainer.CellsContainer.Cells) {
                int horizontalStepIndex = cell.Origin.X;
                HorizontalSizeAnchor hSizeAnchor = cell.Origin.HorizontalSizeAnchor;
                List<double> hValues = apartContainer.HorizontalStepsDic[hSizeAnchor];
                // Negative origins wrap as in CreateDefaultStepsFromCellContainer; a cell whose
                // side list is empty makes this modulo throw DivideByZeroException.
                int modSafeHorizontalIndex = (hValues.Count + horizontalStepIndex) % hValues.Count;
                double stepX = hValues[modSafeHorizontalIndex];
                int verticalStepIndex = cell.Origin.Y;
                VerticalSizeAnchor vSizeAnchor = cell.Origin.VerticalSizeAnchor;
                List<double> vValues = apartContainer.VerticalStepsDic[vSizeAnchor];
                int modSafeVerticalIndex = (vValues.Count + verticalStepIndex) % vValues.Count;
                double stepY = vValues[modSafeVerticalIndex];

                var cellArea = stepX * stepY * cell.Scale;
                area += cellArea;
            }

            // Dividing by 1000 twice turns products of millimetre steps into square metres, the
            // unit Area is documented in.
            return area / 1000 / 1000;

        }

        /// <summary>
        /// True when there is one module entry per column and row pair: 2 columns and 3 rows need
        /// exactly 6 comma-separated entries.
        /// </summary>
        private bool ModuleCodeCoverage() {
            string[] moduleCodeSplit = CellsContainer.ModuleCodeString.Split(',');
            return HorizontalSteps.Count * VerticalSteps.Count == moduleCodeSplit.Count();
        }


        /// <summary>
        /// The code string must contain no spaces.
        /// </summary>
        private bool WithoutSpacesInId() {
            return Id.Count(ch => ch == ' ') == 0;
        }

        /// <summary>
        /// Every column step must be one of the four column sizes; an empty list passes.
        /// </summary>
        private bool HorizontalStepsAreHorizontal() {
            return HorizontalSteps.All(hs => horizontalStepsVariants.Contains(hs));
        }

        private bool VerticalStepsAreVertical() {
            if (VerticalSteps.Count == 3) {
                return VerticalSteps.Take(1).Skip(1).Take(1).All(vs => verticalStepsVariants.Contains(vs));
            }
            // Two rows pass when either one is a regular row size, leaving room for a corridor in
            // the other.
            if (VerticalSteps.Count == 2) {
                return verticalStepsVariants.Contains(VerticalSteps[1]) || verticalStepsVariants.Contains(VerticalSteps[0]);
            }
            // A single row must be a regular row size.
            if (VerticalSteps.Count == 1) {
                return VerticalSteps.All(vs => verticalStepsVariants.Contains(vs));
            }
            // No rows, or more than three, never pass.
            return false;
        }

        /// <summary>
        /// Centre locations need three rows, the other corner-centre locations fewer than three,
        /// MD, MU and LLU exactly one, and any other location fails.
        /// </summary>
        private bool VerticalStepsCountIsCorrect() {
            switch (CellsContainer.ApartmentLocation) {
                case ApartmentLocation.CL:
                case ApartmentLocation.CR:
                    return VerticalSteps.Count == 3;
                case ApartmentLocation.CLD:
                case ApartmentLocation.CLU:
                case ApartmentLocation.CRU:
                case ApartmentLocation.CRD:
                    return VerticalSteps.Count < 3;
                case ApartmentLocation.MD:
                case ApartmentLocation.MU:
                case ApartmentLocation.LLU:
                    return VerticalSteps.Count == 1;
                default:
                    return false;
            }
        }


        /// <summary>
        /// With three rows the middle one must be the corridor width; with two, either may be; any
        /// other count passes.
        /// </summary>
        private bool CorridorPositionIsCorrect() {
            if (VerticalSteps.Count == 3) {
                return corridorWidthVariants.Contains(VerticalSteps[1]);
            }
            if (VerticalSteps.Count == 2) {
                return corridorWidthVariants.Contains(VerticalSteps[0]) || corridorWidthVariants.Contains(VerticalSteps[1]);
            }
            return true;
        }

        /// <summary>
        /// Lower-edge locations have no top dimension, BL and BR return the VerticalSteps list
        /// itself rather than a copy, CL and CR keep only the top-row columns that have a module
        /// entry, and the rest return HorizontalSteps.
        /// </summary>
        private List<double> GetTopSteps() {
            switch (CellsContainer.ApartmentLocation) {
                case ApartmentLocation.CLD:
                case ApartmentLocation.CRD:
                case ApartmentLocation.MD:
                case ApartmentLocation.ML:
                    return new List<double>();
                case ApartmentLocation.BL:
                case ApartmentLocation.BR:
                    return VerticalSteps;
                case ApartmentLocation.CL:
                case ApartmentLocation.CR:
                    return TopStepsForCorners();
                default:
                    return HorizontalSteps;
            }
        }

        /// <summary>
        /// Mirror of GetTopSteps: upper-edge locations have no bottom dimension, TL and TR return
        /// the VerticalSteps list itself, CL and CR filter the bottom row, and the rest return
        /// HorizontalSteps.
        /// </summary>
        private List<double> GetBottomSteps() {
            switch (CellsContainer.ApartmentLocation) {
                case ApartmentLocation.CLU:
                case ApartmentLocation.CRU:
                case ApartmentLocation.MU:
                case ApartmentLocation.LLU:
                    return new List<double>();
                case ApartmentLocation.TL:
                case ApartmentLocation.TR:
                    return VerticalSteps;
                case ApartmentLocation.CL:
                case ApartmentLocation.CR:
                    return BottomStepsForCorners();
                default:
                    return HorizontalSteps;
            }
        }

        /// <summary>
        /// The first entries of the module code, one per column, form the top row; a column whose
        /// entry is "0" is dropped. With three steps and module code "1,0,1,1,1,1" this returns the
        /// first and third steps.
        /// </summary>
        private List<double> TopStepsForCorners() {
            if (CellsContainer == null || CellsContainer.ModuleCodeString == null)
                return new List<double>();

            List<string> moduleCodeSplit = CellsContainer.ModuleCodeString.Split(',').Take(HorizontalSteps.Count).ToList();
            List<double> steps = new List<double>();
            for (int i = 0; i < moduleCodeSplit.Count; i++) {
                if (moduleCodeSplit[i] != "0") {
                    steps.Add(HorizontalSteps[i]);
                }
            }

            return steps;
        }

        /// <summary>
        /// The last entries of the module code, one per column, form the bottom row; with three
        /// steps and module code "1,1,1,1,0,1" the tail "1,0,1" keeps the first and third steps.
        /// </summary>
        private List<double> BottomStepsForCorners() {
            string[] moduleCodes = CellsContainer.ModuleCodeString.Split(',');
            List<string> moduleCodeSplit = moduleCodes.Skip(moduleCodes.Length - HorizontalSteps.Count).Take(HorizontalSteps.Count).ToList();
            List<double> steps = new List<double>();
            for (int i = 0; i < moduleCodeSplit.Count; i++) {
                if (moduleCodeSplit[i] != "0") {
                    steps.Add(HorizontalSteps[i]);
                }
            }

            return steps;
        }
    }
}
