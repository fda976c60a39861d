/*
 * Block geometry contract: outline polylines, a corridor center line with its width, and the
 * insolation points to evaluate.
 */
using Rhino.Geometry;
using System.Collections.Generic;


namespace VelviNix.UniversalUnitMix
{
    public interface IHblockBoundary
    {
        Polyline Boundary { get; set; }
        Polyline LluBoundary { get; set; }
        Polyline CoridorCenterLine { get; set; }
        double CoridorWidth { get; set; }
        List<IInsolationPoint> InsolationPoints { get; set; }
    }
}
