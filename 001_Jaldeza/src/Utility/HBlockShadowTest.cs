using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Utility
{
    /// <summary>
    /// Grasshopper component that outlines an HBlock's shadow from a list of sun vectors; it passes
    /// the block to Insolation.HblockShadow and outputs a single curve.
    /// </summary>
    public class HBlockShadowTest : GH_Component
    {
        public HBlockShadowTest()
          : base("HBlockShadowTest", "Nickname",
              "Description",
              "Jaldeza-new", "Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "", GH_ParamAccess.item);
            pManager.AddVectorParameter("Sun Vectors", "SV", "", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Min per Vector", "M", "Minutes per vector", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Shadow Boundary", "SB", "", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock goo_hb = new GH_HBlock();
            List<Vector3d> vectors = new List<Vector3d>();
            int minPerVector = 0;

            // Each input must be present; a missing HBlock, vector list or minute count, or a goo
            // holding no HBlock, ends the solve with nothing written to SB.
            if (!DA.GetData(0, ref goo_hb) || goo_hb.Value == null) return;
            if (!DA.GetDataList(1,vectors)) return;
            if (!DA.GetData(2, ref minPerVector)) return;

            HBlock hb = goo_hb.Value;

            // Only the vectors and minutes per vector are supplied here; the third argument is
            // zero and the mesh argument is null.
            Insolation insObj = new Insolation(vectors, minPerVector, 0d, null);

            var bound = insObj.HblockShadow(hb);

            DA.SetData(0, bound);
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
            get { return new Guid("086f1fa6-22c5-4839-9478-9f99d52d2b04"); }
        }
    }
}
