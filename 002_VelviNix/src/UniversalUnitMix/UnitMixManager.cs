/*
 * The unit-mix manager creates an AreaUnroll from an HBlock boundary. The AreaUnroll fills
 * AreaSegments by calling Unroll on that boundary during construction, while UnitAreaSegments and
 * Multiplier are left unset. Each AreaSegment pairs a length with an insolation result.
 */
using System.Collections.Generic;

namespace VelviNix.UniversalUnitMix
{
    public class UnitMixManager
    {
        public UnitMixManager(IHblockBoundary hblockBoundary, Kvartirografiya.Kvartirografiya kvartirografiyaRequired)
        {
            var areaUnroll = new AreaUnroll(hblockBoundary);
        }
    }
    
    public partial class AreaUnroll
    {
        public List<AreaSegment> AreaSegments { get; set; }
        public List<List<AreaSegment>> UnitAreaSegments { get; set; }
        public double Multiplier { get; set; }

        public AreaUnroll(IHblockBoundary hblockBoundary)
        {
            AreaSegments = Unroll(hblockBoundary);
        }
    }
    
    public struct AreaSegment
    {
        /// <summary>
        /// A ushort length holds only whole values from 0 to 65535.
        /// </summary>
        public ushort Length { get; set; }
        public InsolationCheck InsolationResult { get; set; }
    }
}
