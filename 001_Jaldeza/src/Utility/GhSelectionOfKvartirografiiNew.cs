/*
 * For each section, chooses the set of level codes whose apartment mix best fits a target
 * kvartirografiya. The choice is scored together with the mixes already chosen for earlier
 * sections. Each branch of the input tree is one section. A single floor count is repeated for all
 * sections. Sections are processed in branch order, and every choice is added to a running total,
 * so earlier sections shape later choices. Outputs are one representative level code per section
 * and the chosen level codes grouped by section index. It also outputs the combined mix, reordered
 * by room count and size, and that mix's difference from the target as text.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Linq;
using System;
using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;

namespace Jaldeza.Utility
{
    public class GhSelectionOfKvartirografiiNew : GH_Component
    {
        public GhSelectionOfKvartirografiiNew()
          : base("GhSelectionOfKvartirografiiNew", "SelKvar",
            "Выборка подходящей квартирографии",
            "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LevelCodes", "L", "Дерево с левел-кодами", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Kvartirografia", "K", "Квартирография из таблицы", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Coeficent", "C", "Добавочное значение для неподходящих квартир", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Total Floors", "TF", "Количество этажей", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("GHLevelCode", "L", "Левел-код", GH_ParamAccess.list);
            pManager.AddGenericParameter("AllLevelCode", "AL", "Все левел коды на секцию.", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Kvartirografiya", "K", "Наиболее подходящая квартирография.", GH_ParamAccess.item);
            pManager.AddTextParameter("Difference", "D", "Разница в площади.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            var levelCodeTree = new GH_Structure<IGH_Goo>();
            var selectedKvart = new Kvartirografiya();
            int coef = 0;
            List<int> totalFloors = new List<int>();

            if (!DA.GetDataTree(0, out levelCodeTree))
                return;

            // An empty tree sets no outputs.
            if (levelCodeTree.DataCount == 0)
                return;

            var levelCodeInpuLists = new List<List<LevelCode>> ();
            // Branch order sets the section index i that is used for the floor counts and the
            // output paths below.
            foreach (var levelCodelist in levelCodeTree.Branches)
            {
                var intermediateList = 
                    levelCodelist.Select(b => (b as GH_LevelCode).Value).ToList(); // получение левелкодов из входных параметров
                levelCodeInpuLists.Add(intermediateList);
            }

            // получение входных параметров(таблица квартирографии, коэff, этажность)
            if (!DA.GetData(1, ref selectedKvart))
                return;

            if (!DA.GetData(2, ref coef))
                return;

            if (!DA.GetDataList(3, totalFloors))
                return;

            // добавление этажности, если она одна, а секций несколько
            if (totalFloors.Count == 1 && levelCodeInpuLists.Count != 1)
            {
                for (int i = 0; i < levelCodeInpuLists.Count - 1; i++)
                {
                    totalFloors.Add(totalFloors[0]);
                }
            }

            var selectedLevelCode = new List<LevelCode>();
            var selectedLevelCodeGH = new GH_Structure<GH_LevelCode>();
            var groupKvartirografiyi = new Kvartirografiya() { AptPercentages = new List<AptPercentage>() };

            // Only sections with both level codes and a floor count are processed. For example,
            // three branches with two floor counts handle only sections 0 and 1.
            for (var i = 0; i < Math.Min(totalFloors.Count, levelCodeInpuLists.Count); i++) // для каждой секции
            {
                var group = new LevelCodesGroup(levelCodeInpuLists[i], totalFloors[i], selectedKvart);

                // The keys are candidate apartment mixes for this section, and each maps to the
                // level codes that produce it.
                var diffLcList = group.DictKvart.Keys.ToList();

                for (int lcIndex = 0; lcIndex < diffLcList.Count; lcIndex++)
                {
                    // The candidate is scored together with everything chosen so far. The score is
                    // written back onto the key so the next line can rank candidates by it.
                    var groupFloorlevelcodeDiff = new Kvartirografiya(diffLcList[lcIndex]);
                    groupFloorlevelcodeDiff += groupKvartirografiyi;
                    groupFloorlevelcodeDiff.CalculateDifference(selectedKvart, coef);
                    diffLcList[lcIndex].Difference = groupFloorlevelcodeDiff.Difference;
                }

                // The lowest difference wins, and ties go to the earlier key because OrderBy keeps
                // the original order. The result is null only when the group has no candidates.
                var selectedFloorLevelCode = diffLcList.OrderBy(kv => kv.Difference).FirstOrDefault();

                if (selectedFloorLevelCode == null)
                {
                    // A null is kept so positions in the first output still line up with section
                    // indices.
                    selectedLevelCode.Add(null);
                }
                else
                {
                    // The chosen level codes are put on path {i}, so each section keeps its own
                    // branch.
                    selectedLevelCodeGH.AppendRange(
                        group.DictKvart[selectedFloorLevelCode].Select(l => new GH_LevelCode(l)),
                        new GH_Path(i));
                    selectedLevelCode.Add(group.DictKvart[selectedFloorLevelCode][0]);

                    // Growing the running total makes the next section's candidates be scored
                    // against the combined mix.
                    groupKvartirografiyi += selectedFloorLevelCode;
                }
            }

            // The sum keeps the Difference of its first operand, so the total is scored here.
            groupKvartirografiyi.CalculateDifference(selectedKvart, coef);

            // Sorting first makes GroupBy, which keeps first-appearance order, yield groups in
            // ascending room count.
            groupKvartirografiyi.AptPercentages = groupKvartirografiyi.AptPercentages.OrderBy(a => a.NumberOfRooms).ToList();

            var grFlats = groupKvartirografiyi.AptPercentages.GroupBy(g => g.NumberOfRooms);

            List<AptPercentage> reorderedapts = new List<AptPercentage>();

            // Within each room count, _XS entries come first, then the other sizes in the order
            // the target table lists them, then _XL. Middle sizes that do not appear in the target
            // table are dropped.
            foreach (var grFlat in grFlats)
            {
                //обратить внимание, что reorderedapts добавляется напрямую, без сравнения с ексел-табличкой
                reorderedapts.AddRange(grFlat.Where(a => a.Size.Id == "_XS"));
                List<AptPercentage> grFlatMedium = grFlat.Where(a => a.Size.Id != "_XS" &&
                                                                     a.Size.Id != "_XL").ToList();
                // Example: for 2-room flats, if the target lists _M before _S, the mix's _M
                // entries come before its _S entries, whatever order they had before.
                foreach (var aptPer in selectedKvart.AptPercentages)
                {
                    List<AptPercentage> matchingFlats = grFlatMedium.Where(b => b.NumberOfRooms == aptPer.NumberOfRooms &&
                                                                          b.Size.Id == aptPer.Size.Id).ToList();
                    if (matchingFlats.Count > 0)
                    {
                        reorderedapts.AddRange(matchingFlats);
                    }
                }
                reorderedapts.AddRange(grFlat.Where(a => a.Size.Id == "_XL"));
            }

            groupKvartirografiyi.AptPercentages = reorderedapts.Where(a => a != null).ToList();

            // A null level code for a skipped section is wrapped as well, so this list has one
            // item per processed section.
            var lcNew = selectedLevelCode.Select(lc => new GH_LevelCode(lc)).ToList();

            DA.SetDataList(0, lcNew); // выводим лист наиболее подходящих левелкодов
            DA.SetDataTree(1, selectedLevelCodeGH); 
            DA.SetData(2, groupKvartirografiyi); // выводим наиболее подходящую квартирографию
            // This is the difference computed on the whole mix before the reordering; the
            // reordering does not rescore it.
            DA.SetData(3, groupKvartirografiyi.Difference.ToString()); 

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("BA6319AD-0B5C-4B74-8F5F-4F6B2951A761"); }
        }
    }
}
