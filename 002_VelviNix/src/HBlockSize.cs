/*
 * Parses a size string by its digit runs: one number sets only LengthInSteps, two numbers set
 * WidthInSteps then LengthInSteps, and any other count leaves both null. The first L or R letter
 * becomes CornerOrientation, so "12x20L" gives width 12, length 20 and orientation "L".
 */
using System;
using System.Text.RegularExpressions;

namespace VelviNix {
    public class HBlockSize {
        public int?   WidthInSteps    { get; }
        public int?   LengthInSteps   { get; }
        public string CornerOrientation { get; }

        public HBlockSize() { }

        public HBlockSize(string sizeString) {
            if (sizeString == null) return;
            var sizeNumbers = Regex.Matches(sizeString, @"\d+");
            var findCorner = Regex.Matches(sizeString, @"[LR]");

            if (sizeNumbers.Count == 1) LengthInSteps = Convert.ToInt32(sizeNumbers[0].ToString());

            else if (sizeNumbers.Count == 2) {
                WidthInSteps = Convert.ToInt32(sizeNumbers[0].ToString());
                LengthInSteps = Convert.ToInt32(sizeNumbers[1].ToString());
            }

            if (findCorner.Count != 0) CornerOrientation = findCorner[0].ToString();
        }
    }
}
