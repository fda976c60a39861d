/*
 * Builds a DbCellLayout used as a query filter. It either parses a tile description string into
 * type, size, length and vertical widths, or takes type, size and rounded dimensions from an
 * HBlock. ToString lists every non-null property except the ObjectId as "Name: value" pairs joined
 * by semicolons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using VelviNix.Data;
using VelviNix.Data.MongoDb;
using MongoDB.Bson;
using VelviNix.Extensions;

namespace VelviNix.Kvartirografiya
{
    public class DbCellLayoutFilter : DbCellLayout
    {
        /// <summary>
        /// Создает фильтр на основе строки-описания из таба плиток.
        /// </summary>
        /// <param name="hblockDescription">Строка-описание из таба плиток.</param>
        public DbCellLayoutFilter(string hblockDescription)
        {
            if (hblockDescription == null)
            {
                throw new ArgumentNullException("hblockDescription");
            }

            // Fields are underscore-separated: standard, type, size, top, corridor and bottom
            // widths, an optional corner width, then the length. "A_B_C_6000_1800_6000_24000" has
            // no corner width and a length of 24000, while "A_B_C_6000_1800_6000_900_24000" has a
            // corner width of 900. Only the start is anchored, so any text after the length digits
            // is ignored.
            string pattern = "^(?<standard>[^_]+)_(?<hblockType>[^_]+)_(?<size>[^_]+)_" +
                             "(?<topWidth>\\d+)_(?<corridorWidth>\\d+)_(?<bottomWidth>\\d+)_?" +
                             "(?<cornerWidth>\\d+)?_(?<length>\\d+)";
            Match match = Regex.Match(hblockDescription, pattern);

            if (!match.Success)
            {
                throw new Exception("Невозможно распарсить строку " + hblockDescription);
            }

            this.HblockType = match.Groups["hblockType"].Value;
            this.HblockSize = match.Groups["size"].Value;
            // Any number above 65535 makes ushort.Parse throw OverflowException.
            HorizontalLength = ushort.Parse(match.Groups["length"].Value);

            //только один вертикальный габарит
            UInt16 topWidth = UInt16.Parse(match.Groups["topWidth"].Value);
            UInt16 corridorWidth = UInt16.Parse(match.Groups["corridorWidth"].Value);
            UInt16 bottomWidth = UInt16.Parse(match.Groups["bottomWidth"].Value);
            // VerticalMiddle is ordered bottom, corridor, top, with the corner width appended last
            // when present, e.g. 6000,1800,6000,900.
            List<ushort> verticalSteps = new List<ushort>() { bottomWidth, corridorWidth, topWidth };

            //Есть угловое окно?
            if (match.Groups["cornerWidth"].Success)
            {
                UInt16 cornerWidth = UInt16.Parse(match.Groups["cornerWidth"].Value);
                verticalSteps.Add(cornerWidth);
            }

            this.VerticalMiddle = verticalSteps.ToArray();
        }

        /// <summary>
        /// Создает фильтр на основе решетки данных плиточного дома.
        /// </summary>
        /// <param name="hBlock">Габариты плиточного дома.</param>
        public DbCellLayoutFilter(HBlock hBlock)
        {
            if (hBlock == null)
            {
                throw new ArgumentNullException("hBlock");
            }

            HblockType = hBlock.HBlockType.ToString();
            HblockSize = hBlock.Size;
            // Math.Round uses banker's rounding before the cast, so 24000.5 becomes 24000 and
            // 24001.5 becomes 24002. All step arrays stay null for this constructor.
            HorizontalLength = (ushort)Math.Round(hBlock.GetLongitudeSize());
            VerticalLength = (ushort)Math.Round(hBlock.GetLattitudeSize());
        }

        public override string ToString()
        {
            // GetProperties also returns the public properties inherited from DbCellLayout, in
            // whatever order reflection gives. Null arrays and the ObjectId Id are skipped, while
            // ushort lengths are printed even when they are 0, e.g. "HblockType: B;
            // HorizontalLength: 24000; VerticalMiddle: 6000,1800,6000" in some order.
            PropertyInfo[] propertyInfos = typeof(DbCellLayoutFilter).GetProperties();
            StringBuilder sb = new StringBuilder();

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                object value = propertyInfo.GetValue(this);

                if (value == null || value is ObjectId)
                {
                    continue;
                }

                if (sb.Length > 0)
                {
                    sb.Append("; ");
                }

                sb.Append(propertyInfo.Name);
                sb.Append(": ");

                // Doubles are rounded to whole numbers, step arrays are listed by value; any other
                // value uses its own ToString.
                if (value is double)
                {
                    double doubleValue = (double)value;
                    sb.Append(Math.Round(doubleValue));
                    continue;
                }

                IEnumerable<ushort> stepList = value as IEnumerable<ushort>;
                if (stepList != null)
                {
                    var roundedValues = from n in stepList
                                        select Math.Round((double)n);

                    string stringValue = string.Join(",", roundedValues);
                    sb.Append(stringValue);
                    continue;
                }

                sb.Append(value.ToString());

            }

            return sb.ToString();
        }
    }
}
