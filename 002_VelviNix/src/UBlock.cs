/*
 * Groups HBlocks, Elements and string properties under the id and plane held by ProtoElement. The
 * copy constructor builds new HBlock and Element objects from the source lists and creates a new
 * property dictionary. As a result, the copy's lists and dictionary are separate objects from the
 * source's.
 */
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    public class UBlock : ProtoElement
    {
        public List<HBlock> HBlocks { get; set; }
        public List<Element> Elements { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public UBlock() { }
        public UBlock(UBlock uBlock) : base(uBlock.Id, uBlock.Plane)
        {
            if (uBlock == null)
                return;
            HBlocks = uBlock.HBlocks?.Select(hb => new HBlock(hb)).ToList();
            Elements = uBlock.Elements?.Select(el => new Element(el)).ToList();
            if (uBlock.Properties != null)
                Properties = new Dictionary<string, string>(uBlock.Properties);
        }
        public UBlock(string id, Plane plane, List<HBlock> hblocks) : base(id, plane)
        {
            // With null hblocks, HBlocks stays null. Otherwise the given list is not kept, and
            // each entry is rebuilt with new HBlock(h).
            if (hblocks == null)
                return;
            HBlocks = hblocks?.Select(h => new HBlock(h)).ToList();
        }
    }
}
