/*
 * Plain data classes describing an apartment configuration. AptConfiguration pairs AptData with
 * string settings, AptData maps flat sizes to area ratios and holds contours, and each contour
 * holds its lines, room count and block types. Every constructor is empty, so all lists and
 * dictionaries start null until a caller assigns them.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    public class AptConfiguration
    {
        public AptData AptData { get; set; }
        public Dictionary<string, string> Settings { get; set; }

        public AptConfiguration()
        { }
    }

    public class AptContour
    {
        public string Id { get; set; }
        public List<AptLine> Lines { get; set; }
        public double RoomCount { get; set; }
        public List<HBlockType> HBlockTypes { get; set; }

        /// <summary>
        /// The display text is the Id alone, so a contour without an Id shows as null.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }

        public AptContour()
        { }
    }

    public class AptData
    {
        public Dictionary<Kvartirografiya.FlatSize, double> AreaRatio { get; set; }

        public List<AptContour> Contours { get; set; }

        public AptData()
        { }
    }

    public class AptLine
    {
        public LineDirection LineDirection { get; set; }
        public string LineSize { get; set; }
        public int Windows { get; set; }
        public WindowDirection WinDirection { get; set; }
        /// <summary>
        /// Distance from the shorster side to the door
        /// </summary>
        public string DoorDistance { get; set; }

        public AptLine()
        { }
    }
}
