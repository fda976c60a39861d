/*
 * Grasshopper component that edits an apartment geometry. The required AG input is turned into a
 * new AptGeometry, and each of the ten optional inputs, looked up by parameter name, replaces one
 * field only when it arrives and passes its check. Scalar inputs keep the source value when they
 * are absent or rejected. Windows and Rooms, when supplied, replace the whole collection instead
 * of being merged with it. The result is output wrapped in a new GH_AptGeometry.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;
using Rhino.Geometry;

namespace Jaldeza.Edit {
    public class GhEditAptGeometry : GH_Component {
        public GhEditAptGeometry() : base("Edit AptGeometry", "EdAptGeometry", "Редактирование",
            "Jaldeza-new", "Edit") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрии квартиры", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Плоскость", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур", GH_ParamAccess.item);
            pManager.AddTextParameter("Apartment code", "A", "Код положения квартиры в секции", GH_ParamAccess.item);
            pManager.AddNumberParameter("Rooms count", "RC", "Количество комнат", GH_ParamAccess.item);
            pManager.AddPointParameter("Door", "D", "Дверь", GH_ParamAccess.item);
            pManager.AddGenericParameter("Windows", "W", "Окна", GH_ParamAccess.list);
            pManager.AddGenericParameter("Rooms", "R", "Комнаты", GH_ParamAccess.list);
            pManager.AddNumberParameter("Area", "A", "Общая площадь квартиры", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Euro", "E", "Евро", GH_ParamAccess.item);
            // Marks indices 1 to 10 optional, so only AG has to be connected.
            for (int i = 1; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрия квартиры", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            GH_AptGeometry gh_aptGeometry = null;
            string aptId = string.Empty;
            Plane aptPlane = Plane.Unset;
            Curve boundary = null;
            string aptCode = string.Empty;
            double roomCount = 0;
            Point3d door = Point3d.Unset;
            List<GH_Window> ghWindows = new List<GH_Window>();
            List<Window> windows = new List<Window>();
            List<GH_Element> ghRooms = new List<GH_Element>();
            List<Element> rooms = new List<Element>();
            double areaTotal = 0;
            bool euro = true;

            if (!DA.GetData(0, ref gh_aptGeometry) || gh_aptGeometry.Value == null) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in AG input");
                return;
            }
            
            var copy = new AptGeometry(gh_aptGeometry.Value);

            // Inputs are fetched by their registered names from here on, so renaming a parameter
            // in RegisterInputParams must be matched in these calls.
            if (DA.GetData("Id", ref aptId) && !string.IsNullOrEmpty(aptId)) {
                copy.Id = aptId;
            }
            if (DA.GetData("Plane", ref aptPlane) && aptPlane.IsValid) {
                copy.Plane = aptPlane;
            }
            // An open or invalid curve is ignored without a message and the original boundary
            // stays; only a closed, valid curve can become the contour.
            if (DA.GetData("Boundary", ref boundary) && boundary.IsValid && boundary.IsClosed) {
                copy.Boundary = boundary;
            }

            if (DA.GetData("Apartment code", ref aptCode) && aptCode != null) {
                // Enum.Parse is case-sensitive here and throws for a name not defined in
                // ApartmentLocation, while a numeric string is taken as the enum's underlying
                // value.
                copy.AptCode = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), aptCode);
            }
            // No range check: any number, including 0 or a fraction such as 2.5, replaces
            // RoomsCount once the input delivers a value.
            if (DA.GetData("Rooms count", ref roomCount)) {
                copy.RoomsCount = roomCount;
            }
            if (DA.GetData("Door", ref door) && door.IsValid) {
                copy.Door = door;
            }
            // Null items are dropped before assignment, so three windows with one null give a list
            // of two, and that list replaces the existing windows outright.
            if (DA.GetDataList("Windows", ghWindows)) {
                foreach (var ghWin in ghWindows) {
                    if (ghWin != null) {
                        windows.Add(ghWin.Value);
                    }
                }
                copy.Windows = windows;
            }
            // Rooms follow the same rule as windows: null wrappers are skipped and the filtered
            // list replaces the existing rooms.
            if (DA.GetDataList("Rooms", ghRooms)) {
                foreach (var ghRoom in ghRooms) {
                    if (ghRoom != null) {
                        rooms.Add(ghRoom.Value);
                    }
                }
                copy.Rooms = rooms;
            }
            // Only a positive area is taken; 0 or a negative value keeps the source area.
            if (DA.GetData("Area", ref areaTotal) && areaTotal > 0) {
                copy.Area = areaTotal;
            }
            // When this input is absent, the local default of true is never assigned and Euro
            // keeps its source value.
            if (DA.GetData("Euro", ref euro)) {
                copy.Euro = euro;
            }

            DA.SetData(0, new GH_AptGeometry(copy));
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved files by this GUID, so it has to stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("db9fd2b5-70d4-4994-94a3-2bab017e686b"); }
        }
    }
}
