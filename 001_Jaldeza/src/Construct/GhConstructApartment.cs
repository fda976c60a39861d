/*
 * Builds one Apartment from an Id, a plane and optional geometry and property wrappers, and emits
 * it wrapped in a GH_Apartment. SolveInstance first checks the two required inputs, and if either
 * fails it adds an error message and stops with no output. It then reads the optional inputs into
 * default wrappers and copies their Value into the new Apartment.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Construct
{
    /// <summary>
    ///     Создание объекта квартиры
    /// </summary>
    public class GhConstructApartment : GH_Component
    {
        /// <summary>
        ///     Инциализация компонента
        /// </summary>
        public GhConstructApartment()
            : base("Construct Apartment", "ConApartment",
                "Создает квартиру", "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        ///     Регистрация входов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Плоскость", GH_ParamAccess.item);
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрия квартиры", GH_ParamAccess.item);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
            // Optional flags go by registration index, so 2 and 3 are AptGeometry and Properties.
            // Reordering the Add calls above changes which inputs are optional.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        /// <summary>
        ///     Регистрация выходов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Apartment", "A", "Квартира", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Решение кода внутри компонента
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = string.Empty;
            var plane = Plane.Unset;
            var propert = new GH_Properties();
            var apt_geom = new GH_AptGeometry();

            if (!DA.GetData(0, ref id) || string.IsNullOrEmpty(id))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ID is null or empty");
                return;
            }

            if (!DA.GetData(1, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid plane");
                return;
            }

            // The results of these two reads are ignored. With nothing connected, the default
            // wrappers built above are what get read, and their Value goes into the Apartment.
            DA.GetData(2, ref apt_geom);
            DA.GetData(3, ref propert);

            var apt = new Apartment {Id = id, Plane = plane, Properties = propert.Value, AptGeometry = apt_geom.Value};

            DA.SetData(0, new GH_Apartment(apt));
        }

        protected override Bitmap Icon => null;

        /// <summary>
        /// Grasshopper uses this fixed GUID to recognise the component in saved definitions, so
        /// changing it breaks files that already contain it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4a751764-a9f1-4ace-ad83-287d47015e68");
    }
}
