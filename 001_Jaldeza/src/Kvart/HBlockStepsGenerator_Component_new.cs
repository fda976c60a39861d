/*
 * Produces candidate cell layouts for one HBlock through HBlockStepsGenerator and outputs them
 * wrapped as GH_CellLayout. Before generating, it reads the standard from the active Rhino
 * document's string table and stores it in the global Settings.Standard. The component keeps a
 * string-keyed dictionary of layouts across solves. The dictionary is handed to each new generator
 * and replaced afterwards by the generator's own, so what one solve builds is available to the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Kvart
{
    public class HBlockStepsGenerator_Component_new : GH_Component
    {
        List<CellLayoutDbMongo> cellLayoutDb;
        /// <summary>
        /// This field lives as long as the component instance. It starts empty and is overwritten
        /// after every successful solve.
        /// </summary>
        Dictionary<string, List<CellLayout>> cellLayoutDic;
        public HBlockStepsGenerator_Component_new()
            : base("HBlockStepsGenerator-test", "HBlockStepsGenerator-test",
                "Generates all possible step layouts within the bounds of the given hblock",
                "Jaldeza-new", "Kvartirografiya")
        {
            cellLayoutDic = new Dictionary<string, List<CellLayout>>();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
            // The database switch is required: if it is not connected, the solve returns without a
            // message and without output.
            pManager.AddBooleanParameter("FromDataBase", "DB", "Use cellLayouts from database", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Cell Layout", "CL",
                "CellLayoutd with acceptable horizontal and vertical sizes", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock hblock = new GH_HBlock();
            if (!DA.GetData(0, ref hblock))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "HBlock is null");
                return;
            }
            bool useDb = false;

            if (!DA.GetData(1, ref useDb))
            {
                return;
            }

            var doc = RhinoDoc.ActiveDoc;
            // The document string key is spelled "standart". If it is absent, the solve throws
            // instead of posting a runtime message.
            var standard = doc.Strings.GetValue("standart");

            if (standard == null)
                throw new Exception("В файле не записан стандарт в свойство \"standart\"");

            Settings.Standard = standard;

            // The HBlock is rebuilt from the goo value, and the cached dictionary is passed in
            // together with the chosen standard.
            var generator = new HBlockStepsGenerator(new HBlock(hblock.Value), useDb, cellLayoutDic, Settings.Standard);

            var result = generator.CellLayouts.Select(c=> new GH_CellLayout(c));
            // The generator's dictionary is kept so that the next solve starts from it.
            cellLayoutDic = generator.CellLayoutDic;
            DA.SetDataList(0, result);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("73249EC8-C7EA-4088-8A7E-BB4767ED8AAB");
    }
}
