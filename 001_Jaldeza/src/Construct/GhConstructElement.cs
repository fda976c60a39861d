/*
 * Builds an Element from an Id and a plane plus three optional lists (outer boundary curves, inner
 * curves and robotext wrappers) and emits it wrapped in a GH_Element. Only the Id and plane are
 * checked; each failure adds an error message and stops with no output. The curve lists are
 * stripped of null items and the robotext wrappers are unwrapped, so any combination of empty
 * lists still yields an Element.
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
    /// <summary>
    ///     Конструктор компонентов элемента
    /// </summary>
    public class GhConstructElement : GH_Component
    {
        /// <summary>
        ///     Инциализация компонента
        /// </summary>
        public GhConstructElement()
            : base("Construct Element", "ConElement",
                "Создает новый элемент", "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        ///     Регистрация входов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость элемента", GH_ParamAccess.item);
            // Boundary is a list, so an element can have several outer contours, and none of them
            // is checked for validity or closure here.
            pManager.AddCurveParameter("Boundary", "B", "Внешний контур элемента", GH_ParamAccess.list);
            pManager.AddCurveParameter("Inner Curves", "IC", "Внутренние кривые элемента", GH_ParamAccess.list);
            pManager.AddGenericParameter("Robotext", "Rt", "Роботекст элемента", GH_ParamAccess.list);
            // Every input from index 2 onward becomes optional, so any input registered after
            // Robotext is optional too without further changes.
            for (var index = 2; index < pManager.ParamCount; index++)
                pManager[index].Optional = true;
        }

        /// <summary>
        ///     Регистрация выходов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "Element", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Решение кода внутри компонента
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = string.Empty;
            var plane = Plane.Unset;
            var boundary = new List<Curve>();
            var innerCurves = new List<Curve>();
            var robotextGh = new List<GH_Robotext>();
            var robotext = new List<Robotext>();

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

            // The return values of these reads are not checked. An input with no data leaves its
            // list empty, and the empty list passes through to the Element.
            DA.GetDataList(2, boundary);
            DA.GetDataList(3, innerCurves);
            DA.GetDataList(4, robotextGh);
            foreach (var rt in robotextGh)
                if (rt != null)
                    robotext.Add(rt.Value);

            // Null curves are removed here rather than at read time, so two curves plus one null
            // item in Boundary give two boundary curves.
            var el = new Element(id, plane)
            {
                Boundary = boundary.Where(b => b != null).ToList(),
                InnerCurves = innerCurves.Where(c => c != null).ToList(),
                Robotexts = robotext
            };

            DA.SetData(0, new GH_Element(el));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("83594c64-7517-42c5-9ef8-792ec9410ab8");
    }
}
