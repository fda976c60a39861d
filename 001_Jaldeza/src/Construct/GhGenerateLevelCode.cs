/*
 * Grasshopper component that feeds a list of HBlocks, their LLU step counts, a five-part apartment
 * mix in percent and the allowed apartment codes into LevelCodeGenerator, then publishes the
 * results. Every input is required, and the counts are checked before the generator runs. The LLU
 * step list is padded to one entry per HBlock. The generator's nested level codes become a data
 * tree with one branch per outer index, its percentages go out as a list, and its exception
 * strings are shown as warnings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Construct
{
    public class GhGenerateLevelCode : GH_Component
    {
        public GhGenerateLevelCode()
            : base(
                "GenerateLevelCode",
                "LevCode",
                "Generate possible level codes for hblock",
                "Jaldeza-new",
                "Construct"
            )
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // With list access, Grasshopper runs SolveInstance once per input branch, so each
            // branch's HBlocks are handled together.
            pManager.AddGenericParameter(
                "HBlocks",
                "HB",
                "House Blocks. Квартирография будет распределена между секциями в одной ветке",
                GH_ParamAccess.list
            );
            pManager.AddIntegerParameter(
                "LLU steps", 
                "L",
                "Optional LLU steps for each HBlock. Defaults to 2 steps for buildings up to 18 stories and 3 steps for 19+ stories",
                GH_ParamAccess.list
            );
            pManager.AddIntegerParameter(
                "AptTypology",
                "AT",
                "Доля квартир разной комнатности в процентах. Требуется 5 чисел: процент студий, 1-комн, 2-комн, 3-комн и 4-комн.",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "AptCodes",
                "AC",
                "Список кодов квартир, которые должны можно использовать при сборке (CL_3_1, CL_2_1 и тд.). Список должен включать возможные LLU",
                GH_ParamAccess.list
            );
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(
                "LevelCodes",
                "LC",
                "Наиболее подходящий Level Code для каждой секции",
                GH_ParamAccess.tree
            );
            pManager.AddTextParameter(
                "Percentage",
                "P",
                "Процент квартирографии",
                GH_ParamAccess.list
            );
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Получаем входные данные
            var hBlockGoos = new List<GH_HBlock>();
            var LLUSteps = new List<int>();
            var aptTypologyPercentages = new List<int>();
            var aptCodes = new List<string>();

            // A list that cannot be read ends the solve without a message and without outputs.
            if (!DA.GetDataList(0, hBlockGoos)) return;
            if (!DA.GetDataList(1, LLUSteps)) return;
            if (!DA.GetDataList(2, aptTypologyPercentages)) return;
            if (!DA.GetDataList(3, aptCodes)) return;

            // Конвертируем входные данные
            var hBlocks = hBlockGoos.Select(goo => goo.Value).ToList();
            // Only the count is checked here, so five values such as 20, 30, 30, 15, 5 pass.
            if (aptTypologyPercentages.Count != 5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Требуется ровно 5 чисел, сумма которых должна быть равна 100");
                return;
            }

            if (LLUSteps.Count > hBlocks.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Количество шагов ллу не должно превышать количество секций.");
                return;
            }
            
            // If number of LLU steps is less than number of HBlocks, add more steps
            if (hBlocks.Count > LLUSteps.Count)
            {
                var difference = hBlocks.Count - LLUSteps.Count;
                var repeatedSteps = Enumerable.Repeat(LLUSteps.Last(), difference);
                LLUSteps.AddRange(repeatedSteps);
            }

            // Вызываем логику
            var generator = new LevelCodeGenerator(
                hBlocks, 
                LLUSteps, 
                aptTypologyPercentages.ToArray(), 
                aptCodes
            );

            var nestedLevelCodes = generator.LevelCodes;
            var resultPercentages = generator.Percentage;
            
            // Конвертируем строки в GH_String
            var tree = new GH_Structure<GH_String>();
            // Outer entry i goes to branch {0;i}; a null entry adds an empty list, so it
            // contributes no strings.
            for (var i = 0; i < nestedLevelCodes.Count; i++)
            {
                var path = new GH_Path(0, i);
                var ghStings = new List<GH_String>();
                
                if (nestedLevelCodes[i] != null)
                {
                    ghStings = nestedLevelCodes[i].Select(s => new GH_String(s)).ToList();
                }
                tree.AppendRange(ghStings, path);
            }

            DA.SetDataTree(0, tree);
            DA.SetDataList(1, resultPercentages);
            // Generator messages are added as warnings after both outputs are set, so they never
            // prevent the results from being published.
            AddExceptions(generator.Exceptions);
        }

        /// <summary>
        /// Shows each string from the list as a separate warning on the component.
        /// </summary>
        void AddExceptions(List<string> exceptions)
        {
            foreach (var exception in exceptions)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, exception);
        }
        protected override Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so it has to
        /// stay constant for existing files to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("034F416F-7F76-41C5-88B0-A6728C855E4F");
    }
}
