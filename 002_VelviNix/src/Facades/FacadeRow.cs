/*
 * One pattern row: a module list plus the MinFloor and MaxFloor range that
 * FacadeLayout.FindCurrentRow interprets. The code-list constructor reads the range from the first
 * cell and keeps only valid modules. The constructor with explicit floors keeps every parsed
 * module, valid or not.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Facades
{
    public class FacadeRow
    {
        public List<FacadeModule> Modules { get; set; }

        public double MinFloor { get; set; }

        public double MaxFloor { get; set; }

        public int PositionIndex { get; set; }

        public ICollection<FacadePattern> FacadePatterns { get; set; }
        
        public FacadeRow()
        {
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            string modules = string.Empty;
            if (Modules != null)
            {
                modules = string.Join(",", Modules.Select(m => m.ToString()));
            }
// ReSharper disable once UseStringInterpolation
            return string.Format("{0}:{1} {2}", MinFloor, MaxFloor, modules);
        }

        public FacadeRow(List<string> moduleCodes)
        {
            if (moduleCodes == null || !moduleCodes.Any())
            {
                return;
            }

            // A null or empty list leaves Modules null and both floors at 0.
            SetRowPosition(moduleCodes.First());
            Modules = new List<FacadeModule>();
            foreach (var code in moduleCodes.Skip(1))
            {
                FacadeModule module = new FacadeModule(code);
                if (module.IsValid)
                {
                    Modules.Add(module);
                }
            }
        }

        public FacadeRow(List<string> moduleCodes, double minFloor, double maxFloor)
        {
            if (moduleCodes == null || !moduleCodes.Any())
            {
                return;
            }
            // No IsValid filter here, unlike the code-list constructor.
            Modules = moduleCodes.Select(mc => new FacadeModule(mc)).ToList();

            MinFloor = minFloor;
            MaxFloor = maxFloor;
        }

        /// <summary>
        /// A source without Modules gives a copy without Modules.
        /// </summary>
        public FacadeRow(FacadeRow facadeRow)
        {
            MinFloor = facadeRow.MinFloor;
            MaxFloor = facadeRow.MaxFloor;
            // Modules are copied one by one; PositionIndex and FacadePatterns are not copied.
            Modules = facadeRow.Modules?.Select(m => new FacadeModule(m)).ToList();
        }

        /// <summary>
        /// "min:max" sets each side separately, and an empty or unparsable side stays 0. "2:" gives
        /// minimum 2 with no upper limit, and ":-1" reaches the top floor. A lone number sets both
        /// bounds and makes a single-floor row. Unparsable text leaves both at 0, which
        /// FindCurrentRow accepts for every floor.
        /// </summary>
        private void SetRowPosition(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return;
            }
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
            const NumberStyles style = NumberStyles.Any;

            // The first group is greedy, so the last colon splits the range.
            Match match = Regex.Match(code, @"(.*):(.*)");
            if (match.Success)
            {
                var minPosition = match.Groups[1].Value;
                var maxPosition = match.Groups[2].Value;
                double minValue;
                if (!string.IsNullOrEmpty(minPosition))
                {
                    if (double.TryParse(minPosition, style, culture, out minValue))
                    {
                        MinFloor = minValue;
                    }
                }
                double maxValue;
                if (!string.IsNullOrEmpty(maxPosition))
                {
                    if (double.TryParse(maxPosition, style, culture, out maxValue))
                    {
                        MaxFloor = maxValue;
                        return;
                    }
                }
            }
            else
            {
                double value;
                if (double.TryParse(code, style, culture, out value))
                {
                    MinFloor = value;
                    MaxFloor = value;
                }
            }
        }
    }
}
