/*
 * Checks whether the apartments on one residential floor of a house block get enough insolated
 * windows, and outputs a single true or false. SolveInstance stops with an error message, and sets
 * no output, when the block has no windows, no residential levels, or no apartments on the level
 * it picks. CheckHBInsol lays that level's apartment geometry into level coordinates. It then
 * matches each apartment window to the nearest block window, whose Insol value decides the count.
 * An apartment passes on its full required count, or else on the reduced count where one exists,
 * and the first apartment that fails ends the check with false.
 */
using Grasshopper.Kernel;
using System;
using System.Linq;
using Jaldeza.Goo;

namespace Jaldeza.Utility
{
    public class GhHBlockInsolation : GH_Component
    {
        public GhHBlockInsolation() : base("Hblock Insolation", "HbInsol",
          "Проверяет проходит ли планировка секции по инсоляции",
          "Jaldeza-new", "Utility")
        {
        }

        public override Guid ComponentGuid => new Guid("6311EEDD-AB9B-4057-BCD8-DD4E15147354");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "House block", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Insolation", "I", "Insolation result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock ghhb = null;
            if (!DA.GetData(0, ref ghhb))
                return;

            var hblock = ghhb.Value;
            if(hblock == null)
                return;

            // CheckHBInsol calls First on this collection for every apartment window, so an empty
            // window set has to be stopped here.
            if (hblock.Windows==null || !hblock.Windows.Any())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Секция " + hblock.Id + " не содержит окон.");
                return;
            }

            if (hblock.Levels == null ||!hblock.Levels.Any(l => l.LvlType == VelviNix.LevelType.Residential))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Секция " + hblock.Id + " не содержит жилых этажей.");
                return;
            }

            // Only one floor is checked: the first residential level, in Levels order, that has a
            // floor layout.
            var firstLevel = hblock.Levels.Where(l => 
                        l.LvlType == VelviNix.LevelType.Residential).Where(l => 
                        l.FloorLayout != null).FirstOrDefault();

            // firstLevel is null here when every residential level lacks a floor layout.
            if (firstLevel == null || !firstLevel.FloorLayout.Apartments.Any())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Секция " + hblock.Id + " не содержит квартир на этаже.");
                return;
            }

            bool allInsol = CheckHBInsol(hblock, firstLevel);

            DA.SetData(0, allInsol);
        }

        private static bool CheckHBInsol(VelviNix.HBlock hblock, VelviNix.Level level)
        {
            // Apartment geometry is moved into the level's coordinates so its window origins can
            // be compared by distance with the block's windows.
            var aptGeoms = new GH_Level(level).PlaceApartmentGeometryToLevelCoordinates();

            bool AllInsol = true;
            foreach (var agGoo in aptGeoms)
            {
                var ag = agGoo.Value;
                // Both required counts come from the room count; the reduced one can be null,
                // meaning no relaxed requirement applies.
                int planInsolNum = VelviNix.Insolation.NumberOfInsolatedWindows(ag.RoomsCount);
                var planInsolNumReduced = VelviNix.Insolation.NumberOfInsolatedWindowsReduced(ag.RoomsCount);

                int actualInsolNum = 0;
                int actualInsolNumReduced = 0;
                foreach (var aptWin in ag.Windows)
                {
                    // The block window with the closest plane origin stands in for this apartment
                    // window, and its Insol value is what gets counted. The whole window list is
                    // sorted once per apartment window.
                    var hbWin = hblock.Windows.OrderBy(w => w.Plane.Origin.DistanceTo(aptWin.Plane.Origin)).First();

                    // OK counts toward both the strict and the reduced tally, Maybe only toward
                    // the reduced one, and any other value toward neither.
                    if (hbWin.Insol == VelviNix.InsolationCheck.OK)
                    {
                        actualInsolNum++;
                        actualInsolNumReduced++;
                    }
                    else if (hbWin.Insol == VelviNix.InsolationCheck.Maybe)
                    {
                        actualInsolNumReduced++;
                    }
                }

                // Example: required 2, actual 1, reduced requirement 1 and reduced actual 2 means
                // the apartment passes; the same counts with a null reduced requirement make it
                // fail.
                if(planInsolNum > actualInsolNum)
                {
                    if (planInsolNumReduced == null)
                    {
                        AllInsol = false; break;
                    }
                    else if (actualInsolNumReduced < planInsolNumReduced)
                    {
                        AllInsol = false; break;
                    }
                }

            }

            // Stays true when every apartment passes, and also when the level yields no apartment
            // geometry.
            return AllInsol;
        }

    }
}
