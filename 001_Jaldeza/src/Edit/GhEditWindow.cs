/*
 * Takes a Window and outputs a new Window with optional overrides for its plane, insolation check,
 * opening type and living-room flag. Unlike the other edit nodes here, a missing window input
 * simply returns, with no runtime message and no output set.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using System.Drawing;

namespace Jaldeza.Edit
{
    public class GhEditWindow : GH_Component
    {
        public GhEditWindow() : base("Edit Window", "EditWin",
              "Редактирование окна",
              "Jaldeza-new", "Edit")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Window", "W", "Window", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Insol", "I", "Инсоляция. 0 - не проходит, 1 - проходит с занижением на 30мин, 2 - проходит в любом случае.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Type", "T", "Opening type: 0 - window, 1 - balcony", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Living", "L", "Living room. If true, can be used for insolation)", GH_ParamAccess.item);
            for (int i = 1; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Window", "Win", "Window", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Window winGoo = null;
            Plane plane = Plane.Unset;
            // The -1 never reaches the range check, because that block runs only after GetData has
            // supplied a value.
            int insol = -1;
            int type = 0;
            // These defaults only seed the variables; each value is applied to the window only
            // when its input has data.
            bool living = true;

            if (!DA.GetData(0, ref winGoo) || winGoo.Value == null)
            {
                return;
            }
            var window = new Window(winGoo.Value);

            if (DA.GetData(1, ref plane))
            {
                if (plane.IsValid)
                {
                    window.Plane = plane;
                }
            }
            if (DA.GetData(2, ref insol))
            {
                // Only 0, 1 and 2 map onto InsolationCheck; for example, 3 or -1 keeps the
                // window's current setting.
                if(insol >= 0 && insol <= 2)
                {
                    window.Insol = (InsolationCheck)insol;
                }
            }
            if (DA.GetData(3, ref type))
            {
                // Any integer is cast to WindowType as given; the input description lists 0 for a
                // window and 1 for a balcony.
                window.WinType = (WindowType)type;
            }
            if (DA.GetData(4, ref living))
            {
                // A connected false is applied too, so this input can clear the flag.
                window.Living = living;
            }
            DA.SetData(0, new GH_Window(window));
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
            get
            {
                return new Guid("56e0038a-8d0e-4922-93fb-cf8de7f9756e");
            }
        }
    }
}
