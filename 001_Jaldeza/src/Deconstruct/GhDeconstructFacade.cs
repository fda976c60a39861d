/*
 * Grasshopper component that exposes a facade item's id and insertion plane as two outputs. It
 * warns and stops when the input is missing or holds no value.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructFacade : GH_Component
    {
        public GhDeconstructFacade() : base("Deconstruct Facade", "DeFacade", "Разбирает фасадный элемент",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Facade", "F", "Facade", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость вставки", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Facade facade = null;
            // GetData is checked first, so facade is never dereferenced when nothing arrived. The
            // || keeps Value from being read in that case.
            if (!DA.GetData(0, ref facade) || facade.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.Facade resFacade = facade.Value;
            DA.SetData(0, resFacade.Id);
            DA.SetData(1, resFacade.Plane);
        }

        protected override Bitmap Icon => null;
        /// <summary>
        /// Grasshopper matches saved definitions to this component by this GUID, so it must stay
        /// fixed and unique across the plugin.
        /// </summary>
        public override Guid ComponentGuid => new Guid("d14c5a72-7ecb-4042-ae2c-cf765c430a4f");
    }
}
