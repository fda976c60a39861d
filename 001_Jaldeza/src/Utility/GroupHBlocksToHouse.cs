/*
 * Groups a flat list of sections into houses and outputs one tree branch per group. Each section
 * is rebuilt from its goo value, and the list is passed to Util.FindHouseFromHBlocks with 1000 as
 * the second argument. Each returned group is written to its own path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Utility
{
    public class GroupHBlocksToHouse : GH_Component
    {
        public GroupHBlocksToHouse() :
            base("GroupHBlocksToHouse", "GroupHB", "Проверяет проходит ли планировка секции по инсоляции",
                "Jaldeza-new", "Utility")
        {
        }

        public override Guid ComponentGuid => new Guid("1A346C23-6F0A-4B37-BD70-82F214503BEF");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "House block", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "Сгруппированные секции", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var hblocksGoos = new List<GH_HBlock>();
            // With nothing connected, the solve produces no output.
            if (!DA.GetDataList(0, hblocksGoos)) return;
            var hblocks = hblocksGoos.Select(g => new HBlock(g.Value)).ToList();
            // An empty list also ends the solve, so no empty tree is output.
            if (!hblocks.Any()) return;
            var result = Util.FindHouseFromHBlocks(hblocks, 1000);
            var outputTree = new GH_Structure<GH_HBlock>();
            for (var i = 0; i < result.Count; i++)
                outputTree.AppendRange(result[i].Select(r => new GH_HBlock(r)), new GH_Path(i));
            DA.SetDataTree(0, outputTree);
        }
    }
}
