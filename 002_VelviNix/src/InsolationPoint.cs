/*
 * Three-state insolation result, and an interface that pairs a 2D point with that result.
 */
using Rhino.Geometry;

namespace VelviNix
{
    public enum InsolationCheck
    { 
        False,
        Maybe, 
        OK,
    }
}

namespace VelviNix.UniversalUnitMix
{
    public interface IInsolationPoint
    {
        Point2d Point { get; set; }
        InsolationCheck InsolationResult { get; set; }
    }
}
