/*
 * Grasshopper component that builds a Window from a plane plus insolation, type and living-room
 * settings, and outputs it as GH_Window. The plane is required and must be valid. Insolation is
 * range-checked before being cast to InsolationCheck, while the type integer is cast to WindowType
 * as given. Unconnected inputs fall back to the registered defaults of 2, 0 and true.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Construct
{
    public class GhConstructWindow : GH_Component
    {
        public GhConstructWindow()
          : base("Construct Window", "ConWin",
              "Создает окно",
              "Jaldeza-new", "Construct")
        {}

        public override Guid ComponentGuid => new Guid("79F8084A-E931-4E15-AA3E-65BEEB9F5494");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Insol", "I", "Инсоляция. 0 - не проходит, " +
                "1 - проходит с занижением на 30мин, 2 - проходит в любом случае.", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("Type", "T", "Тип окна: 0 - окно, 1 - балкон", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Living", "L", "Тип комнаты: True - жилая (инсолируемая), " +
                "False - нежилая (неинсолируемая)", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Window", "Win", "Window", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane pl = default(Plane);
            // intInsol starts at -1, so if GetData leaves it untouched the range check below
            // rejects it instead of casting a value.
            int intInsol = -1; InsolationCheck Insol = default(InsolationCheck); int typeInt = 0; bool living = true;

            // Plane
            if (!DA.GetData<Plane>(0, ref pl)
                || !pl.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid plane");
                return;
            }

            // Insolation
            DA.GetData(1, ref intInsol);
            // Only 0, 1 and 2 are accepted; for example, 1 becomes InsolationCheck value 1, while
            // 3 produces a warning and no output.
            if (intInsol >= 0 && intInsol <= 2)
                Insol = (InsolationCheck)intInsol;
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Isnolation может быть только 0, 1 или 2");
                return;
            }

            // Window type
            DA.GetData(2, ref typeInt);
            // Unlike insolation, the type value has no range check here and is cast directly.
            WindowType wt = (WindowType)typeInt;

            DA.GetData(3, ref living);

            // The plane goes to the Window constructor; the three settings are assigned afterwards
            // through the object initializer.
            DA.SetData(0, new Goo.GH_Window(new Window(pl) { Insol = Insol, WinType = wt, Living =  living}));
        }
    }
}
