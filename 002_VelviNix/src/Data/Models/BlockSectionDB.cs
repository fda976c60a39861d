/*
 * Size and type data for one block section, stored as an element of ProjectBlocks.BlockSectionDBs
 * and carrying no Id of its own.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VelviNix.Data.MongoDb;
using VelviNix.Kvartirografiya;

namespace VelviNix.Data.Models
{
    public class BlockSectionDB
    {
        public string Name { get; set; }
        public string Size { get; set; }
        public string HBType { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }
        public double WidthCorner { get; set; }
        public double SmallCornerSide { get; set; }
        /// <summary>
        /// Free-form string values keyed by name; null unless a caller assigns a dictionary.
        /// </summary>
        public Dictionary<string , string> Prop { get; set; }
    }
}
