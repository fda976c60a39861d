/*
 * Grasshopper component that edits a floor layout. It copies the required FL input into a new
 * FloorLayout, then overwrites fields from up to eleven optional inputs looked up by parameter
 * name. Scalar and geometry inputs apply only when present and valid, such as a closed boundary or
 * a positive corridor distance. The three list inputs, Apartments, Walls and Elements, share one
 * pattern: the list is read without checking the return value, null items and wrappers with a null
 * Value are filtered out, and the filtered list replaces the existing collection whenever anything
 * was received. The edited copy is output as a new GH_FloorLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using VelviNix;
using Jaldeza.Goo;
using Rhino.Geometry;

namespace Jaldeza.Edit
{
    public class GhEditFloorLayout : GH_Component
    {
        public GhEditFloorLayout() : base("Edit Floor Layout", "EdFloorLayout", "Редактирование этажа",
            "Jaldeza-new", "Edit") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Floor Layout", "FL", "Floor Layout to Edit", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость этажа", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур этажа", GH_ParamAccess.item);
            pManager.AddTextParameter("Level Code", "LC", "Код этажа", GH_ParamAccess.item);
            pManager.AddGenericParameter("Apartments", "A", "Квартиры", GH_ParamAccess.list);
            pManager.AddGenericParameter("LLU", "L", "Лестнично-лифтовой узел", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corridor Distance", "CD", "Расстояние от края секции до корридора.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corridor Width", "CW", "Ширина коридора", GH_ParamAccess.item);
            pManager.AddGenericParameter("Walls", "W", "Стены", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "P", "Свойства", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "Элементы", GH_ParamAccess.list);
            // Indices 1 to 11 cover every input after FL, so all twelve inputs but the first are
            // optional.
            for (int i = 1; i <= 11; i++)
                pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Floor Layout", "FL", "Floor Layout", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA) {
            GH_FloorLayout gh_floorLayout = null;
            string levelId = string.Empty;
            Plane levelPlane = Plane.Unset;
            Curve boundary = null;
            string levelCode = string.Empty;
            List<GH_Apartment> ghApartments = new List<GH_Apartment>();
            GH_LLU llu = null;
            double corridorDist = 0;
            double corridorWidth = 0;
            List<GH_Wall> walls = new List<GH_Wall>();
            GH_Properties properties = null;
            List<GH_Element> ghElements = new List<GH_Element>();

            if (!DA.GetData(0, ref gh_floorLayout) || gh_floorLayout.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in FL input");
                return;
            }

            var copy = new FloorLayout(gh_floorLayout.Value);

            if (DA.GetData("Id", ref levelId) && !string.IsNullOrEmpty(levelId)) {
                copy.Id = levelId;
            }
            if (DA.GetData("Plane", ref levelPlane) && levelPlane.IsValid) {
                copy.Plane = levelPlane;
            }
            // An open or invalid curve leaves the existing floor boundary unchanged.
            if (DA.GetData("Boundary", ref boundary) && boundary.IsValid && boundary.IsClosed) {
                copy.Boundary = boundary;
            }
            if (DA.GetData("Level Code", ref levelCode) && !string.IsNullOrEmpty(levelCode)) {
                copy.LevelCode = levelCode;
            }
            // The return value is ignored; when nothing is connected the list stays empty and the
            // Any check below keeps the existing apartments.
            DA.GetDataList("Apartments", ghApartments);
            if (ghApartments != null && ghApartments.Any()) {
                // Filtering runs after the Any check, so an input made only of nulls still assigns
                // a list: two null items make Any true and the result has zero entries, clearing
                // the apartments.
                copy.Apartments = ghApartments
                    .Where(a => a != null && a.Value != null)
                    .Select(a => a.Value)
                    .ToList();
            }
            if (DA.GetData("LLU", ref llu) && llu != null) {
                copy.LLU = llu.Value;
            }
            // Zero or negative distances are ignored, so this component cannot set a corridor
            // value to 0.
            if (DA.GetData("Corridor Distance", ref corridorDist) && corridorDist > 0) {
                copy.CorridorDistance = corridorDist;
            }
            if (DA.GetData("Corridor Width", ref corridorWidth) && corridorWidth > 0) {
                copy.CorridorWidth = corridorWidth;
            }
            // Walls use the same read, filter and replace steps as Apartments.
            DA.GetDataList("Walls", walls);
            if (walls != null && walls.Any()) {
                copy.Walls = walls
                    .Where(w => w != null && w.Value != null)
                    .Select(w => w.Value)
                    .ToList();
            }
            // If GetData fails, properties stays null and the && stops before IsValid is read.
            if (DA.GetData("Properties", ref properties) && properties.IsValid) {
                copy.Properties = properties.Value;
            }
            // Elements follow the same pattern, so a list of only null items also empties the
            // collection.
            DA.GetDataList("Elements", ghElements);
            if (ghElements != null && ghElements.Any()) {
                copy.Elements = ghElements
                    .Where(e => e != null && e.Value != null)
                    .Select(e => e.Value)
                    .ToList();
            }

            DA.SetData(0, new GH_FloorLayout (copy));
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to find the component, so it has to
        /// stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("29fb4b94-bd4b-4f0a-9e09-6d98069cffba"); }
        }
    }
}
