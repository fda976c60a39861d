/*
 * Grasshopper component that unpacks one wrapped element into its id, plane, outer boundary
 * curves, inner curves and robotext items. SolveInstance reads a single goo item and stops with an
 * error if it is missing or empty. Otherwise it writes each property to the outputs by position,
 * so the write order must follow the registration order in RegisterOutputParams.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructElement : GH_Component
    {
        public GhDeconstructElement() : base("Deconstruct Element", "DeElement", "Разбирает элемент",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "Element", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость элемента", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний контур элемента", GH_ParamAccess.list);
            pManager.AddCurveParameter("Inner Curves", "IC", "Внутренние кривые элемента", GH_ParamAccess.list);
            pManager.AddGenericParameter("Robotext", "Rt", "Роботекст элемента", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Element gh_element = null;
            // GetData returning false leaves gh_element null, and the short-circuit keeps Value
            // from being read in that case; either way no output is set.
            if (!DA.GetData(0, ref gh_element) || gh_element.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in input");
                return;
            }
            
            var element = gh_element.Value;
            // Outputs are addressed by index, so index 0 here is the first parameter registered,
            // "Id".
            DA.SetData(0, element.Id);
            DA.SetData(1, element.Plane);
            DA.SetDataList(2, element.Boundary);
            DA.SetDataList(3, element.InnerCurves);
            // Each robotext is wrapped in GH_Robotext so it can travel through the generic output;
            // when Robotexts is null, the null-conditional passes null instead of a list.
            DA.SetDataList(4,
                element.Robotexts?.Select(rt => new GH_Robotext(rt)).ToList());
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("45743c2a-8d2a-4ec0-bbd5-50cd0ffbf5d7"); }
        }
    }
}
