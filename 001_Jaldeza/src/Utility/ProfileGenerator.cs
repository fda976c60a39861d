using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;

using System.Windows.Forms;
using Jaldeza.Goo;
using YamlDotNet.Core;


namespace Jaldeza.Utility
{
    /// <summary>
    /// Street-profile component that registers a configuration item and a street width but has no
    /// outputs, and whose SolveInstance reads no inputs and sets no data.
    /// </summary>
    public class ProfileGenerator : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ProfileGenerator class.
        /// </summary>
        public ProfileGenerator()
          : base("GenerateProfile", "GenProfile",
              "Generates street profile from yaml configuration file",
              "Jaldeza-new", "Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Expects the deserialised yaml configuration as a generic item; nothing in this class
            // checks its type.
            pManager.AddGenericParameter("Profile Configuration", "Config", "Street prolile configuration (deserialised yaml)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Street Width", "W", "Street width", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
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
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it disconnects existing documents.
            get { return new Guid("40c70071-bbca-4b6f-a397-b40ccb2b0e9e"); }
        }
    }
}
