/*
 * Holds a site id, its UBlocks, its elements and string properties. The copy constructor builds
 * new lists of blocks and elements through their own copy constructors and a new properties
 * dictionary. The id/list constructor, by contrast, keeps the caller's list as it is.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;
using VelviNix.Data.Models;

namespace VelviNix
{
    public class Site
    {
        public string Id { get; set; }
        public List<UBlock> UBlocks { get; set; }
        public List<Element> Elements { get; set; }
        public Dictionary<string, string> Properties { get; set; }

        public Site()
        {
        }

        /// <summary>
        /// Creates duplicate of site
        /// </summary>
        /// <param name="site"></param>
        public Site(Site site)
        {
            if (site == null) return;
            Id = site.Id;
            // A null list in the source stays null in the copy instead of becoming an empty list.
            UBlocks = site.UBlocks?.Select(ub => new UBlock(ub)).ToList();
            Elements = site.Elements?.Select(el => new Element(el)).ToList();
            if (site.Properties != null) Properties = new Dictionary<string, string>(site.Properties);
        }

        public Site(string id, List<UBlock> uBlocks)
        {
            Id = id;
            // The list is stored by reference, so later changes the caller makes to it also show
            // up in this site.
            UBlocks = uBlocks;
        }
    }
}
