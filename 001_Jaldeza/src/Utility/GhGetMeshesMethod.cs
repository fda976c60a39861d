/*
 * Takes a list of section goo items and outputs the meshes that Util.GetMeshes builds from them.
 * Each goo's Value is wrapped in a new HBlock before the list is passed on, so the output is a
 * flat list with no tree structure.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Utility
{
    public class GhGetMeshesMethod : GH_Component
    {

        public GhGetMeshesMethod() : base("GetMeshesFromHBlocks",
            "GetMeshes", "Меши из секций", "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "Секция", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("MeshesHB", "MHB", "Меши из секций", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var hblocksGoos = new List<GH_HBlock>();
            // The return value is ignored. With nothing connected the list stays empty and
            // GetMeshes is called with an empty list.
            DA.GetDataList(0, hblocksGoos);
            var hblocks = hblocksGoos.Select(hbGoo => new HBlock(hbGoo.Value)).ToList();
            // The output order is whatever GetMeshes returns for the section list.
            DA.SetDataList(0, Util.GetMeshes(hblocks));
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("CC1F858B-325F-4C7A-B2D6-8E4F540B2092");
    }
}
