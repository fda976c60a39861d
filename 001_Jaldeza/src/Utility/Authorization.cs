/*
 * Starts the authorization routine from a Grasshopper canvas: each time the component solves with
 * its Start input true, it calls Authenticate.GetAuthorisation, and it produces no outputs.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

using Jaldeza.FormsWPF;

namespace Jaldeza.Utility
{
    public class Authorization : GH_Component
    {
        public Authorization() : base("Authorization", "Auth", "User authorization", "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Start defaults to true, so an unconnected component makes the authorization call on
            // every solve; only setting it to false makes SolveInstance do nothing.
            pManager.AddBooleanParameter("Start", "Start", "Start user authorization", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var start = false;
            DA.GetData(0, ref start);

            if (start)
            {
                Authenticate.GetAuthorisation();
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("09f0f2dd-4e44-490e-b589-750b312f6cdb"); }
        }
    }
}
