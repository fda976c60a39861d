/*
 * Produces sized level codes for an HBlock from a level code given without sizes, by handing both
 * to LevelCodesCombinator. The first and last step come from the third and fourth
 * underscore-separated parts of the block's idSection property. If that property is missing, a
 * warning is shown and fixed values are used for both. The height step and a list of four values
 * are the same on every solve. Each combination the combinator returns is wrapped as a
 * GH_LevelCode and output in the order returned. The apartment configuration must be supplied for
 * the solve to go on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Utility
{
    [Obsolete]
    public class GhLevelCodeOptionsGenerator : GH_Component
    {
        public GhLevelCodeOptionsGenerator() : base("Level Code Options Generator", "CodeGen",
            "Реализует подбор шагов в квартирах для наилучшего соответствия целевому набору площадей", "Jaldeza-new",
            "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
            pManager.AddTextParameter("Level Code", "lc", "Код картирографии (без размеров)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Apartment Configuration", "AC", "Apartment configuration (deserialised YAML)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "lc", "Список кодов квартирографии (с размерами) в порядке наилучшего соответствия", GH_ParamAccess.list);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("d25adffa-66c4-4d8b-9def-b3fd0359129f"); }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock hBlockGoo = null;
            var levelCode = string.Empty;

            // The short-circuit makes sure Value is read only after GetData succeeded and the goo
            // is set.
            if (!DA.GetData(0, ref hBlockGoo) || hBlockGoo.Value == null)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "HBlock is null");
                return;
            }
            var hBlock = hBlockGoo.Value;

            if (!DA.GetData(1, ref levelCode))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "LevelCode is null or empty");
                return;
            }

            AptConfiguration aptConfig = null;

            // Without a configuration the solve ends with no message and no output.
            if (!DA.GetData(2, ref aptConfig))
            {
                return;
            }
            
            double firstStep = 0;
            double heightStep = 0;
            double lastStep = 0;

            string sectionCode;
            if (hBlock.Properties.TryGetValue("idSection", out sectionCode))
            {
                var steps = sectionCode.Split('_').Skip(2).Take(2).Select(n => Convert.ToDouble(n)).ToList();
                firstStep = steps[0];
                // Both branches use the same height step; only the first and last steps depend on
                // the section.
                heightStep = 2230.0;
                lastStep = steps[1];
            }
            else
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,$"В секции {hBlock.Id} не записано свойство idSection, будут использованы дефолтные значения вертикальных шагов");
                firstStep = 6520.0;
                heightStep = 2230.0;
                lastStep = 6520.0;
            }

            // The four fixed values go in as the combinator's first argument, followed by the
            // three steps.
            var combinator = new LevelCodesCombinator(new List<double>()
            {
                3300,
                3600,
                3900,
                4200,
            }, firstStep, heightStep, lastStep);
            
            var combinatons = combinator.FindCombinations(hBlock, levelCode);

            // Wrapped as goo for the output list, keeping the order the combinator returned.
            var combinationsGoo = combinatons.Select(lc => new GH_LevelCode(lc)).ToList();

            DA.SetDataList(0, combinationsGoo);
        }
    }
}
