using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Construct
{
    /// <summary>
    /// Grasshopper component that builds a Wall from an id and plane, with optional base curve and
    /// height.
    /// </summary>
    public class GhConstructWall : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhConstructWall class.
        /// </summary>
        public GhConstructWall()
          : base("Construct Wall", "ConWall",
              "Создает новую стену",
              "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость привязки стены", GH_ParamAccess.item);
            pManager.AddCurveParameter("BaseCurve", "B", "Базовая кривая стены", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Высота стены", GH_ParamAccess.item);
            // Base curve and height are optional and are not validated here.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Wall", "W", "Стена", GH_ParamAccess.item);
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

            Curve curve = null;
            // Without a base curve this stays null and is passed on as is to the Wall constructor.
            DA.GetData(2, ref curve);

            double height = 0;
            // A missing height reaches the Wall as 0; negative values are not rejected either.
            DA.GetData(3, ref height);

            // Only id and plane are checked above, so a wall is always produced once they pass.
            Wall wall = new Wall(id, plane, curve, height);

            DA.SetData(0, new GH_Wall(wall));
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
            get { return new Guid("736ed504-43b5-427d-baaf-e30851c7faee"); }
        }
    }
}
