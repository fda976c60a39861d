/*
 * Builds a Courtyard from an Id, a plane, a closed boundary curve and an optional list of element
 * wrappers, and emits it wrapped in a GH_Courtyard. The three required inputs are checked in
 * order, and any failure adds an error message and stops with no output. The element list is then
 * read, stripped of null items and unwrapped into the Courtyard's Elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;
using Jaldeza.Goo;

namespace Jaldeza.Construct
{
    public class GhConstructCourtyard : GH_Component
    {
        public GhConstructCourtyard() : base("Construct Courtyard", "ConCourtyard",
            "Создает новый двор", "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        ///     Регистрация входов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для двора", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний периметр двора", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "Элементы двора", GH_ParamAccess.list);
            // Only the Elements list, index 3, is optional; with nothing connected the Courtyard
            // gets an empty Elements list.
            pManager[3].Optional = true;
        }

        /// <summary>
        ///     Регистрация выходов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Courtyard", "C", "Courtyard", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Решение кода внутри компонента
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = string.Empty;
            var plane = Plane.Unset;
            Curve boundary = null;
            var elementsGh = new List<GH_Element>();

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

            // Short-circuit evaluation keeps IsValid from running on a null curve. The closure
            // check below runs only once the curve has been read and found valid.
            if (!DA.GetData(2, ref boundary) || !boundary.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid boundary curve");
                return;
            }

            if (!boundary.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Контур двора не замкнут");
                return;
            }

            DA.GetDataList(3, elementsGh);

            // Null wrappers are filtered before .Value is read, so three items with one null give
            // two Elements. The Value of a non-null wrapper is passed on without a check.
            var yard = new Courtyard(id, plane, boundary)
            {
                Elements = elementsGh.Where(c => c != null).Select(e => e.Value).ToList()
            };


            DA.SetData(0, new GH_Courtyard(yard));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("7f90b463-dc32-4142-83f4-69c7a1728ece");
    }
}
