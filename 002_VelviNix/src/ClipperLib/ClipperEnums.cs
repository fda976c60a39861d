/*
 * Option enumerations for polygon clipping and offsetting: the Boolean operation, fill rule,
 * subject or clip role, join style and end style; Direction and EdgeSide are internal to the
 * library.
 */
namespace ClipperLib
{
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    }

    internal enum Direction
    {
        dRightToLeft,
        dLeftToRight
    }

    internal enum EdgeSide
    {
        esLeft,
        esRight
    }

    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    }

    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    }

    public enum PolyFillType
    {
        /// <summary>
        /// Value 0, so an unset PolyFillType reads as even-odd.
        /// </summary>
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    }

    public enum PolyType
    {
        ptSubject,
        ptClip
    }
}
