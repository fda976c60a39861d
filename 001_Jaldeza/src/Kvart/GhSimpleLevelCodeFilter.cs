/*
 * Exposes SimpleLevelCodeFilter as a Grasshopper component. The component collects a list of level
 * codes, one apartment mix and a standard name, and passes them into the filter's constructor. It
 * then copies the filter's four result lists and its joined warnings to the outputs. All the work
 * happens inside the filter; this class only moves data in and out.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Jaldeza.Properties;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Kvart
{
    public class GhSimpleLevelCodeFilter : GH_Component
    {
        public GhSimpleLevelCodeFilter()
          : base("SimpleLevelCodeFilter", "SimpleLevelCodeFilter",
              "Description",
              "Jaldeza-new", "Kvartirografiya")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("LevelCodes", "C", "Список Level Code для каждой секции", GH_ParamAccess.list);
            pManager.AddGenericParameter("Kvartirografia", "K", "Квартирография из таблицы", GH_ParamAccess.item);
            pManager.AddTextParameter("Standart", "S","Название стандарта", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("LevelCodes", "C", "Наиболее подходящие Level Code для каждой секции", GH_ParamAccess.list);
            pManager.AddTextParameter("MirrorLevelCodes", "M", "Зеркальные копии", GH_ParamAccess.list);
            pManager.AddTextParameter("NotFromDB", "notBD", "Нет квартир в базе данных", GH_ParamAccess.list);
            pManager.AddTextParameter("Before sort group", "notSort", "До группировки", GH_ParamAccess.list);
            pManager.AddTextParameter("Warnings", "W", "Предупреждения", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These starting values are overwritten by GetData. They matter only in that each
            // return below leaves every output unset.
            var levelSections = new List<string>();
            var kvartirografiya = new Kvartirografiya();
            var stand = "";

            if (!DA.GetDataList(0, levelSections))
                return;

            if (!DA.GetData(1, ref kvartirografiya))
                return;

            // An empty code list stops the solve before the filter is built, even when the other
            // inputs are present.
            if (levelSections.Count == 0)
                return;

            if (!DA.GetData(2, ref stand))
                return;

            // Output order mirrors registration: filtered codes, mirror copies, codes with no
            // apartments in the database, the pre-grouping list, then warnings.
            var filter = new SimpleLevelCodeFilter(levelSections, kvartirografiya, stand);
            DA.SetDataList(0, filter.ResultFilterLvlCodes);
            DA.SetDataList(1, filter.MirrorsList);
            DA.SetDataList(2, filter.NotDBApts);
            DA.SetDataList(3, filter.BeforeSort);
            // The warnings collection is joined with newlines into one item, because output 4 is
            // registered with item access.
            DA.SetData(4, string.Join("\n", filter.Warnings));

        }

        protected override System.Drawing.Bitmap Icon
        {
            // No icon is supplied, so Grasshopper shows its default one.
            get { return null; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("63752E1E-E167-401B-838C-1CD773AEBE3A"); }
        }
    }
}
