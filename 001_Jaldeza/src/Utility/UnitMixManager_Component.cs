/*
 * Grasshopper component that runs a unit-mix calculation. It reads sections, optional levels, a
 * standard and a unit-mix project, hands them to a UnitMixManager, and outputs the manager's
 * HBlocks and its ResUnitMix. Apartment area records are loaded from a MongoDB repository on the
 * first solve and cached in a field, so later solves of the same component reuse them without
 * querying again. New HBlock and Level objects are built from each wrapped input value before
 * being passed to the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using VelviNix;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;
using VelviNix.Data;
using VelviNix.Data.Models;
using MongoDB.Bson;

namespace Jaldeza.Utility
{
    public class UnitMixManager_Component : GH_Component
    {
        /// <summary>
        /// Cached apartment-area records: null until the first SolveInstance, then kept for every
        /// later solve of this component instance.
        /// </summary>
        private List<AptContainerAreaMongo> aptAreasDb = null;
        public UnitMixManager_Component()
          : base("UnitMixManager", "UnitMixManager",
              "Расчет квартирографии",
              "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "Список секций", GH_ParamAccess.list);
            pManager.AddGenericParameter("Levels", "L", "Список уровней", GH_ParamAccess.list);
            pManager.AddGenericParameter("Standard", "S", "Стандарт", GH_ParamAccess.item);
            pManager.AddGenericParameter("UnitMixDB", "UDB", "Проект квартирографии из базы данных", GH_ParamAccess.item);

            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlocks", "HB", "Список секций", GH_ParamAccess.list);
            pManager.AddGenericParameter("ResultKvartirografiya", "RK", "Получившиеся проценты.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_HBlock> ghHBlocks = new List<GH_HBlock>();
            List<GH_Level> ghLevels = new List<GH_Level>();
            VelviNix.Kvartirografiya.Standard standart = new VelviNix.Kvartirografiya.Standard();
            UnitMixDB unitMixDB = new UnitMixDB();

            // The repository query runs before any input is read, so it happens even when a
            // required input is missing and the method returns early.
            if (aptAreasDb == null)
                aptAreasDb = MongoRepository<AptContainerAreaMongo, ObjectId>.Get();

            // HBlocks, Standard and UnitMixDB are required; a failed read ends the solve with no
            // output and no runtime message, while Levels may stay empty.
            if (!DA.GetDataList(0, ghHBlocks)) return;
            DA.GetDataList(1, ghLevels);
            if (!DA.GetData(2, ref standart)) return;
            if (!DA.GetData(3, ref unitMixDB)) return;

            // The manager receives newly constructed HBlock and Level objects built from each
            // goo's Value rather than the wrappers themselves.
            List<HBlock> hBlocks = ghHBlocks.Select(h => new HBlock(h.Value)).ToList();
            List<Level> levels = ghLevels.Select(l => new Level(l.Value)).ToList();

            UnitMixManager unitMixManager = new UnitMixManager(hBlocks, standart, unitMixDB, aptAreasDb, 10, levels);

            // The manager's HBlocks are wrapped again in GH_HBlock for the list output, and
            // ResUnitMix is set directly as the second output.
            DA.SetDataList(0, unitMixManager.HBlocks.Select(h => new GH_HBlock(h)));
            DA.SetData(1, unitMixManager.ResUnitMix);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            get { return new Guid("8ECC675F-C345-4AD6-8652-A259CDC65F7D"); }
        }
    }
}
