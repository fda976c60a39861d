/*
 * Computes window insolation for one calculation point against mesh surroundings, after confirming
 * that a current local authorization token exists. The first iteration of a solution looks up and
 * checks the token, storing the outcome in authCheck, which later iterations of the same solution
 * reuse instead of checking again. The inputs build a VelviNix.Insolation, and a cancel angle is
 * derived from the window width and depth. Then either a quick result code, or a detailed result
 * with per-vector flags, total minutes, a partial flag and index intervals, is output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using VelviNix;
using Jaldeza.FormsWPF;
using PmAuth;

namespace Jaldeza.Utility
{
    public class GhInsolation : GH_Component
    {
        /// <summary>
        /// Outcome of the token check made on the first iteration; every later iteration reads it,
        /// so the token is checked once per solution rather than once per data item.
        /// </summary>
        private bool authCheck;

        public GhInsolation()
          : base("Insolation", "Insol", "Compute insolation", "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Sun Vectors", "SunVectors", "Sun vectors which starts at calculation point", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Minutes Per Vector", "MinPerVector", "How many minutes between adjacent vectors", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lattitude", "Lattitude", "Lattitude", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh Surroundings", "Surroundings", "Mesh-type surroundings which must be taken for calculating", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Window Plane", "Plane", "Vertical plane in calculation point. Z-axis directs to outside the window", GH_ParamAccess.item);
            pManager.AddNumberParameter("Width", "Width", "Window width", GH_ParamAccess.item);
            pManager.AddNumberParameter("Depth", "Depth", "Window depth", GH_ParamAccess.item);
            // Fast defaults to true, so only the first output is filled unless this input is set
            // to false.
            pManager.AddBooleanParameter("Fast Insolation", "Fast", "Fast or detailed insolation calculation. True by default", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Insolation result", "Result", "Результат расчета инсоляции. 0 - не проходит, 1 - проходит с учетом занижения на 30 мин, 2 - проходит", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Vector Results", "VectorResults", "Result for each vector", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Total Time", "TotalTime", "Total minutes of insolation", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Partial", "Partial", "Partial Insolation", GH_ParamAccess.item);
            pManager.AddIntervalParameter("SunIntervals", "Intervals", "Интервалы инсоляции", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // auth check
            if (RunCount == 1)
            {
                var localToken = Authenticate.FindLocalToken();
                // A missing token or any check result other than ACTUAL counts as unauthorized:
                // the warning is added, authCheck is cleared, and nothing is output for the rest
                // of the solution.
                if (localToken == null || Authenticator.CheckToken(localToken) != Authenticator.TokenResult.ACTUAL)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "пользователь не авторизован");
                    authCheck = false;
                    return;
                }
                authCheck = true;
            }

            // Later iterations skip the token lookup and depend entirely on the value stored on
            // the first run.
            if (!authCheck)
            {
                return;
            }

            var sunVectors = new List<Vector3d>();
            var minPerVector = 0;
            var lattitude = 0d;
            var mesh = new Mesh();
            var plane = Plane.Unset;
            var width = 0d;
            var depth = 0d;
            var fast = true;

            // All seven inputs before Fast are required; failing to read any one of them ends this
            // iteration with no output.
            if (!DA.GetDataList(0, sunVectors)) return;
            if (!DA.GetData(1, ref minPerVector)) return;
            if (!DA.GetData(2, ref lattitude)) return;
            if (!DA.GetData(3, ref mesh)) return;
            if (!DA.GetData(4, ref plane)) return;
            if (!DA.GetData(5, ref width)) return;
            if (!DA.GetData(6, ref depth)) return;
            DA.GetData(7, ref fast);

            var insol = new VelviNix.Insolation(sunVectors, minPerVector, lattitude, mesh);

            // The angle from width and depth is passed with the plane to whichever calculation
            // mode is chosen below.
            var verticalAngle = VelviNix.Insolation.CalculateCancelAngle(width, depth);

            if (fast)
            {
                // Fast mode sets only the Result output, using the code scale described on that
                // output; the other four outputs stay empty.
                var res = insol.CheckPlane(plane, verticalAngle);
                DA.SetData(0, res);
            }
            else
            {
                var res = insol.CalculateInsolationTime(plane, verticalAngle);
                DA.SetData(0, res.Result);
                DA.SetDataList(1, res.VectorResults);
                DA.SetData(2, res.TotalMinutes);
                DA.SetData(3, res.PartialInsolatioin);
                var intervals = new List<Interval>();
                // Each interval pairs the i-th start index with the i-th end index as returned,
                // without converting them to minutes; the loop runs over the start list's count
                // and reads the end list at the same positions.
                for (int i = 0; i < res.InsolationStartIndex.Count; i++)
                {
                    var iterval = new Interval(res.InsolationStartIndex[i], res.InsolationEndIndex[i]);
                    intervals.Add(iterval);
                }
                DA.SetDataList(4, intervals);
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
            get { return new Guid("5b7600dd-d55c-40d3-b7f3-c475252c6fd1"); }
        }
    }
}
