/*
 * Grasshopper component that takes an apartment, builds a new Apartment from it and overwrites
 * only the fields whose optional inputs carry usable values, then outputs the result.
 * SolveInstance reads the required A input first and stops with an error if it is missing or its
 * Value is null. Each later input is applied only when GetData succeeds and the value passes its
 * own check, so an unconnected or invalid input keeps that field from the source apartment. The
 * incoming object is passed to the Apartment constructor instead of being edited directly.
 */
using System;
using Grasshopper.Kernel;
using VelviNix;
using Jaldeza.Goo;
using Rhino.Geometry;

namespace Jaldeza.Edit
{
    public class GhEditApartment : GH_Component
    {
        public GhEditApartment() : base("Edit Apartment", "EdApartment", "Редактирование квартир",
            "Jaldeza-new", "Edit") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Apartment", "A", "Квартира", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Плоскость", GH_ParamAccess.item);
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрия квартиры", GH_ParamAccess.item);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
            // Every input except the apartment itself (indices 1 to 4) is optional, so a component
            // with only A connected still solves and returns an unchanged copy.
            for (int i = 1; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Apartment", "A", "Квартира", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Apartment gh_apartment = null;
            string aptId = string.Empty;
            Plane aptPlane = Plane.Unset;
            GH_AptGeometry gh_aptGeometry = null;
            GH_Properties properties = null;

            if (!DA.GetData(0, ref gh_apartment) || gh_apartment.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in A input");
                return;
            }

            var copy = new Apartment(gh_apartment.Value);

            if (DA.GetData(1, ref aptId) && !string.IsNullOrEmpty(aptId))
            {
                copy.Id = aptId;
            }
            // Plane.Unset is not valid, so the plane is replaced only when a real, valid plane
            // arrives.
            if (DA.GetData(2, ref aptPlane) && aptPlane.IsValid)
            {
                copy.Plane = aptPlane;
            }
            if (DA.GetData(3, ref gh_aptGeometry) && gh_aptGeometry.Value != null)
            {
                copy.AptGeometry = gh_aptGeometry.Value;
            }
            // If GetData fails, properties stays null and the && stops before IsValid is read.
            if (DA.GetData(4, ref properties) && properties.IsValid)
            {
                copy.Properties = properties.Value;
            }

            DA.SetData(0, new GH_Apartment(copy));
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to find the component, so changing it
        /// breaks the link between saved files and this class.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("4a3c244c-d07e-4706-bb0a-afc99bc4d230"); }
        }
    }
}
