/*
 * Grasshopper component that splits an LLU item into its id, plane and outer boundary.
 * SolveInstance writes these three values in registration order.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructLLU : GH_Component
    {
        public GhDeconstructLLU() : base("Deconstruct LLU", "DeLLU", "Разбирает существующи ЛЛУ",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LLU", "L", "LLU", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для ЛЛУ", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний периметр ЛЛУ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LLU llu = null;
            // A failed read, or an LLU wrapper with no value, produces a warning and leaves all
            // three outputs unset for this iteration.
            if (!DA.GetData(0, ref llu) || llu.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.LLU resLLU = llu.Value;
            DA.SetData(0, resLLU.Id);
            DA.SetData(1, resLLU.Plane);
            // The stored boundary goes to the curve output registered at index 2. It is passed as
            // stored, with no wrapping.
            DA.SetData(2, resLLU.Boundary);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("9f9783c8-1924-40bd-8d42-c9c495d7f657");
    }
}
