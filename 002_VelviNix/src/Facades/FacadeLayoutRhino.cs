/*
 * Turns a computed FacadeLayout into placements for Rhino. Each layout block is matched to every
 * full block name that begins with its name, and each match becomes a RhinoBlock positioned on the
 * facade plane. The copy constructor clones the placements and shares the layout.
 */
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Facades
{
    public class FacadeLayoutRhino
    {
        public List<RhinoBlock> RhinoBlocks { get; set; }

        public Plane BasePlane { get; set; }

        public FacadeLayout FacadeLayout { get; }

        public FacadeLayoutRhino(FacadeLayout facadeLayout, Plane plane, HashSet<string> fullBlockNames)
        {
            // With a null layout, every property keeps its default and RhinoBlocks stays null.
            if (facadeLayout == null)
            {
                return;
            }

            FacadeLayout = facadeLayout;
            BasePlane = plane;
            RhinoBlocks = new List<RhinoBlock>();
            foreach (var fBlock in facadeLayout.Blocks)
            {
                //если одному фасадному блоку в паттерне соответствует несколько блоков из базы
                foreach (var blockName in fullBlockNames.Where(n => n.StartsWith(fBlock.Name)).ToList())
                {
                    RhinoBlock rBlock = new RhinoBlock(fBlock, blockName, plane);
                    RhinoBlocks.Add(rBlock);
                }
            }
        }

        /// <summary>
        /// Each RhinoBlock is rebuilt through its copy constructor, while FacadeLayout stays the
        /// same reference as in the source.
        /// </summary>
        public FacadeLayoutRhino(FacadeLayoutRhino other)
        {
            if (other == null)
            {
                return;
            }

            RhinoBlocks = other.RhinoBlocks?.Select(b => new RhinoBlock(b)).ToList();
            BasePlane = other.BasePlane;
            FacadeLayout = other.FacadeLayout;
        }
    }
}
