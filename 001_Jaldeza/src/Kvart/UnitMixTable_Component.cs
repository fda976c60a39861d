/*
 * Turns a required and an actual kvartirografiya into a text table for Grasshopper. UnitMixTable
 * pairs the two inputs into rows. SolveInstance writes a header of ten column titles at path
 * {0,0}, then one branch per row at {0,1}, {0,2} and so on. Each branch holds exactly ten strings
 * in header order, and blanks stand in for absent values so that the columns stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;


using VelviNix.Kvartirografiya;



namespace Jaldeza.Kvart
{
    public class UnitMixTable_Component : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the UnitMixTable_Component class.
        /// </summary>
        public UnitMixTable_Component()
          : base("UnitMixTableConstructor", "UnitMixTable",
              "Создает сводную таблицу квартирографии",
              "Jaldeza-new", "Kvartirografiya")
        {
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("074B86DE-BEF0-4127-B772-29E0C81FF17F"); }
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Required Kvartirografiya", "rKv", "Квартирография по заданию", GH_ParamAccess.item);
            pManager.AddGenericParameter("Resulting Kvartirografiya", "fKv", "Квартирография фактическая", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Table", "Table", "Description", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var requiredKvartirografiya = new Kvartirografiya();
            // If either input is missing, the component returns before any output is set.
            if (!DA.GetData(0, ref requiredKvartirografiya))
                return;
            var resultKvartirografiya = new Kvartirografiya();
            if (!DA.GetData(1, ref resultKvartirografiya))
                return;
            var tree = new DataTree<string>();
            GH_Path path = new GH_Path(0, 0);
            var unitMixTbl = new UnitMixTable(requiredKvartirografiya, resultKvartirografiya);
            var topRow = new List<string> { "Комнатность",
                                        "Типоразмер",
                                        "Площадь ОТ",
                                        "Площадь ДО",
                                        "Процент (по заданию)",
                                        "Процент общий (по заданию)",
                                        "Процент (по факту)",
                                        "Кол-во квартир (по факту)",
                                        "Процент общий (по факту)",
                                        "Отклонение"};
            tree.AddRange(topRow, path);
            // Data rows start at 1 because branch {0,0} already holds the header.
            int rowNum = 1;
            foreach (var item in unitMixTbl.TableRows)
            {
                path = new GH_Path(new int[] { 0, rowNum });
                // A FlatSize.All row leaves the room-count cell blank. Other rows show the enum's
                // integer value.
                if (item.NumberOfRooms != FlatSize.All)
                {
                    tree.Add(string.Format("{0}", (int)item.NumberOfRooms), path);
                }
                else
                {
                    tree.Add(string.Empty, path);
                }
                // A row without a Size gets three blanks here, for the size id, the minimum area
                // and the maximum area, which keeps the row at ten cells.
                tree.Add(item.Size?.Id ?? string.Empty, path);
                if (item.Size != null)
                    tree.Add(item.Size.MinArea.ToString(), path);
                else
                    tree.Add(string.Empty, path);
                if (item.Size != null)
                    tree.Add(item.Size.MaxArea.ToString(), path);
                else
                    tree.Add(string.Empty, path);

                // The remaining six numeric cells are formatted with the default ToString, so the
                // current culture decides the decimal separator.
                tree.Add(item.Percentage.ToString(), path);
                tree.Add(item.PercentageSubTotal.ToString(), path) ;
                tree.Add(item.PercentageFact.ToString(), path);
                tree.Add(item.NumberOfApartments.ToString(), path);
                tree.Add(item.PercentageSubTotalFact.ToString(), path);
                tree.Add(item.PercentageDifference.ToString(), path);
                rowNum += 1;
            }
            DA.SetDataTree(0, tree);
        }
    }
}
