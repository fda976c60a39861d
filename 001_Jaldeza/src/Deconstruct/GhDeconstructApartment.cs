/*
 * Grasshopper component that takes one apartment item and splits it into its id, plane, geometry
 * and properties outputs. SolveInstance reads the wrapped apartment and stops with a warning when
 * there is none. Otherwise it copies four of its members to the outputs. Geometry and properties
 * are re-wrapped so other components in this plugin can take them as generic data.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructApartment : GH_Component
    {
        public GhDeconstructApartment() : base("Deconstruct Apartment", "DeApt", "Разбирает квартиру",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Apartment", "A", "Квартира", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Плоскость", GH_ParamAccess.item);
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрия квартиры", GH_ParamAccess.item);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Apartment apartment = null;
            // The || short-circuits, so Value is read only after GetData has succeeded. A missing
            // input and an empty wrapper both end the solve with no outputs set.
            if (!DA.GetData(0, ref apartment) || apartment.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.Apartment resApartment = apartment.Value;
            DA.SetData(0, resApartment.Id);
            DA.SetData(1, resApartment.Plane);
            DA.SetData(2, new GH_AptGeometry(resApartment.AptGeometry));
            DA.SetData(3, new GH_Properties(resApartment.Properties));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("6acfff0c-b3a5-48f8-9905-2f0677b5d1f3");
    }
}
