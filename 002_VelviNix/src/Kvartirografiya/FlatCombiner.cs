/*
 * Enumerates every way to fill one floor of a Regular, Tower or Corner block with apartments taken
 * from a list of codes, keeping only layouts in which every apartment passes a window insolation
 * test. The constructor parses the step size, then runs one generator, which first builds, per
 * side, all ordered rows of middle apartments for each width (GetRowCombinations), then nests
 * loops over end and corner apartments, giving each a window index range on a ring of per-window
 * verdicts and pruning as soon as a piece fails CheckInsolation. Each full layout is stored both
 * as an id list and grouped under a room-count code, and InsolationResult records whether any
 * layout passed. Window positions are written onto the FlatContainer objects as the loops advance,
 * so a stored layout holds references whose indices reflect the latest placement rather than the
 * one that was checked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya
{
    public class FlatCombiner
    {
        private const string InputCodeRegular = "MU_2_0;MU_3_0;MD_0_2;MD_0_3;CL_1_1;CL_1_2;CL_1_3;CL_2_1;CL_2_2;CL_2_3;CL_3_1;CL_3_2;CR_1_1;CR_1_2;CR_1_3;CR_2_1;CR_2_2;CR_2_3;CR_3_1;CR_3_2;CL_2_0;CL_3_0;CL_0_2;CL_0_3;CR_2_0;CR_3_0;CR_0_2;CR_0_3";

        private const string InputCodeCorner = "WL_3_1;WL_1_2;ML_0_3;BL_3_2;MU_2_0;MU_3_0;MD_0_2;MD_0_3;CR_1_1;CR_1_2;CR_1_3;CR_2_1;CR_2_2;CR_2_3;CR_3_1;CR_3_2;CR_1_0;CR_2_0;CR_3_0;CR_0_1;CR_0_2;CR_0_3";

        private const string InputCodeTower = "TL_2_3;BL_3_2;BL_3_3;TR_2_3;BR_3_2;BR_3_3;TL_3_3;TR_3_3;MU_2_0;MU_3_0;MD_0_2;MD_0_3";

        /// <summary>
        /// Scratch stack holding the current prefix while GetAllCombinations recurses; its top is
        /// the most recently chosen flat.
        /// </summary>
        private Stack<FlatContainer> tempStack;

        /// <summary>
        /// Rows collected for the width currently being built; GetRowCombinations replaces both
        /// scratch fields before each width, so they only mean something during that call.
        /// </summary>
        private List<List<FlatContainer>> tempCombinations;

        /// <summary>
        /// Число, показывающее, сколько шагов занимает ЛЛУ
        /// </summary>
        private readonly int lluSteps;

        /// <summary>
        /// Shared row meaning "no apartments here": it is the width-0 row and is used in place of
        /// an absent CLU or CRU. Being static, its one container is shared by every instance, and
        /// the generators overwrite its window indices.
        /// </summary>
        private static readonly List<FlatContainer> NothingList = new List<FlatContainer>() { new FlatContainer { Id = "nothing", FType = ApartmentLocation.Nothing } };

        /// <summary>
        /// Steps along the top and bottom rows; Regular takes it straight from steps, Tower from
        /// the first number, Corner from the second.
        /// </summary>
        private readonly int hblockHorisontalSteps;

        /// <summary>
        ///     Шаги для башни или торца, для обычного дома тупо 0
        /// </summary>
        private readonly int hblockVerticalSteps;

        public static int StepLimit { get; set; }
        /// <summary>
        /// Fixed at 2 in the constructor; the index arithmetic treats it as the count of end-wall
        /// windows and uses half of it (1) where a CLD, CRD, CLU or CRU takes just one of them.
        /// </summary>
        private readonly int numberOfSideWindows;

        public int LluSteps { get; set; }

        public HBlockType HbType { get; set; }

        /// <summary>
        /// Each successful layout as apartment ids in the order its generator assembles them around
        /// the floor, LLU included; null if the constructor returned early.
        /// </summary>
        public List<List<string>> SuccessfulCombinations { get; }

        /// <summary>
        /// The same layouts as container lists, grouped by the room-count code from GetKvartCode,
        /// so layouts with an equal apartment mix share a key.
        /// </summary>
        public Dictionary<string, List<List<FlatContainer>>> SuccessfulCombinationsOfFlatContainers { get; private set; }

        /// <summary>
        /// One insolation verdict per window, used as a ring: a range whose start exceeds its end
        /// wraps past the last index to 0. Its Count fixes where the generators place end and
        /// corner apartments.
        /// </summary>
        public List<InsolationCheck> WinInsolComb { get; }

        public FlatCombiner(string steps, int lluSteps, HBlockType hbType, List<InsolationCheck> insolation, bool onlyCheckInsolation, List<string> aptCodes)
        {
            // With no verdicts or no steps the constructor returns before anything is assigned,
            // leaving WinInsolComb, SuccessfulCombinations and the dictionary null and
            // InsolationResult false.
            if (insolation == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(steps))
            {
                return;
            }

            WinInsolComb = insolation;
            this.lluSteps = lluSteps;

            HbType = hbType;

            numberOfSideWindows = 2;

            InsolationResult = false;

            SuccessfulCombinations = new List<List<string>>();
            SuccessfulCombinationsOfFlatContainers = new Dictionary<string, List<List<FlatContainer>>>();

            // Any other block type runs no generator and ends with both result collections empty.
            switch (hbType)
            {
                case HBlockType.Regular:
                    // Regular steps is a bare integer, parsed with ru-RU culture; a non-numeric
                    // string throws FormatException here.
                    hblockHorisontalSteps = int.Parse(steps, new CultureInfo("ru-RU"));
                    GenerateRegularCombinations(onlyCheckInsolation, aptCodes);

                    break;
                case HBlockType.Tower:
                    var options = RegexOptions.None;
                    // Tower steps look like "4x6": first number horizontal, second vertical. If
                    // the pattern does not match, the groups are empty strings and int.Parse
                    // throws FormatException.
                    var regex = new Regex("(\\d+)x(\\d+)", options);
                    var match = regex.Match(steps);
                    hblockHorisontalSteps = int.Parse(match.Groups[1].Value, new CultureInfo("ru-RU"));
                    hblockVerticalSteps = int.Parse(match.Groups[2].Value, new CultureInfo("ru-RU"));

                    var towerLluSteps = 0;
                    // Towers of up to 7 vertical steps get a one-step LLU on the top row; taller
                    // ones get 0, which turns off every LLU branch in GenerateTowerCombinations.
                    if (hblockVerticalSteps <= 7)
                    {
                        towerLluSteps = 1;
                    }

                    GenerateTowerCombinations(onlyCheckInsolation, aptCodes, towerLluSteps);

                    break;
                case HBlockType.Corner:
                    options = RegexOptions.None;
                    // Corner reads the numbers the other way round: "7x5" followed by one more
                    // word character gives vertical 7 and horizontal 5. The trailing character is
                    // required by the pattern but never read.
                    regex = new Regex("(\\d+)x(\\d+)(\\w)", options);
                    match = regex.Match(steps);
                    hblockHorisontalSteps = int.Parse(match.Groups[2].Value, new CultureInfo("ru-RU"));
                    hblockVerticalSteps = int.Parse(match.Groups[1].Value, new CultureInfo("ru-RU"));
                    GenerateCornerCombinations(onlyCheckInsolation, aptCodes);
                    break;
            }
        }

        /// <summary>
        /// Builds, for every width from 0 to maxItemsInRow, all ordered sequences of the given
        /// flats whose window counts on hblockSide add up exactly to that width. Keys run
        /// 0..maxItemsInRow with none missing, so callers treat width &gt;= Count as wider than any
        /// row; a negative maximum gives an empty dictionary. Width 0 maps to one list holding
        /// NothingList.
        /// </summary>
        private Dictionary<int, List<List<FlatContainer>>> GetRowCombinations(List<FlatContainer> allFlats, int maxItemsInRow, HblockSide hblockSide)
        {
            var res = new Dictionary<int, List<List<FlatContainer>>>();
            for (var i = 0; i <= maxItemsInRow; i++)
            {
                // Fresh scratch per width, so each entry gets its own result list and no prefix
                // carries over.
                tempStack = new Stack<FlatContainer>();
                tempCombinations = new List<List<FlatContainer>>();
                GetAllCombinations(allFlats, i, hblockSide);

                res.Add(i, tempCombinations);
            }

            return res;
        }
        
        /// <summary>
        /// The placeholder always passes; any other flat is checked over its stored index range.
        /// </summary>
        private bool CheckInsolation(FlatContainer flat)
        {
            if (flat.Id == "nothing")
            {
                return true;
            }

            return CheckInsolation(flat.WindowStartIndex, flat.WindowEndIndex, flat.NumberOfRooms);
        }

        /// <summary>
        /// Checks a row laid out consecutively from startIndex, each flat taking as many indices as
        /// its windows on all four sides together; e.g. start 5 with flats of 2 and 3 windows tests
        /// 5..6, then 7..9. A row whose first flat is the placeholder passes, and the first failing
        /// flat fails the row.
        /// </summary>
        private bool CheckInsolation(int startIndex, List<FlatContainer> rowFlats)
        {
            if (rowFlats[0].FType == ApartmentLocation.Nothing)
            {
                return true;
            }

            var beginIndex = startIndex;
            foreach (var flat in rowFlats)
            {
                var endIndex = beginIndex + flat.LeftWindows + flat.RightWindows + flat.BottomWindows + flat.TopWindows - 1;

                if (!CheckInsolation(beginIndex, endIndex, flat.NumberOfRooms))
                {
                    return false;
                }

                beginIndex = endIndex + 1;
            }

            return true;
        }

        /// <summary>
        /// Walks the windows from startIndex to endIndex and passes as soon as enough OK windows
        /// (numRoomsInsol) or enough OK-or-Maybe windows (windowsInsol) have been seen; any other
        /// verdict counts toward neither. When startIndex &gt; endIndex the range wraps: startIndex
        /// to the last window, then 0 to endIndex.
        /// </summary>
        private bool CheckInsolation(int startIndex, int endIndex, int numberOfRooms)
        {
            var insolationOkCount = 0;
            var totalCount = 0;

            // OK windows needed: 1 for 0 to 3 rooms, rooms minus 2 above that (4 gives 2, 5 gives
            // 3). OK-or-Maybe windows needed: 100 for 0 or 1 rooms, so in practice these need an
            // OK; 2 for 2 or 3 rooms; 3 otherwise.
            var numRoomsInsol = numberOfRooms >= 0 && numberOfRooms <= 3 ? 1 : numberOfRooms - 2; //Не более одной комнаты ненорм. На 1ком д.б.освещенность хотя бы одной комнаты норм.
            var windowsInsol = numberOfRooms == 0 || numberOfRooms == 1 ? 100 : (numberOfRooms == 2 || numberOfRooms == 3 ? 2 : 3);

            // For a 2-room flat, [Maybe, Maybe] reaches total 2 and passes, while a Maybe next to
            // a window of any other verdict ends with total 1 and no OK and fails. A 4-room flat
            // passes with two OKs or three OK/Maybe windows.
            if (startIndex <= endIndex)
            {
                for (var windowIndex = startIndex; windowIndex <= endIndex; windowIndex++)
                {
                    var check = WinInsolComb[windowIndex];
                    switch (check)
                    {
                        case InsolationCheck.Maybe:
                            totalCount++;
                            if (totalCount >= windowsInsol)
                            {
                                return true;
                            }

                            break;
                        case InsolationCheck.OK:
                            insolationOkCount++;
                            totalCount++;
                            break;
                    }

                    if (insolationOkCount >= numRoomsInsol || totalCount >= windowsInsol)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Wrapped range, first leg: from startIndex to the last window.
                for (var windowIndex = startIndex; windowIndex < WinInsolComb.Count; windowIndex++)
                {
                    var check = WinInsolComb[windowIndex];
                    switch (check)
                    {
                        case InsolationCheck.Maybe:
                            totalCount++;
                            if (totalCount >= windowsInsol)
                            {
                                return true;
                            }

                            break;
                        case InsolationCheck.OK:
                            insolationOkCount++;
                            totalCount++;
                            break;
                    }

                    if (insolationOkCount >= numRoomsInsol || totalCount >= windowsInsol)
                    {
                        return true;
                    }
                }

                // Second leg: from index 0 through endIndex; counts carry over from the first leg.
                for (var windowIndex = 0; windowIndex <= endIndex; windowIndex++)
                {
                    var check = WinInsolComb[windowIndex];
                    switch (check)
                    {
                        case InsolationCheck.Maybe:
                            totalCount++;
                            if (totalCount >= windowsInsol)
                            {
                                return true;
                            }

                            break;
                        case InsolationCheck.OK:
                            insolationOkCount++;
                            totalCount++;
                            break;
                    }

                    if (insolationOkCount >= numRoomsInsol || totalCount >= windowsInsol)
                    {
                        return true;
                    }
                }
            }

            // Reached only when the whole range is scanned without meeting either threshold.
            return false;
        }

        /// <summary>
        /// Counts the layout's apartments by NumberOfRooms into five slots for 0 to 4 rooms,
        /// skipping any id containing "LLU", and joins the slots with commas. E.g. one 1-room, two
        /// 2-room and one 3-room flat give "0,1,2,1,0". A room count outside 0..4 falls outside the
        /// array and throws IndexOutOfRangeException.
        /// </summary>
        private static string GetKvartCode(List<FlatContainer> successfulCombination, HBlockType hbType)
        {
            var roomsNumbers = new[] { 0, 0, 0, 0, 0 };

            foreach (var flatUnit in successfulCombination)
            {
                if (flatUnit.Id.Contains("LLU"))
                {
                    continue;
                }

                var index = flatUnit.NumberOfRooms;
                roomsNumbers[index]++;
            }

            return string.Join(",", roomsNumbers);
        }


        /// <summary>
        /// Codes starting with "B" count as corner apartments for any block type, codes starting
        /// with "T" only in a Tower; null, empty and all other codes do not. The comparison is
        /// ordinal, so case matters.
        /// </summary>
        public static bool IsCornerFlatCode(string aptCode, HBlockType hbType)
        {
            if (string.IsNullOrEmpty(aptCode))
            {
                return false;
            }

            if (aptCode.StartsWith("B", StringComparison.Ordinal))
            {
                return true;
            }

            if (aptCode.StartsWith("T", StringComparison.Ordinal) && hbType == HBlockType.Tower)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first search that extends the prefix in tempStack with any flat fitting the
        /// remaining stepLimit and appends a snapshot to tempCombinations when a flat fills it
        /// exactly. A flat may be chosen repeatedly and every order is produced; e.g. flats A (1
        /// window) and B (2) with limit 3 give [A,A,A], [B,A] and [A,B].
        /// </summary>
        private void GetAllCombinations(List<FlatContainer> flats, int stepLimit, HblockSide hblockSide)
        {
            // Width 0 yields the single placeholder row.
            if (stepLimit == 0)
            {
                tempCombinations.Add(NothingList);
                return;
            }

            foreach (var flat in flats)
            {
                var stepsNumber = int.MaxValue;
                // A side not listed leaves int.MaxValue, so that flat never fits.
                switch (hblockSide)
                {
                    case HblockSide.Left:
                        stepsNumber = flat.LeftWindows;break;
                    case HblockSide.Right:
                        stepsNumber = flat.RightWindows;break;
                    case HblockSide.Top:
                        stepsNumber = flat.TopWindows;break;
                    case HblockSide.Bottom:
                        stepsNumber = flat.BottomWindows;break;
                }
                if (stepsNumber == stepLimit)
                {
                    // Exact fit: snapshot the prefix and pop at once so the next flat is tried in
                    // the same position. Stack.ToList lists the newest flat first, so rows come
                    // out in reverse order of choice.
                    tempStack.Push(flat);

                    var tempComb = tempStack.ToList();
                    tempCombinations.Add(tempComb);
                    tempStack.Pop();
                }
                else if (stepsNumber <= stepLimit)
                {
                    // Partial fit: the flat stays pushed and the recursive call pops it at its
                    // end.
                    tempStack.Push(flat);
                    GetAllCombinations(flats, stepLimit - stepsNumber, hblockSide);
                }
            }

            // Undoes the push the caller made before this call; at the top level the stack is
            // empty here and nothing is popped.
            if (tempStack.Count > 0)
            {
                tempStack.Pop();
            }
        }

        /// <summary>
        /// Set once any full layout passes every check; otherwise it stays false, including after
        /// an early constructor return.
        /// </summary>
        public bool InsolationResult { get; private set; }

        /// <summary>
        /// Corner layout: nested loops over BL, CR or CRD, the bottom MD row, TLW, the left ML row,
        /// an optional CRU and the top MU row, skipping a branch as soon as a piece fails
        /// insolation or its row width has no combinations. Indices run from BL's left windows at 0
        /// up the left side, through TLW and the one-window LLU, along the top row to CRU/CR, then
        /// along the bottom row to the last index, where BL's bottom windows wrap round to 0.
        /// </summary>
        private void GenerateCornerCombinations(bool onlyCheckInsolation, List<string> aptCodes)
        {
            var flats = aptCodes.Select(s => new FlatContainer(s)).ToList();
            
            // The LLU takes one top window at V + 2 + (V − 4) = 2V − 2; e.g. V = 7 gives index 12.
            var lluTop = new FlatContainer { TopWindows = 1, WindowStartIndex = hblockVerticalSteps + numberOfSideWindows + (hblockVerticalSteps - 4), WindowEndIndex = hblockVerticalSteps + numberOfSideWindows + (hblockVerticalSteps - 4), Id = "LLU_0100", FType = ApartmentLocation.LLU };

            // Row maxima: bottom H − 2, top H − 5, left V − 3; wider gaps are skipped by the >=
            // Count tests below.
            var mdCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MD).ToList(), hblockHorisontalSteps - 2, HblockSide.Bottom);
            var muCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MU).ToList(), hblockHorisontalSteps - 5, HblockSide.Top);
            var mlCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.ML).ToList(), hblockVerticalSteps - 3, HblockSide.Left);

            foreach (var flatBl in flats.Where(f => f.FType == ApartmentLocation.BL))
            {
                // BL starts among the last indices (its bottom windows) and ends at LeftWindows −
                // 1, so CheckInsolation takes its wrapped branch.
                flatBl.WindowStartIndex = WinInsolComb.Count - flatBl.BottomWindows;
                flatBl.WindowEndIndex = flatBl.LeftWindows - 1;

                if (!CheckInsolation(flatBl))
                {
                    continue;
                }

                foreach (var flatCr in flats.Where(f => f.FType == ApartmentLocation.CR || f.FType == ApartmentLocation.CRD))
                {
                    // CR covers its top windows and both wall windows before the bottom row begins
                    // at Count − H; CRD starts one wall window later (numberOfSideWindows / 2 =
                    // 1), leaving the other wall window for a CRU.
                    flatCr.WindowStartIndex = flatCr.FType == ApartmentLocation.CR ? WinInsolComb.Count - hblockHorisontalSteps - numberOfSideWindows - flatCr.TopWindows : WinInsolComb.Count - hblockHorisontalSteps - (numberOfSideWindows / 2);
                    flatCr.WindowEndIndex = WinInsolComb.Count - hblockHorisontalSteps + flatCr.BottomWindows - 1;

                    if (!CheckInsolation(flatCr))
                    {
                        continue;
                    }

                    // Bottom gap between BL and CR; e.g. H = 6 with 2 and 2 bottom windows leaves
                    // 2.
                    var mdWidth = hblockHorisontalSteps - flatBl.BottomWindows - flatCr.BottomWindows;

                    if (mdWidth >= mdCombinations.Count)
                    {
                        continue;
                    }

                    foreach (var mdComb in mdCombinations[mdWidth])
                    {
                        // The bottom row continues right after CR's last window.
                        if (!CheckInsolation(flatCr.WindowEndIndex + 1, mdComb))
                        {
                            continue;
                        }

                        foreach (var tlw in flats.Where(f => f.FType == ApartmentLocation.TLW))
                        {
                            tlw.WindowStartIndex = hblockVerticalSteps - tlw.LeftWindows;
                            tlw.WindowEndIndex = tlw.WindowStartIndex + tlw.LeftWindows + tlw.RightWindows + numberOfSideWindows - 1;

                            // TLW must end exactly one index before the LLU and start after BL's
                            // last left window, so the two pieces cannot overlap.
                            if (tlw.WindowEndIndex + 1 != lluTop.WindowStartIndex || tlw.WindowStartIndex <= flatBl.WindowEndIndex || !CheckInsolation(tlw))
                            {
                                continue;
                            }

                            // Left-wall gap between BL and TLW, filled by ML flats starting at
                            // BL.WindowEndIndex + 1.
                            var mlWidth = hblockVerticalSteps - flatBl.LeftWindows - tlw.LeftWindows;

                            if (mlWidth >= mlCombinations.Count)
                            {
                                continue;
                            }

                            foreach (var mlComb in mlCombinations[mlWidth])
                            {
                                if (!CheckInsolation(flatBl.WindowEndIndex + 1, mlComb))
                                {
                                    continue;
                                }

                                // A full CR already holds both wall windows, so only the
                                // placeholder is tried; a CRD is paired with each CRU in turn.
                                var crus = flats.Where(f => f.FType == ApartmentLocation.CRU);
                                if (flatCr.FType == ApartmentLocation.CR)
                                {
                                    crus = NothingList;
                                }

                                foreach (var cru in crus)
                                {
                                    // The placeholder only needs a start so the top-row gap is
                                    // measured up to CR itself.
                                    if (cru.FType == ApartmentLocation.Nothing)
                                    {
                                        cru.WindowStartIndex = flatCr.WindowStartIndex;
                                    }
                                    else
                                    {
                                        // A CRU ends just before the CRD and takes the remaining
                                        // wall window plus its top windows.
                                        cru.WindowEndIndex = flatCr.WindowStartIndex - 1;
                                        cru.WindowStartIndex = flatCr.WindowStartIndex - (numberOfSideWindows / 2) - cru.TopWindows;
                                    }

                                    if (cru.WindowStartIndex <= lluTop.WindowEndIndex || !CheckInsolation(cru))
                                    {
                                        continue;
                                    }

                                    // Top-row gap between the LLU and CRU (or CR).
                                    var muWidth = cru.WindowStartIndex - lluTop.WindowEndIndex - 1;

                                    if (muWidth >= muCombinations.Count)
                                    {
                                        continue;
                                    }

                                    foreach (var muComb in muCombinations[muWidth])
                                    {
                                        if (!CheckInsolation(lluTop.WindowEndIndex + 1, muComb))
                                        {
                                            continue;
                                        }

                                        // Reached only when every piece passed, so the block has
                                        // at least one valid layout.
                                        this.InsolationResult = true;

                                        // Assembled in ring order from BL, leaving out placeholder
                                        // rows and pieces.
                                        var roomCombFc = new List<FlatContainer>() { flatBl };

                                        if (!mlComb.Any(f => f.FType == ApartmentLocation.Nothing))
                                        {
                                            roomCombFc.AddRange(mlComb);
                                        }

                                        if (tlw.FType != ApartmentLocation.Nothing)
                                        {
                                            roomCombFc.Add(tlw);
                                        }

                                        roomCombFc.Add(lluTop);

                                        if (!muComb.Any(f => f.FType == ApartmentLocation.Nothing))
                                        {
                                            roomCombFc.AddRange(muComb);
                                        }

                                        if (cru.FType != ApartmentLocation.Nothing)
                                        {
                                            roomCombFc.Add(cru);
                                        }

                                        roomCombFc.Add(flatCr);

                                        if (!mdComb.Any(f => f.FType == ApartmentLocation.Nothing))
                                        {
                                            roomCombFc.AddRange(mdComb);
                                        }

                                        var roomComb = roomCombFc.Select(f => f.Id).ToList();
                                        SuccessfulCombinations.Add(roomComb);

                                        var kvartCode = GetKvartCode(roomCombFc, HbType);

                                        // The group is created on first use of a code; later
                                        // layouts with the same mix are appended to it.
                                        if (!SuccessfulCombinationsOfFlatContainers.ContainsKey(kvartCode))
                                        {
                                            SuccessfulCombinationsOfFlatContainers.Add(kvartCode, new List<List<FlatContainer>>());
                                        }

                                        SuccessfulCombinationsOfFlatContainers[kvartCode].Add(roomCombFc);
                                        // When only asking whether any layout exists, stop at the
                                        // first; both collections then hold exactly that one
                                        // layout.
                                        if (onlyCheckInsolation)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Regular layout: a CL or CLD at the left end, a CR or CRD at the right end, an optional
        /// CLU/CRU beside the D variants, top MU rows on both sides of a centred LLU, and a bottom
        /// MD row. The arithmetic puts the left wall at 0 and 1, the top row from 2 up to Count / 2
        /// − 1, the right wall at Count / 2 and the next index, and the bottom row after that up to
        /// the ring's end.
        /// </summary>
        private void GenerateRegularCombinations(bool onlyCheckInsolation, List<string> aptCodes)
        {
            var flats = aptCodes.Select(s => new FlatContainer(s)).ToList();

            // Only LLU codes whose TopWindows equals lluSteps are kept; ToList takes a copy first
            // so the loop can remove from flats.
            foreach (var fl in flats.Where(f => f.FType == ApartmentLocation.LLU).Where(f => f.TopWindows != lluSteps).ToList())
            {
                flats.Remove(fl);
            }

            // The first remaining LLU is used; without one the method throws with a message naming
            // the requested size.
            var lluFlat = flats.Where(f => f.FType == ApartmentLocation.LLU).FirstOrDefault();

            if (lluFlat == null)
            {
                throw new Exception($"В aptConfit нет ллу размером {lluSteps} шагов");
            }

            // The LLU is centred on the top row, rounding the left gap down: H = 8 with lluSteps =
            // 2 gives start 2 + 3 = 5 and end 6.
            lluFlat.WindowStartIndex = numberOfSideWindows + (int)Math.Floor((hblockHorisontalSteps - lluSteps) / 2.0);
            lluFlat.WindowEndIndex = lluFlat.WindowStartIndex + lluSteps - 1;

            var mdCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MD).ToList(), hblockHorisontalSteps - 2, HblockSide.Bottom);
            // Each top MU row is at most the larger half of the space beside the LLU: H = 9 with
            // lluSteps = 2 gives ceil(3.5) = 4.
            var muCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MU).ToList(), (int)Math.Ceiling((hblockHorisontalSteps - lluSteps) / 2.0), HblockSide.Top);

            foreach (var flatC in flats.Where(f => f.FType == ApartmentLocation.CL || f.FType == ApartmentLocation.CLD))
            {
                // CL wraps from its bottom windows at the ring's end to its last top window; e.g.
                // Count 20 with 2 bottom and 2 top windows gives 18..3, both wall windows
                // included. CLD ends at 0, taking one wall window and leaving index 1 for a CLU.
                flatC.WindowStartIndex = WinInsolComb.Count - flatC.BottomWindows;
                flatC.WindowEndIndex = flatC.FType == ApartmentLocation.CL ? numberOfSideWindows + flatC.TopWindows - 1 : (numberOfSideWindows / 2) - 1;

                if (!CheckInsolation(flatC))
                {
                    continue;
                }

                foreach (var flatCr in flats.Where(f => f.FType == ApartmentLocation.CR || f.FType == ApartmentLocation.CRD))
                {
                    // Mirror of the left end around Count / 2: CR spans its top windows, both
                    // right wall windows and its bottom windows; CRD starts one wall window later.
                    flatCr.WindowStartIndex = flatCr.FType == ApartmentLocation.CR ? WinInsolComb.Count / 2 - flatCr.TopWindows : (WinInsolComb.Count / 2) + (numberOfSideWindows / 2);
                    flatCr.WindowEndIndex = (WinInsolComb.Count / 2) + numberOfSideWindows + flatCr.BottomWindows - 1;

                    if (!CheckInsolation(flatCr))
                    {
                        continue;
                    }

                    var mdWith = hblockHorisontalSteps - flatC.BottomWindows - flatCr.BottomWindows;

                    // Skips widths wider than any bottom row and end pieces whose bottom windows
                    // together exceed H.
                    if (mdWith >= mdCombinations.Count || mdWith < 0)
                    {
                        continue;
                    }

                    foreach (var mdComb in mdCombinations[mdWith])
                    {
                        if (!CheckInsolation(flatCr.WindowEndIndex + 1, mdComb))
                        {
                            continue;
                        }

                        var clus = flats.Where(f => f.FType == ApartmentLocation.CLU);
                        // A full CL needs no CLU, so only the placeholder is tried; its end is set
                        // to CL's so the left top row begins right after CL.
                        if (flatC.FType == ApartmentLocation.CL)
                        {
                            clus = NothingList;
                        }

                        foreach (var clu in clus)
                        {
                            if (clu.FType == ApartmentLocation.Nothing)
                            {
                                clu.WindowEndIndex = flatC.WindowEndIndex;
                            }
                            else
                            {
                                // CLU takes the wall window after CLD (index 1) plus its top
                                // windows.
                                clu.WindowStartIndex = flatC.WindowEndIndex + 1;
                                clu.WindowEndIndex = flatC.WindowEndIndex + (numberOfSideWindows / 2) + clu.TopWindows;
                            }

                            // The left end must stop before the LLU; the gap up to it is the left
                            // MU width.
                            if (clu.WindowEndIndex >= lluFlat.WindowStartIndex || !CheckInsolation(clu))
                            {
                                continue;
                            }

                            var muWidth = lluFlat.WindowStartIndex - clu.WindowEndIndex - 1;

                            if (muWidth >= muCombinations.Count)
                            {
                                continue;
                            }

                            foreach (var muComb in muCombinations[muWidth])
                            {
                                if (!CheckInsolation(clu.WindowEndIndex + 1, muComb))
                                {
                                    continue;
                                }

                                var crus = flats.Where(f => f.FType == ApartmentLocation.CRU);
                                if (flatCr.FType == ApartmentLocation.CR)
                                {
                                    crus = NothingList;
                                }

                                foreach (var cru in crus)
                                {
                                    if (cru.FType == ApartmentLocation.Nothing)
                                    {
                                        cru.WindowStartIndex = flatCr.WindowStartIndex;
                                    }
                                    else
                                    {
                                        cru.WindowEndIndex = flatCr.WindowStartIndex - 1;
                                        cru.WindowStartIndex = flatCr.WindowStartIndex - (numberOfSideWindows / 2) - cru.TopWindows;
                                    }

                                    // Same rule on the right: CRU, or CR itself, must start after
                                    // the LLU.
                                    if (cru.WindowStartIndex <= lluFlat.WindowEndIndex || !CheckInsolation(cru))
                                    {
                                        continue;
                                    }

                                    // muWidth is reused for the right-hand top row.
                                    muWidth = cru.WindowStartIndex - lluFlat.WindowEndIndex - 1;

                                    if (muWidth >= muCombinations.Count)
                                    {
                                        continue;
                                    }

                                    foreach (var muCombRight in muCombinations[muWidth])
                                    {
                                        if (!CheckInsolation(lluFlat.WindowEndIndex + 1, muCombRight))
                                        {
                                            continue;
                                        }

                                        this.InsolationResult = true;

                                        // Ring order: CL, CLU, left MU, LLU, right MU, CRU, CR,
                                        // bottom MD, with placeholders left out.
                                        var roomCombFc = new List<FlatContainer>() { flatC };

                                        if (clu.FType != ApartmentLocation.Nothing)
                                        {
                                            roomCombFc.Add(clu);
                                        }

                                        if (!muComb.Any(f => f.FType == ApartmentLocation.Nothing))
                                        {
                                            roomCombFc.AddRange(muComb);
                                        }

                                        roomCombFc.Add(lluFlat);

                                        if (!muCombRight.Any(f => f.FType == ApartmentLocation.Nothing))
                                        {
                                            roomCombFc.AddRange(muCombRight);
                                        }

                                        if (cru.FType != ApartmentLocation.Nothing)
                                        {
                                            roomCombFc.Add(cru);
                                        }

                                        roomCombFc.Add(flatCr);

                                        if (!mdComb.Any(f => f.FType == ApartmentLocation.Nothing))
                                        {
                                            roomCombFc.AddRange(mdComb);
                                        }

                                        var roomComb = roomCombFc.Select(f => f.Id).ToList();
                                        SuccessfulCombinations.Add(roomComb);

                                        var kvartCode = GetKvartCode(roomCombFc, HbType);

                                        if (!SuccessfulCombinationsOfFlatContainers.ContainsKey(kvartCode))
                                        {
                                            SuccessfulCombinationsOfFlatContainers.Add(kvartCode, new List<List<FlatContainer>>());
                                        }

                                        SuccessfulCombinationsOfFlatContainers[kvartCode].Add(roomCombFc);
                                        if (onlyCheckInsolation)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tower layout: four corner pieces BL, BR, TL, TR, middle rows on all four sides (MD, ML,
        /// MU, MR), and a top-row LLU only when lluTopSteps &gt; 0. The arithmetic runs the ring
        /// from BL's left windows at 0 up the left side to TL, along the top to TR, down the right
        /// side to BR, then along the bottom to the last index.
        /// </summary>
        private void GenerateTowerCombinations(bool onlyCheckInsolation, List<string> aptCodes, int lluTopSteps)
        {
            var flats = aptCodes.Select(s => new FlatContainer(s)).ToList();

            // This LLU gets no window range and is never checked; it only enters the assembled
            // list by its id.
            var lluTop = new FlatContainer { Id = "LLU_0000", FType = ApartmentLocation.LLU };

            // With lluTopSteps 1 the id becomes "LLU_0100".
            if (lluTopSteps > 0)
            {
                lluTop.Id = $"LLU_0{lluTopSteps}00";
            }

            // Every middle row may span at most its side length minus 4.
            var mdCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MD).ToList(), hblockHorisontalSteps - 4, HblockSide.Bottom);
            var muCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MU).ToList(), hblockHorisontalSteps - 4, HblockSide.Top);
            var mlCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.ML).ToList(), hblockVerticalSteps - 4, HblockSide.Left);
            var mrCombinations = GetRowCombinations(flats.Where(f => f.FType == ApartmentLocation.MR).ToList(), hblockVerticalSteps - 4, HblockSide.Right);

            foreach (var flatBl in flats.Where(f => f.FType == ApartmentLocation.BL))
            {
                flatBl.WindowStartIndex = WinInsolComb.Count - flatBl.BottomWindows;
                flatBl.WindowEndIndex = flatBl.LeftWindows - 1;

                if (!CheckInsolation(flatBl))
                {
                    continue;
                }

                foreach (var flatBr in flats.Where(f => f.FType == ApartmentLocation.BR))
                {
                    // BR's right windows end at Count − H − 1 and its bottom windows start at
                    // Count − H.
                    flatBr.WindowStartIndex = WinInsolComb.Count - hblockHorisontalSteps - flatBr.RightWindows;
                    flatBr.WindowEndIndex = WinInsolComb.Count - hblockHorisontalSteps + flatBr.BottomWindows - 1;

                    if (!CheckInsolation(flatBr))
                    {
                        continue;
                    }

                    // Bottom gap between BL and BR, checked from just after BR's last bottom
                    // window.
                    var mdWith = hblockHorisontalSteps - flatBl.BottomWindows - flatBr.BottomWindows;

                    if (mdWith >= mdCombinations.Count || mdWith < 0)
                    {
                        continue;
                    }

                    foreach (var mdComb in mdCombinations[mdWith])
                    {
                        if (!CheckInsolation(flatBr.WindowEndIndex + 1, mdComb))
                        {
                            continue;
                        }

                        foreach (var tl in flats.Where(f => f.FType == ApartmentLocation.TL))
                        {
                            // TL's left windows end at V − 1 and its top windows follow; it must
                            // start above BL's last window.
                            tl.WindowStartIndex = hblockVerticalSteps - tl.LeftWindows;
                            tl.WindowEndIndex = tl.WindowStartIndex + tl.LeftWindows + tl.TopWindows - 1;

                            if (tl.WindowStartIndex <= flatBl.WindowEndIndex || !CheckInsolation(tl))
                            {
                                continue;
                            }

                            // Left-wall gap between BL and TL; a negative gap means the corners
                            // overlap and the branch is skipped.
                            var mlWith = hblockVerticalSteps - flatBl.LeftWindows - tl.LeftWindows;

                            if (mlWith < 0)
                            {
                                continue;
                            }

                            foreach (var mlComb in mlCombinations[mlWith])
                            {
                                if (!CheckInsolation(flatBl.WindowEndIndex + 1, mlComb))
                                {
                                    continue;
                                }

                                foreach (var tr in flats.Where(f => f.FType == ApartmentLocation.TR))
                                {
                                    // TR's top windows end at Count − H − V − 1 and its right
                                    // windows follow; e.g. Count 20, H 4, V 6 with one top and two
                                    // right windows give 9..11.
                                    tr.WindowStartIndex = WinInsolComb.Count - hblockHorisontalSteps - hblockVerticalSteps - tr.TopWindows;
                                    tr.WindowEndIndex = tr.WindowStartIndex + tr.TopWindows + tr.RightWindows - 1;

                                    if (!CheckInsolation(tr))
                                    {
                                        continue;
                                    }

                                    var muWidth = 0;

                                    // With an LLU on the top row, only TRs with exactly 2 top
                                    // windows are tried, and the LLU's steps come out of the
                                    // top-row width.
                                    if (lluTopSteps > 0)
                                    {
                                        if (tr.TopWindows != 2)
                                        {
                                            continue;
                                        }

                                        muWidth = hblockHorisontalSteps - tl.TopWindows - tr.TopWindows - lluTopSteps;

                                        if (muWidth >= muCombinations.Count)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Without an LLU the whole gap between TL and TR belongs
                                        // to MU.
                                        muWidth = hblockHorisontalSteps - tl.TopWindows - tr.TopWindows;
                                    }

                                    if (muWidth < 0)
                                    {
                                        continue;
                                    }

                                    foreach (var muComb in muCombinations[muWidth])
                                    {
                                        // The MU row is checked from just after TL; the LLU is
                                        // listed after MU but has no indices of its own.
                                        if (!CheckInsolation(tl.WindowEndIndex + 1, muComb))
                                        {
                                            continue;
                                        }

                                        // Right-wall gap between TR and BR, filled by MR flats
                                        // from TR.WindowEndIndex + 1 toward BR.
                                        var mrWidth = hblockVerticalSteps - flatBr.RightWindows - tr.RightWindows;

                                        if (mrWidth < 0)
                                        {
                                            continue;
                                        }

                                        foreach (var mrComb in mrCombinations[mrWidth])
                                        {
                                            if (!CheckInsolation(tr.WindowEndIndex + 1, mrComb))
                                            {
                                                continue;
                                            }

                                            this.InsolationResult = true;

                                            // Every part is added in ring order, then RemoveAll
                                            // drops the placeholder containers of empty rows.
                                            var roomCombFc = new List<FlatContainer>() { flatBl };

                                            roomCombFc.AddRange(mlComb);
                                            roomCombFc.Add(tl);
                                            roomCombFc.AddRange(muComb);
                                            if (lluTopSteps > 0)
                                            {
                                                roomCombFc.Add(lluTop);
                                            }

                                            roomCombFc.Add(tr);
                                            roomCombFc.AddRange(mrComb);
                                            roomCombFc.Add(flatBr);
                                            roomCombFc.AddRange(mdComb);
                                            roomCombFc.RemoveAll(f => f.FType == ApartmentLocation.Nothing);

                                            var roomComb = roomCombFc.Select(f => f.Id).ToList();
                                            SuccessfulCombinations.Add(roomComb);

                                            var kvartCode = GetKvartCode(roomCombFc, HbType);

                                            if (!SuccessfulCombinationsOfFlatContainers.ContainsKey(kvartCode))
                                            {
                                                SuccessfulCombinationsOfFlatContainers.Add(kvartCode, new List<List<FlatContainer>>());
                                            }

                                            SuccessfulCombinationsOfFlatContainers[kvartCode].Add(roomCombFc);
                                            if (onlyCheckInsolation)
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
