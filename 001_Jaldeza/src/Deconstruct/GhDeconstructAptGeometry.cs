/*
 * Grasshopper component that unpacks an apartment geometry item into ten outputs: identity and
 * placement, outline, position code, room count, door point, window and room lists, area and a
 * euro flag. SolveInstance reads the single wrapped input and warns and stops if it is missing or
 * empty. Otherwise it writes each member to the output with the same index.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructAptGeometry : GH_Component
    {
        public GhDeconstructAptGeometry() : base("Deconstruct AptGeometry", "DeAptGeometry",
            "Разбирает геометрию квартир", "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрия квартиры", GH_ParamAccess.item);
        }

        /// <summary>
        /// Output order matters because SolveInstance writes by index, 0 to 9. Inserting or
        /// reordering a registration here moves every later SetData call onto the wrong output.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Плоскость", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур", GH_ParamAccess.item);
            pManager.AddTextParameter("Apartment code", "AC", "Код положения квартиры в секции", GH_ParamAccess.item);
            pManager.AddNumberParameter("Rooms count", "RC", "Количество комнат", GH_ParamAccess.item);
            pManager.AddPointParameter("Door", "D", "Дверь", GH_ParamAccess.item);
            pManager.AddGenericParameter("Windows", "W", "Окна", GH_ParamAccess.list);
            pManager.AddGenericParameter("Rooms", "R", "Комнаты", GH_ParamAccess.list);
            pManager.AddNumberParameter("Area", "A", "Общая площадь квартиры", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Euro", "E", "Евро", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_AptGeometry aptGeometry = null;
            if (!DA.GetData(0, ref aptGeometry) || aptGeometry.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.AptGeometry resAptGeometry = aptGeometry.Value;
            if (resAptGeometry == null) return;

            DA.SetData(0, resAptGeometry.Id);
            DA.SetData(1, resAptGeometry.Plane);
            DA.SetData(2, resAptGeometry.Boundary);
            DA.SetData(3, resAptGeometry.AptCode);
            DA.SetData(4, resAptGeometry.RoomsCount);
            DA.SetData(5, resAptGeometry.Door);
            // Windows and rooms are wrapped one by one into goo types. The ?. turns a null
            // collection into a null argument instead of throwing. Select is lazy, so the wrapping
            // happens only when SetDataList enumerates the sequence.
            DA.SetDataList(6, resAptGeometry.Windows?.Select(w => new GH_Window(w)));
            DA.SetDataList(7, resAptGeometry.Rooms?.Select(r => new GH_Element(r)));
            DA.SetData(8, resAptGeometry.Area);
            DA.SetData(9, resAptGeometry.Euro);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("5ea0f8df-0f42-495b-9636-25b6b9bc1eda");
    }
}
