/*
 * Builds an AptGeometry from ten inputs and emits it wrapped in a GH_AptGeometry. Inputs 0 to 4
 * are required and are checked one by one in order; each failure adds an error message and ends
 * the solve with no output. Inputs 5 to 9 are optional and fall back to the defaults set at the
 * top of SolveInstance. Window and room wrappers are unwrapped into plain lists, and the text
 * apartment code is parsed into an ApartmentLocation value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Construct
{
    /// <summary>
    ///     Создание геометрии квартиры
    /// </summary>
    public class GhConstructAptGeometry : GH_Component
    {

        public GhConstructAptGeometry() : base("Construct AptGeometry", "ConAptGeometry",
            "Создает геометрию квартиры", "Jaldeza-new", "Construct")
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
            pManager.AddCurveParameter("Boundary", "B", "Контур", GH_ParamAccess.item);
            pManager.AddTextParameter("Apartment code", "AC", "Код положения квартиры в секции", GH_ParamAccess.item);
            pManager.AddNumberParameter("Rooms count", "RC", "Количество комнат", GH_ParamAccess.item);
            pManager.AddPointParameter("Door", "D", "Дверь", GH_ParamAccess.item);
            pManager.AddGenericParameter("Windows", "W", "Окна", GH_ParamAccess.list);
            pManager.AddGenericParameter("Rooms", "R", "Комнаты", GH_ParamAccess.list);
            pManager.AddNumberParameter("Area", "A", "Общая площадь квартиры", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Euro", "E", "Евро", GH_ParamAccess.item);
            // Indices 5 to 9 are Door, Windows, Rooms, Area and Euro, because the flags follow
            // registration order.
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            pManager[9].Optional = true;
        }

        /// <summary>
        ///     Регистрация выходов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрия квартиры", GH_ParamAccess.item);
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
            var aptCode = string.Empty;
            double roomCount = 0;

            // These initial values are what the AptGeometry receives when an optional input is
            // empty: an unset door point, empty window and room lists, area 0 and Euro true.
            var door = Point3d.Unset;
            var windowsGh = new List<GH_Window>();
            var windows = new List<Window>();

            var roomsGh = new List<GH_Element>();
            var rooms = new List<Element>();
            double area = 0;
            var euro = true;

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

            // The || short-circuits, so IsValid is never called on a null curve when the read
            // fails. The closure check after it can therefore rely on boundary being non-null.
            if (!DA.GetData(2, ref boundary) || !boundary.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid boundary curve");
                return;
            }

            if (!boundary.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Незамкнутый контур");
                return;
            }

            if (!DA.GetData(3, ref aptCode) || string.IsNullOrEmpty(aptCode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "aptCode is null or empty");
                return;
            }

            // Any number passes, including 0 or a fraction such as 2.5, since no range is checked
            // before it is stored as RoomsCount.
            if (!DA.GetData(4, ref roomCount))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid plane room count");
                return;
            }

            DA.GetData(5, ref door);
            DA.GetDataList(6, windowsGh);
            // Null wrappers in the list are skipped, so two connected windows plus one null item
            // give a Windows list of two.
            foreach (var win in windowsGh)
                if (win != null)
                    windows.Add(win.Value);
            DA.GetDataList(7, roomsGh);
            // Rooms are filtered the same way: null GH_Element items are dropped before
            // unwrapping.
            foreach (var r in roomsGh)
                if (r != null)
                    rooms.Add(r.Value);
            DA.GetData(8, ref area);
            DA.GetData(9, ref euro);

            // Enum.Parse is case-sensitive and throws an ArgumentException when aptCode is neither
            // a name of ApartmentLocation nor a numeric string. A misspelled code therefore ends
            // the solve with an exception rather than with one of the messages above.
            var apt_geom = new AptGeometry(id, plane, boundary)
            {
                AptCode = (ApartmentLocation) Enum.Parse(typeof(ApartmentLocation), aptCode),
                RoomsCount = roomCount,
                Door = door,
                Rooms = rooms,
                Windows = windows,
                Area = area,
                Euro = euro
            };

            DA.SetData(0, new GH_AptGeometry(apt_geom));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("286afaf1-e4ba-4a1f-aa0c-d79cbea3cd3d");
    }
}
