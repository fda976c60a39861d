using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Construct
{
    /// <summary>
    /// Grasshopper component that builds one Level from an id, plane and positive height, with
    /// optional floor number, layout, type and properties.
    /// </summary>
    public class GhConstructLevel : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhConstructLevel class.
        /// </summary>
        public GhConstructLevel()
          : base("Construct Level", "ConLvl",
              "Создает новый уровень",
              "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для этажа", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Высота этажа", GH_ParamAccess.item);
            pManager.AddNumberParameter("FloorNumber", "N", "Номер этажа", GH_ParamAccess.item);
            pManager.AddGenericParameter("FloorLayout", "F", "Геометрия этажа", GH_ParamAccess.item);
            // LevelType defaults to 0 when unconnected, so a level always gets a type.
            pManager.AddIntegerParameter("LevelType", "T", "Тип этажа: " + VelviNix.Level.LevelTypesDescription,
                GH_ParamAccess.item, 0);
            pManager.AddGenericParameter("Properties", "Pr", "Параметры", GH_ParamAccess.item);

            // Inputs 0 to 2 stay required; FloorNumber, FloorLayout, LevelType and Properties may
            // be left unconnected.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Level", "L", "Level", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string id = string.Empty;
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

            double height = 0;
            // Zero and negative heights are rejected.
            if (!DA.GetData(2, ref height) || height <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Высота этажа должна быть больше 0");
                return;
            }

            double floorNumber = 0;
            // FloorNumber is a double and defaults to 0 when missing.
            DA.GetData(3, ref floorNumber);
            GH_FloorLayout floorLayout = null; 
            DA.GetData(4, ref floorLayout);
            int lvlType = 0;
            DA.GetData(5, ref lvlType);
            GH_Properties ghProps = null;
            DA.GetData(6, ref ghProps);

            // The type is checked against the LevelType enum itself, so the 0 to 11 range in the
            // message holds only while the enum keeps those values.
            if (!Enum.IsDefined(typeof(LevelType), lvlType))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Тип уровня может быть в пределах от 0 до 11: " + VelviNix.Level.LevelTypesDescription);
                return;
            }

            // The null checks let a level be built without layout or properties; those members are
            // then null.
            VelviNix.Level level = new VelviNix.Level(id, plane, height)
            {
                FloorNumber = floorNumber,
                Properties = ghProps != null ? ghProps.Value : null,
                FloorLayout = floorLayout != null ? floorLayout.Value : null,
                LvlType = (LevelType)lvlType
            };

            DA.SetData(0, new GH_Level(level));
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
            get { return new Guid("6dbc8e0d-072d-4a99-b6fe-8710927db9a7"); }
        }
    }
}
