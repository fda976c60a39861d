/*
 * Grasshopper component that takes an element and outputs a new element built from it, with chosen
 * fields replaced. SolveInstance reads the required element first, then each optional input in
 * turn. Only a supplied, usable value overwrites the matching field, and inputs left empty keep
 * what the built element already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Edit
{
    public class GhEditElement : GH_Component
    {
        public GhEditElement()
            : base("Edit Element", "EdElement", "Редактирует элемент", "Jaldeza-new", "Edit")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "Редактируемый элемент", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость элемента", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний контур элемента", GH_ParamAccess.list);
            pManager.AddCurveParameter("Inner Curves", "IC", "Внутренние кривые элемента", GH_ParamAccess.list);
            pManager.AddGenericParameter("Robotext", "Rt", "Роботекст элемента", GH_ParamAccess.list);

            // Starts at 1 so that only the Element input at index 0 is required, and the other
            // five inputs may be left unconnected.
            for (int i = 1; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "Редактируемый элемент", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Element goo = null;
            string idString = string.Empty;
            Plane plane = new Plane();
            var boundaryCurves = new List<Curve>();
            var innerCurves = new List<Curve>();
            var rtGoos = new List<GH_Robotext>();
            var loadedRobotexts = new List<Robotext>();

            // A missing input and a goo whose Value is null are treated alike: a warning is shown
            // and no output is set.
            if (!DA.GetData(0, ref goo) || goo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in E input");
                return;
            }
            var element = new Element(goo.Value);

            if (DA.GetData(1, ref idString) && !string.IsNullOrEmpty(idString))
                element.Id = idString;
            if (DA.GetData(2, ref plane) && plane.IsValid)
                element.Plane = plane;
            // A non-empty list replaces the boundary after null curves are dropped, so a list of
            // only nulls leaves an empty boundary. Inner curves follow the same rule.
            if (DA.GetDataList(3, boundaryCurves) && boundaryCurves != null && boundaryCurves.Any())
                element.Boundary = boundaryCurves.Where(b => b != null).ToList();
            if (DA.GetDataList(4, innerCurves) && innerCurves != null && innerCurves.Any())
                element.InnerCurves = innerCurves.Where(c => c != null).ToList();
            // Unlike the curve inputs, any successful read replaces Robotexts, with null goos
            // skipped, even when none remain.
            if (DA.GetDataList(5, rtGoos))
            {
                foreach (var goo_ in rtGoos)
                {
                    if (goo_ != null)
                        loadedRobotexts.Add(goo_.Value);
                }
                element.Robotexts = loadedRobotexts;    
            }

            DA.SetData(0, new GH_Element(element));
        }


        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("369b7cdb-8766-41da-bebe-f53e6d0d0327");
    }
}
