using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Construct
{
    /// <summary>
    /// Grasshopper component that builds an LLU from an id, plane and closed outer boundary; all
    /// three inputs are required.
    /// </summary>
    public class GhConstructLLU : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhConstructLLU class.
        /// </summary>
        public GhConstructLLU()
          : base("Construct LLU", "ConLLU",
              "Создает новый ЛЛУ",
              "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для ЛЛУ", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний периметр ЛЛУ", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("LLU", "L", "LLU", GH_ParamAccess.item);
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

            Curve boundary = null;
            // The short-circuit keeps IsValid from running on a null curve when no boundary was
            // supplied.
            if (!DA.GetData(2, ref boundary) || !boundary.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid boundary curve");
                return;
            }

            // An open outline is rejected even if the curve itself is valid, because the boundary
            // must enclose the core.
            if (!boundary.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Незамкнутый контур");
                return;
            }

            // Output is produced only after every check passes; any warning leaves the output
            // empty.
            LLU llu = new LLU(id, plane, boundary);

            DA.SetData(0, new GH_LLU(llu));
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
            get { return new Guid("99036c4e-2674-40b5-9d8c-58dbc529a549"); }
        }
    }
}
