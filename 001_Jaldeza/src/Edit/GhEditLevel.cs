/*
 * Grasshopper component that edits a level. It builds a new Level from the required L input, then
 * overrides id, plane, height, floor number, floor layout, level type and properties from optional
 * inputs read by index in registration order. Numeric inputs are taken only when positive, and the
 * level type must be a defined LevelType value. Inputs are read in a fixed order, so a step that
 * returns early prevents every later input from being applied.
 */
using System;
using Grasshopper.Kernel;
using VelviNix;
using Jaldeza.Goo;
using Rhino.Geometry;

namespace Jaldeza.Edit {
    public class GhEditLevel : GH_Component {
        public GhEditLevel() : base("Edit Level", "EdLvl", "Редактирует этаж",
            "Jaldeza-new", "Edit") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("Level", "L", "Level", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для этажа", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Высота этажа", GH_ParamAccess.item);
            pManager.AddNumberParameter("FloorNumber", "N", "Номер этажа", GH_ParamAccess.item);
            pManager.AddGenericParameter("FloorLayout", "F", "Геометрия этажа", GH_ParamAccess.item);
            // Appending Level.LevelTypesDescription puts the accepted type codes into the
            // parameter description, and the same text is reused in the warning below.
            pManager.AddIntegerParameter("LevelType", "T", "Тип этажа: " + Level.LevelTypesDescription, GH_ParamAccess.item);
            pManager.AddGenericParameter("Properties", "Pr", "Параметры", GH_ParamAccess.item);
            // Indices 1 to 7 are every input after Level, so only L must be connected.
            for (int i = 1; i <= 7; i++)
                pManager[i].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Level", "L", "Level", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA) {
            GH_Level gh_level = null;
            string levelId = string.Empty;
            // A default-constructed Plane is only a placeholder; it is overwritten by GetData or
            // never used.
            Plane levelPlane = new Plane();
            double height = 0;
            double floorNumber = 0;
            GH_Properties properties = null;
            GH_FloorLayout ghfl = null;
            int lvlType = -1;

            if (!DA.GetData(0, ref gh_level) || gh_level.Value == null) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in L input");
                return;
            }

            var level = new Level(gh_level.Value);

            if (level == null) {
                return;
            }

            if (DA.GetData(1, ref levelId) && !string.IsNullOrEmpty(levelId)) {
                level.Id = levelId;
            }
            if (DA.GetData(2, ref levelPlane) && levelPlane.IsValid) {
                level.Plane = levelPlane;
            }
            // A height of 0 or below keeps the source height.
            if (DA.GetData(3, ref height) && height > 0) {
                level.Height = height;
            }
            // FloorNumber is a double and must be above 0, so 0 or a negative number leaves it
            // unchanged.
            if (DA.GetData(4, ref floorNumber) && floorNumber > 0) {
                level.FloorNumber = floorNumber;
            }
            if (DA.GetData(5, ref ghfl) && ghfl != null) {
                level.FloorLayout = ghfl.Value;
            }
            // An out-of-range type code aborts the whole solve with a warning, so no level is
            // output and the edits above are discarded, even valid ones. A type of 12 produces no
            // output.
            if (DA.GetData(6, ref lvlType)) {
                // Enum.IsDefined tests the integer against the values declared in LevelType, so a
                // code in a gap between declared values is rejected as well; the default of -1 is
                // never tested because this runs only after GetData succeeds.
                if (!Enum.IsDefined(typeof(LevelType), lvlType)) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Тип уровня может быть в пределах от 0 до 11: " +
                                                                      Level.LevelTypesDescription);
                    return;
                }

                level.LvlType = (LevelType)lvlType;
            }
            // Read after the level type, so properties are also dropped when the type check
            // returns early.
            if (DA.GetData(7, ref properties) && properties.IsValid) {
                level.Properties = properties.Value;
            }


            DA.SetData(0, new GH_Level(level));
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved files by this GUID, so it has to stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("c1ed0d1b-0ae2-424e-a26a-7133fc9cac86"); }
        }
    }
}
