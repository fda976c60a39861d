/*
 * Grasshopper component that builds a FloorLayout from up to eleven inputs and outputs it wrapped
 * in GH_FloorLayout. SolveInstance reads the id, plane and boundary by index and stops with a
 * warning if any of them is missing or invalid, or if the boundary is open. The remaining inputs
 * are read by name and keep their starting defaults when nothing is connected. The lists are
 * stripped of null wrappers and null values, and everything is then copied onto the new layout.
 * The input indices used in SolveInstance and in the optional loop follow registration order, so
 * reordering inputs means changing all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Construct
{
    public class GhConstructFloorLayout : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhConstructFloorLayout class.
        /// </summary>
        public GhConstructFloorLayout()
          : base("Construct FloorLayout", "conFloorLayout",
              "Создает новый этаж",
              "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость этажа", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур этажа", GH_ParamAccess.item);
            pManager.AddTextParameter("Level Code", "LC", "Код этажа", GH_ParamAccess.item);
            pManager.AddGenericParameter("Apartments", "A", "Квартиры", GH_ParamAccess.list);
            pManager.AddGenericParameter("LLU", "L", "Лестнично-лифтовой узел", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corridor Distance", "CD", "Расстояние от верхнего края секции до корридора", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corridor Width", "CW", "Ширина коридора", GH_ParamAccess.item);
            pManager.AddGenericParameter("Walls", "W", "Стены", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "P", "Свойства", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "Элементы", GH_ParamAccess.list);

            // Indices 3 to 10 cover Level Code through Elements, so only Id, Plane and Boundary
            // are required; these bounds depend on the registration order above.
            for (int i = 3; i <= 10; i++)
            {
                pManager[i].Optional = true;
            }
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Floor Layout", "FL", "Floor Layout", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string id = string.Empty;
            // GetData returns false when the input has no data, and the empty-string check catches
            // a connected but blank id; in either case the component outputs nothing.
            if (!DA.GetData(0, ref id) || string.IsNullOrEmpty(id))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "ID is null or empty");
                return;
            }

            Plane plane = Plane.Unset;
            if (!DA.GetData(1, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid plane");
                return;
            }

            Curve boundary = null;
            // The || short-circuits, so IsValid is read only after GetData has reported success.
            if (!DA.GetData(2, ref boundary) || !boundary.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid boundary curve");
                return;
            }

            // A valid curve can still be open, so closure is checked separately before any layout
            // is built.
            if (!boundary.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Контур не замкнут");
                return;
            }

            string levelCode = string.Empty;
            // Optional inputs are read by parameter name and their return values are ignored; an
            // unconnected input leaves the starting value (empty string, zero, empty list or a
            // fresh goo instance) in place.
            DA.GetData("Level Code", ref levelCode);

            List<GH_Apartment> ghApartments = new List<GH_Apartment>();
            DA.GetDataList("Apartments", ghApartments);

            // ghLLU starts as a new GH_LLU, so with no LLU connected the layout receives whatever
            // Value a fresh wrapper holds, not necessarily null.
            GH_LLU ghLLU = new GH_LLU();
            DA.GetData("LLU", ref ghLLU);

            double corridorDistance = 0;
            DA.GetData("Corridor Distance", ref corridorDistance);

            double corridorWidth = 0;
            DA.GetData("Corridor Width", ref corridorWidth);

            List<GH_Wall> ghWalls = new List<GH_Wall>();
            DA.GetDataList("Walls", ghWalls);

            GH_Properties ghProps = new GH_Properties();
            DA.GetData("Properties", ref ghProps);

            List<GH_Element> ghElems = new List<GH_Element>();
            DA.GetDataList("Elements", ghElems);

            // Each list keeps only wrappers that are non-null and carry a non-null Value; for
            // example, three apartment items where one has no value yield a list of two. The
            // ternaries pass null through if the LLU or Properties wrapper itself is null.
            FloorLayout floorLayout = new FloorLayout(id, plane, boundary)
            {
                LevelCode = levelCode,
                Apartments = ghApartments.Where(a => a != null && a.Value != null).Select(a => a.Value).ToList(),
                LLU = ghLLU != null ? ghLLU.Value : null,
                CorridorDistance = corridorDistance,
                CorridorWidth = corridorWidth,
                Walls = ghWalls.Where(w => w != null && w.Value != null).Select(w => w.Value).ToList(),
                Properties = ghProps != null ? ghProps.Value : null,
                Elements = ghElems.Where(e => e != null && e.Value != null).Select(e => e.Value).ToList()
            };

            // Output 0 is the single Floor Layout parameter registered above.
            DA.SetData(0, new GH_FloorLayout(floorLayout));
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("5a901d38-32c6-4664-926c-4120710f41b3"); }
        }
    }
}
