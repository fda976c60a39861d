/*
 * Wraps SunVectorsGenerator for a single latitude input. It constructs the generator with that
 * latitude and runs CalculateSunVectorsAprilFebruary. It then outputs the generator's SunVectors
 * list and the string returned by GetDaytimeLength.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Utility
{
    public class GhSunVectorsGenerator : GH_Component
    {
        public GhSunVectorsGenerator()
          : base("Sun Vectors Generator", "Nickname",
              "Description",
              "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Latitude", "Lat", "Latitude", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Sun Vectors", "SV", "Sun vectors", GH_ParamAccess.list);
            pManager.AddTextParameter("Daytime", "DT", "Daytime length", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double latitude = 0;
            // The GetData result is ignored, so with no latitude connected the generator runs with
            // 0.
            DA.GetData(0, ref latitude);

            SunVectorsGenerator sunVectorsGenerator = new SunVectorsGenerator(latitude);
            // SunVectors and the daytime string are read only after this call.
            sunVectorsGenerator.CalculateSunVectorsAprilFebruary();
            List<Vector3d> sunVectors = sunVectorsGenerator.SunVectors;
            string daytimeLength = sunVectorsGenerator.GetDaytimeLength();

            DA.SetDataList(0, sunVectors);
            DA.SetData(1, daytimeLength);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("DDC17F9B-9431-4B32-9BFE-F59E702967C0");
            }
        }
    }
}
