/*
 * Looks up stored records whose horizontal and vertical step lists both match the inputs, and
 * outputs their Id values. Each number list is joined into one comma-separated string and compared
 * for exact equality with the matching stored string column. The query runs inside a
 * JaldezaContext that is opened and disposed on every solve.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using VelviNix;
using VelviNix.Data;

namespace Jaldeza.Utility
{
    public class DataBaseTestComponent : GH_Component
    {
        public DataBaseTestComponent() : base("DataBaseTestComponent", "DbTest", "DataBaseTestComponent",
            "Jaldeza-new", "DbUtility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Horisontal steps", "H", "Horizontal steps", GH_ParamAccess.list);
            pManager.AddNumberParameter("Vertical steps", "H", "Horizontal steps", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var horSteps = new List<double>();
            var vertSteps = new List<double>();

            // If either list is missing, the solve stops with no output, so both inputs must be
            // supplied.
            if (!DA.GetDataList(0, horSteps)) return;
            if (!DA.GetDataList(1, vertSteps)) return;

            // The match is on text, so [3000, 3300] becomes "3000,3300". Order, count and the
            // current culture's number formatting must all agree with the stored strings.
            var horStr = string.Join(",", horSteps);
            var vertStr = string.Join(",", vertSteps);

            var id = new List<string>();
            // The context is disposed when the block ends, so ToList runs the query inside it.
            using (var c = new JaldezaContext())
            {
                 id = c.AptContainerDb
                    .Where(ds => ds.HorisontalStepsString == horStr && ds.VerticalStepsString == vertStr)
                    .Select(ds => ds.Id)
                    .ToList();
            }

            DA.SetDataList(0, id);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("e1c7340d-0d29-47e6-891c-c0b241b49a63");
    }
}
