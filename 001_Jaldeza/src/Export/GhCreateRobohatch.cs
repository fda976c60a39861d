/*
 * Grasshopper component that turns a list of boundary curves into hatch objects, all with the same
 * scale and rotation. Every hatch is built on pattern index 0, and the requested pattern name is
 * only stored on each hatch as a user string under the key PatternName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Jaldeza.Goo;

namespace Jaldeza.Export
{
    public class GhCreateRobohatch : GH_Component
    {
        public GhCreateRobohatch()
            : base("Create Robohatch", "Robohatch", 
                  "Description", "Jaldeza-new", "Export")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves to hatch.", GH_ParamAccess.list);
            pManager.AddTextParameter("Pattern Name", "N", "Hatch pattern name. If pattern name couldn't be found, solid hatch will be used insted.", GH_ParamAccess.item, "Solid");
            pManager.AddNumberParameter("Hatch Scale", "S", "Hatch scale", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Hatch Rotation", "R", "Hatch rotation in radians", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Hatch Objects", "H", "", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            string patternName = String.Empty;
            double scale = 0;
            double rotation = 0;

            List<GH_Hatch> hatches = new List<GH_Hatch>();

            int numberPatternIndex = 0;
            // This fixed value is passed as the last argument of Hatch.Create, which RhinoCommon
            // uses as the tolerance when it builds the boundaries.
            double globalScale = 0.01; // Всегда единицы - сантиметры 

            // Without curves, the component returns before setting its output.
            if (!DA.GetDataList(0, curves)) return;
            // If scale or rotation can't be read, they stay 0; the registered defaults of 1 and 0
            // normally supply values.
            DA.GetData(2, ref scale);
            DA.GetData(3, ref rotation);

            Hatch[] hArray = Hatch.Create(curves, numberPatternIndex, rotation, scale, globalScale);

            // With the default "Solid", the name is normally read; only when reading fails and the
            // name is still empty is the list left empty, so no hatch is output.
            if (DA.GetData(1, ref patternName) || !string.IsNullOrEmpty(patternName))
            {
                foreach (var item in hArray)
                {
                    item.SetUserString("PatternName", patternName);
                    hatches.Add(new GH_Hatch(item));
                }
            }

            DA.SetDataList(0, hatches);

        }


        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5ebb01a0-78f5-45e8-97ca-fd37ed8e416e"); }
        }
    }
}
