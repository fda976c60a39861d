/*
 * Sorts house blocks by importance for kvartirografiya and reports where each sorted block stood
 * in the input. It builds a new HBlock from each input and tags it with its input position under
 * the "originalIndex" property. It then sorts with SortByImportanceForKvartirografiya and reads
 * the tags back as the second output. Blocks of Undefined type raise an error message but are
 * still sorted and output.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using VelviNix;
using Jaldeza.Goo;

namespace Jaldeza.Utility
{
    public class GhSortHBlocks : GH_Component
    {
        public GhSortHBlocks()
          : base("Sort HBlocks", "SortHBlocks",
            "Sort HBlocks by importance for kvartirografiya",
            "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "HBlocks to sort", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "Sorted HBlocks", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Original Indices", "OI", "Sorted indices of original list", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var hblocks = new List<GH_HBlock>();
            // The return value is not checked; a missing or empty input leaves the list empty and
            // sets no outputs.
            DA.GetDataList(0, hblocks);

            if (!hblocks.Any())
            {
                return;
            }

            List<VelviNix.HBlock> hb_list = hblocks.Select(hb => new VelviNix.HBlock(hb.Value)).ToList();

            for (int i = 0; i < hb_list.Count; i++)
            {
                // Removing the key first lets a block that already carries "originalIndex", for
                // example from an earlier sort, be tagged again without a duplicate Add.
                hb_list[i].Properties.Remove("originalIndex");
                hb_list[i].Properties.Add("originalIndex", i.ToString());
            }

            var undefinedHBlocks = hb_list.Where(hblock => hblock.HBlockType == VelviNix.HBlockType.Undefined);
            if (undefinedHBlocks.Any())
            {
                // The message counts the undefined blocks, but processing goes on.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"{undefinedHBlocks.Count()} undefined hblocks were found");
            }

            var sortedHBlocks = hb_list.SortByImportanceForKvartirografiya();
            var sortedGHHBlocks = sortedHBlocks.Select(hb => new GH_HBlock(hb));



            DA.SetDataList(0, sortedGHHBlocks);
            // Tags are stored as strings and go to an integer output. Example: inputs [A, B, C]
            // sorted to [C, A, B] give indices 2, 0, 1.
            DA.SetDataList(1, sortedHBlocks.Select(h => h.Properties["originalIndex"]));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("63e03de6-1971-41fb-9e78-d417943270b6"); }
        }
    }
}
