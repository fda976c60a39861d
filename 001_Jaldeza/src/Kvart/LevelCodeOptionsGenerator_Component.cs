/*
 * Expands one unsized level code string into sized level codes, one per supplied cell layout, by
 * passing the string and each layout to the LevelCode constructor. If either input is missing, the
 * solve returns with no output. The results keep the order of the incoming layouts; nothing here
 * scores or sorts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;


namespace Jaldeza.Kvart
{
    public class LevelCodeOptionsGenerator_Component : GH_Component
    {
        public LevelCodeOptionsGenerator_Component()
            : base("Level Code Options Generator", "CodeGen",
                "Реализует подбор шагов в квартирах для наилучшего соответствия целевому набору площадей",
                "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The same code string is reused unchanged for every layout.
            pManager.AddTextParameter("Level Code", "lc", "Код картирографии (без размеров)", GH_ParamAccess.item);
            pManager.AddGenericParameter("CellLayout", "CL", "Варианты разбивки уровня на ячейки",
                GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "lc", "Список кодов квартирографии (с размерами) в порядке наилучшего соответствия",
                GH_ParamAccess.list);
        }

        public override Guid ComponentGuid => new Guid("840C5790-1FE1-4582-B36B-9095FAD11BCA");

        protected override System.Drawing.Bitmap Icon => null;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string lc = string.Empty;
            List<GH_CellLayout> cellLayouts = new List<GH_CellLayout>();

            if (!DA.GetData(0, ref lc))
            {
                return;
            }

            // An empty or unconnected layout list ends the solve, so an empty result list is never
            // set.
            if (!DA.GetDataList(1, cellLayouts))
            {
                return;
            }

            // The Grasshopper wrappers are unpacked to plain CellLayout values.
            var layouts = cellLayouts.Select(c => c.Value).ToList();

            List<GH_LevelCode> result = new List<GH_LevelCode>();

            foreach (var layout in layouts)
            {
                // Each layout yields exactly one code, so three layouts give three output codes.
                var code = new LevelCode(lc, layout);
                result.Add(new GH_LevelCode(code));
            }

            DA.SetDataList(0, result);
        }
    }
}
