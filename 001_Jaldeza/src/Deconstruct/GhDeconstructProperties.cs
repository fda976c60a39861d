/*
 * Grasshopper component that turns a properties item into two text lists, its keys and its values.
 * SolveInstance checks the read and the wrapper's IsValid separately and gives a distinct warning
 * for each. It then sends Keys to output 0 and Values to output 1.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructProperties : GH_Component
    {
        public GhDeconstructProperties() : base("Deconstruct Properties", "DeProp", 
            "Разбирает свойства на ключи и значения", 
            "Jaldeza-new", "Deconstruct")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Properties", "P", "Properties", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "Keys", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "Values", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Properties prop = null;
            if (!DA.GetData(0, ref prop))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            // IsValid is the goo's own check. A value that fails it stops the solve before Keys or
            // Values are touched.
            if (!prop.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid properties in input");
                return;
            }

            // When Value is null, the ?. hands null to SetDataList instead of throwing.
            DA.SetDataList(0, prop.Value?.Keys);
            DA.SetDataList(1, prop.Value?.Values);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("e3a80f9c-a6db-492c-acd8-037276476cc7");
    }
}
