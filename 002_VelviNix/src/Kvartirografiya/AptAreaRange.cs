/*
 * Holds a pair of area bounds that are set only by the constructor. ToString prints them as
 * "From-To", e.g. "40-55"; no order between the bounds is enforced.
 */
namespace VelviNix.Kvartirografiya
{
    public class AptAreaRange
    {
        public double From { get; private set; }
        public double To { get; private set; }

        public AptAreaRange(double from, double to)
        {
            From = from;
            To = to;
        }

        public override string ToString()
        {
            return $"{From}-{To}";
        }
    }
}
