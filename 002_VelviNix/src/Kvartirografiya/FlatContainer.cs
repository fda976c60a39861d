using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Represents cell layout instance
    /// </summary>
    public class FlatContainer
    {
        #region Id
        /// <summary>
        /// Instance unique identifier
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Windows on the left
        /// </summary>
        public int LeftWindows { get; set; }

        /// <summary>
        /// Windows on the top
        /// </summary>
        public int TopWindows { get; set; }

        /// <summary>
        /// Windows on the right
        /// </summary>
        public int RightWindows { get; private set; }

        /// <summary>
        /// Windows on the bottom
        /// </summary>
        public int BottomWindows { get; set; }
        #endregion

        /// <summary>
        /// Type of module layout
        /// </summary>
        public ApartmentLocation FType { get; set; }

        /// <summary>
        /// Number of apartment rooms
        /// </summary>
        public int NumberOfRooms { get; set; } = -1;

        /// <summary>
        /// Index of first window in the set
        /// </summary>
        public int WindowStartIndex { get; set; }
        /// <summary>
        /// Index of last window in the set
        /// </summary>
        public int WindowEndIndex { get; set; }

        /// <summary>
        /// Public constructor
        /// </summary>
        public FlatContainer()
        {

        }

        /// <summary>
        /// Preferred constructor
        /// </summary>
        /// <param name="code"></param>
        public FlatContainer(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                // A null or empty code leaves every property at its default, so Id stays null and
                // NumberOfRooms stays -1.
                return;
            }

            // Group 3 must hold exactly four digits; they are read below as left, top, right and
            // bottom window counts in that order, e.g. "3CL_0301" gives 0, 3, 0, 1 with 3 rooms.
            var matches = Regex.Match(code, @"(\d+)?(\w+)_(\d{4})");
            if (!matches.Success)
            {
                throw new ArgumentException($"{code} не совпадает с шаблоном CL_0301 или 3CL_0301");
            }

            ApartmentLocation atype;
            if (!Enum.TryParse(matches.Groups[2].Value, out atype))
            {
                throw new ArgumentException($"{matches.Groups[2].Value} не может быть распознано как ApartmentLocation");
            }
            FType = atype;

            var windows = matches.Groups[3].Value;

            // Each digit is one side's count, so every side is limited to 0..9 windows.
            LeftWindows = int.Parse(windows[0].ToString());
            TopWindows = int.Parse(windows[1].ToString());
            RightWindows = int.Parse(windows[2].ToString());
            BottomWindows = int.Parse(windows[3].ToString());
            // An explicit room prefix is kept as the Id; without one the derived room count is
            // prepended, so "CL_0301" and "3CL_0301" end up with the same Id.
            if (matches.Groups[1].Success)
            {
                NumberOfRooms = int.Parse(matches.Groups[1].Value);
                Id = code;
            }
            else
            {
                // Must run after the window counts and FType are set, since the default is
                // computed from them.
                NumberOfRooms = GetDefaultRoomCount();
                Id = NumberOfRooms.ToString() + code;
            }

            // Runs after the Id is built, so the refined CLD/CLU/CRD/CRU type never appears in the
            // Id. Top is checked first, so a code with both top and bottom zero becomes CLD or
            // CRD.
            switch (FType)
            {
                case ApartmentLocation.CL:
                    if (TopWindows == 0)
                    {
                        FType = ApartmentLocation.CLD;
                    }
                    else if (BottomWindows == 0)
                    {
                        FType = ApartmentLocation.CLU;
                    }
                    break;
                case ApartmentLocation.CR:
                    if (TopWindows == 0)
                    {
                        FType = ApartmentLocation.CRD;
                    }
                    else if (BottomWindows == 0)
                    {
                        FType = ApartmentLocation.CRU;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sum of all windows minus 2 for TL, TR, BL and BR, minus 1 for any other type, floored at
        /// 0. For example, "CL_0301" sums to 4 and gives 3 rooms, while a TL with the same digits
        /// gives 2.
        /// </summary>
        private int GetDefaultRoomCount()
        {
            var defaultRoomCount = TopWindows + BottomWindows + LeftWindows + RightWindows;
            if (FType == ApartmentLocation.TL || FType == ApartmentLocation.TR || FType == ApartmentLocation.BL || FType == ApartmentLocation.BR)
            {
                return Math.Max(defaultRoomCount - 2, 0);
            }
            else
            {
                return Math.Max(defaultRoomCount - 1, 0);
            }
        }

        /// <summary>
        /// Returns layout unique id
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Id;
        }
    }
}
