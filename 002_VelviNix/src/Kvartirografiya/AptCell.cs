/*
 * Builds an apartment cell from a module code string by parsing three parts with regular
 * expressions: an anchor corner, a scale factor and a scale side. Each part falls back to a
 * default when its pattern is absent: anchor BL, scale 1, side Unset. The default constructor
 * creates an empty ContainerOrigin. The copy constructor copies the three values.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya
{
    public class AptCell
    {
        public ContainerOrigin Origin { get; set; }
        public ScaleSide ScaleAnchor { get; set; }
        public double Scale { get; set; } = 1;

        public AptCell()
        {
            Origin = new ContainerOrigin();
        }

        public AptCell(AptCell other)
        {
            if (other == null)
            {
                // When given null, the new cell keeps Origin null and Scale at its default of 1.
                return;
            }

            Origin = other.Origin;
            Scale = other.Scale;
            ScaleAnchor = other.ScaleAnchor;
        }

        public AptCell(string cellModuleCode)
        {
            var anchor = ParseAptCellAnchorOrReturnDefault(cellModuleCode);
            Origin = new ContainerOrigin(anchor);
            Scale = ParseAptCellScaleOrReturnDefault(cellModuleCode);
            ScaleAnchor = ParseAptCellScaleSide(cellModuleCode);
        }

        private static string ParseAptCellAnchorOrReturnDefault(string cellModuleCode)
        {
            //Парсинг опорной точки
            var anchorRegex = new Regex("^(TL|TR|BL|BR)");
            // The anchor must be at the very start of the code. "XTL…" does not match and falls
            // back to BL.
            var anchorMatch = anchorRegex.Match(cellModuleCode);
            if (anchorMatch.Success)
            {
                return anchorMatch.Value;
            }
            return "BL";
        }

        private static double ParseAptCellScaleOrReturnDefault(string cellModuleCode)
        {
            //Парсинг коэффициента сжатия
            var scaleRegex = new Regex(@"\d+(\.\d+)?");
            var scaleMatch = scaleRegex.Match(cellModuleCode);
            if (scaleMatch.Success)
            {
                // The first number in the string is taken, but only its fractional digits are
                // used. For example, "TL0.75L" gives 0.75 and "BR1.5U" gives 0.5.
                var scaleNumberArr = scaleMatch.Value.Split('.');
                if (scaleNumberArr.Length == 2)
                {
                    return System.Convert.ToDouble("0." + scaleNumberArr[1], CultureInfo.InvariantCulture);
                }
            }
            // A number without a decimal point, or no number at all, gives scale 1.
            return 1;
        }

        private static ScaleSide ParseAptCellScaleSide(string cellModuleCode)
        {
            //Парсинг стороны сжатия
            var scaleSideRegex = new Regex(@"(?<=\d)[LURD]");
            // The side is the first L, U, R or D that directly follows a digit, so "TL0.75L" gives
            // L. The letter is then parsed as a ScaleSide member by name.
            var scaleSideMatch = scaleSideRegex.Match(cellModuleCode);
            if (scaleSideMatch.Success)
            {
                return (ScaleSide) System.Enum.Parse(typeof(ScaleSide), scaleSideMatch.Value);
            }
            return ScaleSide.Unset;
        }
    }
}
