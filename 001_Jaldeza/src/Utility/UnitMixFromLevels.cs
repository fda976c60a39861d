/*
 * Each section is tagged with its input position and sorted by importance. It then gets candidate
 * levels, either those whose Id equals its own, or those matching its rounded perimeter, corner
 * count, orientation and window insolation. SelectionUnitMix picks one level per section against
 * the requested mix. The chosen layout is copied into the section's residential and apartment
 * levels, and each level's mix is added to a running total that is finally ordered by the
 * requested mix. Output sections follow the sorted order, not the input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Data;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Utility
{
    /// <summary>
    /// Picks one stored level per section to approach the target apartment mix. It writes that
    /// level's layout into the section's residential and apartment levels and sums the resulting
    /// mix.
    /// </summary>
    public class UnitMixFromLevels : GH_Component
    {
        public UnitMixFromLevels() : base("UnitMixFromLevels", "UnitMixFromLvls",
            "Выборка подходящей квартирографии из заранее записаных уровней", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "Список секций", GH_ParamAccess.list);
            pManager.AddGenericParameter("Levels", "L", "Список уровней", GH_ParamAccess.list);
            pManager.AddGenericParameter("Kvartirografia", "K", "Квартирография из таблицы", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "Список секций", GH_ParamAccess.list);
            pManager.AddGenericParameter("ResultKvartirografiya", "RK", "Получившиеся проценты.",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var hBlocks = new List<GH_HBlock>();
            var levels = new List<GH_Level>();
            var kvartirografia = new Kvartirografiya();

            if (!DA.GetDataList(0, hBlocks)) return;
            if (!DA.GetDataList(1, levels)) return;
            if (!DA.GetData(2, ref kvartirografia)) return;

            var hBlockList = hBlocks.Select(h => new HBlock(h.Value)).ToList();
            var levelList = levels.Select(l => new Level(l.Value)).ToList();
            // Обработка HBlock
            var result = new Kvartirografiya
            {
                AptPercentages = new List<AptPercentage>()
            };
            for (var k = 0; k < hBlockList.Count; k++)
            {
                // The old tag is removed first so that Add does not fail when a section arrives
                // already tagged.
                hBlockList[k].Properties.Remove("originalIndex");
                hBlockList[k].Properties.Add("originalIndex", k.ToString());
            }
            // All later lists are indexed in this sorted order, so originalIndex is the only link
            // back to the input position.
            hBlockList = HBlockExtension.SortByImportanceForKvartirografiya(hBlockList);
            // Обработка HBlock

            var outputHBlocks = new List<GH_HBlock>();
            var outputLevelList = new List<Level>();

            // Подбор уровней для секций из заранее подобраных или подгрантированых вручную
            if (outputLevelList.Count == 0)
            {
                var candidateLevelLists = new List<List<Level>>();
                foreach (var hb in hBlockList)
                {
                    // Levels whose Id equals the section's Id count as prepared choices and skip
                    // the geometric filter.
                    var levelsFromKvart = levelList.Where(l => l.Id == hb.Id);
                    if (levelsFromKvart.Count() != 0)
                    {
                        candidateLevelLists.Add(levelsFromKvart.ToList());
                        continue;
                    }
                    // Perimeters are compared in thousands after rounding. For example, 96400
                    // gives 96.4, which rounds to 96, so level perimeters from about 95500 to
                    // 96500 match.
                    var hbPerimeter = hb.Boundary.GetLength() / 1000;
                    candidateLevelLists.Add(levelList.Where(l => Math.Round(l.FloorLayout.Boundary.GetLength() / 1000) == Math.Round(hbPerimeter) && CheckHBInsol(hb, l)).ToList());
                }

                if (candidateLevelLists.Count != 0)
                {
                    // Floor counts are passed in the same sorted order as the candidate lists.
                    var selection = new SelectionUnitMix(candidateLevelLists, kvartirografia, hBlockList.Select(h => h.TotalFloors).ToList(), 120);
                    outputLevelList.AddRange(selection.ResultLevels.Select(l => new Level(l)));
                }
            }
            // Подбор уровней для секций из заранее подобраных или подгрантированых вручную

            for (var i = 0; i < hBlockList.Count; i++)
            {
                var newHBlock = new HBlock(hBlockList[i]);
                // A chosen level without a floor layout leaves the section unchanged and adds
                // nothing to the mix. outputLevelList must hold one entry per section at the same
                // index.
                if (newHBlock == null || outputLevelList[i].FloorLayout == null)
                {
                    outputHBlocks.Add(new GH_HBlock(newHBlock));
                    continue;
                }

                // The chosen level is moved onto the section's plane before its mix is computed.
                var newLevel = new Level(outputLevelList[i])
                {
                    Plane = newHBlock.Plane
                };

                // Only residential and apartment levels receive the layout. Each one adds its mix to
                // the total, so a section with two such levels counts twice.
                for (var j = 0; j < newHBlock.Levels.Count; j++)
                {
                    if (newHBlock.Levels[j].LvlType != LevelType.Residential &&
                        newHBlock.Levels[j].LvlType != LevelType.Apartment)
                        continue;

                    // Every qualifying level gets its own FloorLayout built from the chosen
                    // layout.
                    newHBlock.Levels[j].FloorLayout = new FloorLayout(newLevel.FloorLayout);
                    var levelKvartirografiya = new Kvartirografiya(newLevel, kvartirografia);
                    result += levelKvartirografiya;
                }

                outputHBlocks.Add(new GH_HBlock(newHBlock));
            }

            // The total is reordered to follow the entries of the requested mix.
            result.SortApartPercentageFromReqUnitMix(kvartirografia);
            DA.SetDataList(0, outputHBlocks);
            DA.SetData(1, result);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("142b9c6f-d8a1-4400-a97e-ea4dbd6b7905");

        /// <summary>
        /// Заменяет id на те что есть в обработанной квартирографиии
        /// </summary>
        /// <param name="kvart"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static Level RenameIdApt(Kvartirografiya kvart, Level level)
        {
            var outLevel = new Level(level);
            for (var i = 0; i < kvart.AptPercentages.Count; i++)
            {
                var apt = kvart.AptPercentages[i];
                // Entry i is paired with apartment i by position. The layout needs an apartment at
                // every index whose percentage is nonzero; zero entries leave the id unchanged.
                if (apt.Percentage != 0) outLevel.FloorLayout.Apartments[i].AptGeometry.Id = apt.Size.Id;
            }

            return outLevel;
        }

        /// <summary>
        /// Проверка, хватает ли оконных проемов для секции с такой конфигурацией квартиры
        /// </summary>
        private static bool CheckHBInsol(HBlock hblock, Level level)
        {
            // The corner counts must match first, so a four-corner section rejects a six-corner
            // level.
            if (VelviNix.Util.GetCurveCorners(level.FloorLayout.Boundary).Count != VelviNix.Util.GetCurveCorners(hblock.Boundary).Count)
                return false;
            level = new Level(level);
            // Maps the level from its own plane to the section's plane, so that apartment and
            // section windows can be compared by position.
            var transform = Transform.PlaneToPlane(level.Plane, hblock.Plane);
            var aptGeos = ((new GH_Level(level).Transform(transform)) as GH_Level).PlaceApartmentGeometryToLevelCoordinates();
            // A level marked "L" is rejected for a section whose Size contains "R", and the
            // reverse also holds. Without an Orient property, orientation is not checked.
            if (level.Properties != null && level.Properties.ContainsKey("Orient"))
            {
                if (hblock.Size.Contains("R") && level.Properties["Orient"] == "L")
                    return false;
                else if (hblock.Size.Contains("L") && level.Properties["Orient"] == "R")
                    return false;
            }
            var result = true;
            foreach (var aptGoo in aptGeos)
            {
                var sunwindowsNeeded = Insolation.NumberOfInsolatedWindows(aptGoo.Value.RoomsCount);
                var sunwindowsNeededReduced = Insolation.NumberOfInsolatedWindowsReduced(aptGoo.Value.RoomsCount);
                var insolatedCount = 0;
                var semiInsolatedCount = 0;
                foreach (var aptWin in aptGoo.Value.Windows)
                {
                    var nearestHbWindow =
                        hblock.Windows.OrderBy(w => w.Plane.Origin.DistanceTo(aptWin.Plane.Origin)).First();
                    // OK counts toward both tallies, while Maybe counts only toward the
                    // semi-insolated tally.
                    if (nearestHbWindow.Insol == InsolationCheck.OK)
                    {
                        insolatedCount += 1;
                        semiInsolatedCount += 1;
                        continue;
                    }
                    if (nearestHbWindow.Insol == InsolationCheck.Maybe)
                    {
                        semiInsolatedCount += 1;
                        continue;
                    }
                }
                if (insolatedCount < sunwindowsNeeded)
                {
                    // An apartment short on fully insolated windows still passes if a reduced
                    // requirement exists and the OK plus Maybe windows meet it. For example, with
                    // a need of 2, a reduced need of 2, one OK and one Maybe, the apartment
                    // passes.
                    if (sunwindowsNeededReduced != null && (semiInsolatedCount >= sunwindowsNeededReduced || sunwindowsNeededReduced == null))
                        continue;
                    // A single failing apartment rejects the whole level.
                    result = false;
                    break;
                }
            }
            return result;
        }


        public static Curve CreateHblockBoundaryFromPoints(Curve inputCurve, Plane plane)
        {
            // Обращение контура, чтобы движение было по часовой стрелке
            if (inputCurve.ClosedCurveOrientation() != CurveOrientation.Clockwise)
                inputCurve.Reverse();
            var corners = VelviNix.Util.GetCurveCorners(inputCurve);
            // The first corner is appended again to close the polyline.
            corners.Add(corners[0]);
            // The index of the corner nearest the plane origin is found here. Corner 0 and its
            // appended copy tie, and OrderBy is stable, so index 0 wins.
            var cyclicShift = corners.Select((point, index) => new { point, index }).OrderBy(a => a.point.DistanceTo(plane.Origin)).Select(a => a.index).First();
            return new Polyline(VelviNix.Util.ShiftList(corners, cyclicShift)).ToNurbsCurve();
        }
    }
}
