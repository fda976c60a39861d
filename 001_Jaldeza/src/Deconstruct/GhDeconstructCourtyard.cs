/*
 * Grasshopper component that splits a courtyard item into its id, plane, outer boundary and list
 * of elements. A missing or empty input gives a warning and no outputs. Otherwise each member is
 * copied to the output registered at the same index.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructCourtyard : GH_Component
    {
        /// <summary>
        /// The base arguments are name, nickname, description, category tab and subcategory panel,
        /// which place the component under Jaldeza-new, Deconstruct.
        /// </summary>
        public GhDeconstructCourtyard() : base("Deconstruct Courtyard", "DeCourtyard", "Создает новый двор",
            "Jaldeza-new",
            "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Courtyard", "C", "Courtyard", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для двора", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний периметр двора", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "Элементы двора", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Courtyard courtyard = null;
            if (!DA.GetData(0, ref courtyard) || courtyard.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.Courtyard resCourtyard = courtyard.Value;
            DA.SetData(0, resCourtyard.Id);
            DA.SetData(1, resCourtyard.Plane);
            DA.SetData(2, resCourtyard.Boundary);
            // Each element is wrapped in GH_Element so it travels as generic data. Through ?., a
            // null Elements collection reaches SetDataList as null rather than throwing.
            DA.SetDataList(3, resCourtyard.Elements?.Select(e => new GH_Element(e)));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("7813a840-2863-4201-8b90-3df780ef4360");
    }
}
