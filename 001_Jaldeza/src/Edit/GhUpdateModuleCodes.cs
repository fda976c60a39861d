/*
 * Grasshopper component on the Edit tab that takes an HBlock and a list of module layouts and
 * outputs an HBlock. When the HBlock input gives no value it returns without setting output;
 * otherwise it reads the layouts and outputs a newly constructed HBlock.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Jaldeza.Extra;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Edit
{
    public class GhUpdateModuleCodes : GH_Component
    {
        public GhUpdateModuleCodes()
            : base("Update Module Codes", "UpdModCodes", "Description", "Jaldeza-new", "Edit")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "", GH_ParamAccess.item);
            // An empty layout list does not stop the solve; only the HBlock input does.
            pManager.AddGenericParameter("Module Layouts", "ML", "", GH_ParamAccess.list); 
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            HBlock hBlock = null;
            var layouts = new List<ModuleLayout>();

            if (!DA.GetData(0, ref hBlock)) return;
            DA.GetDataList(1, layouts);

            DA.SetData(0, new HBlock());
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("29650822-f800-4815-9db5-ef92f60e161d");
    }
}
