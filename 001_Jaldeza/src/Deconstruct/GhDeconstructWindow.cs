/*
 * Grasshopper component that unwraps a window from its generic input and outputs its plane,
 * insolation code, window type code and living-room flag. Missing or empty input stops it with an
 * error; otherwise each value is written by output name rather than by index.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using VelviNix;

using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructWindow : GH_Component
    {
        public GhDeconstructWindow()
            : base("Deconstruct Window", "DeWin", "Редактирует окно", "Jaldeza-new", "Deconstruct")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Window", "Win", "Window", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Insol", "I", "Инсоляция. 0 - не проходит, 1 - проходит с занижением на 30мин, 2 - проходит в любом случае.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Type", "T", "Types: 0 - window, 1 - balcony", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Living", "L", "Types living room: true - insolate, false - not", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Window ghWindow = null;
            if (!DA.GetData(0, ref ghWindow) || ghWindow.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in input");
                return;
            }
            Window win = ghWindow.Value;

            // These strings must match the names registered in RegisterOutputParams, so renaming a
            // parameter there means changing them here too.
            DA.SetData("Plane", win.Plane);
            // Insol and WinType are cast to int to fit the integer outputs, and the codes are the
            // ones listed in the output descriptions.
            DA.SetData("Insol", (int)win.Insol);
            DA.SetData("Type", (int)win.WinType);
            DA.SetData("Living", win.Living);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("4b831600-4d9b-4542-a237-1475ea7dc569"); }
        }
    }
}
