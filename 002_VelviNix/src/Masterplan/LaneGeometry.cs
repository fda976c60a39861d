/*
 * Pairs a Lane with the Element objects drawn for it.
 */
using System.Collections.Generic;
namespace VelviNix.Masterplan
{
    public class LaneGeometry
    {
        public Lane Lane { get; set; }
        public List<Element> Elements { get; set; }

        public LaneGeometry()
        {
        }
    }
}
