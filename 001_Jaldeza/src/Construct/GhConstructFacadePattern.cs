using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using VelviNix.Facades;
using Jaldeza.Goo;

namespace Jaldeza.Construct
{
    /// <summary>
    ///     Конструктор компонента паттерна фасада Jaldeza
    /// </summary>
    public class GhConstructFacadePattern : GH_Component
    {
        /// <summary>
        ///     Инциализация компонента
        /// </summary>
        public GhConstructFacadePattern()
            : base("Construct Facade Pattern", "ConFacPattern",
                "Constructs facade pattern from google spreadsheet data.", "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        ///     Регистрация входов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Название типа фасада", GH_ParamAccess.item);
            pManager.AddTextParameter("DataRows", "R", "Ряды кодов из таблицы", GH_ParamAccess.list);
            pManager.AddTextParameter("Parapets", "P", "Парапеты из таблицы в виде 'модуль;парапет'",
                GH_ParamAccess.list);
            pManager.AddTextParameter("Side", "Side", "Сторона фасада", GH_ParamAccess.item);

            // Only parapets are optional; missing name, rows or side make the solve return
            // silently with no message.
            pManager[2].Optional = true;
        }

        /// <summary>
        ///     Регистрация выходов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FacadePattern", "P", "FacadePattern", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Решение кода внутри компонента
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // creates new facade pattern from parameters and puts it to DA
            var name = string.Empty;
            if (!DA.GetData(0, ref name)) return;

            // getting all codes
            var dataRows = new List<string>();
            if (!DA.GetDataList(1, dataRows)) return;

            var parapetRows = new List<string>();
            DA.GetDataList(2, parapetRows);

            var side = string.Empty;
            if (!DA.GetData(3, ref side)) return;
            // Side must match a Side enum name exactly (case-sensitive); otherwise nothing is
            // output, which keeps the Enum.Parse below from throwing.
            if (!Enum.IsDefined(typeof(Side), side)) return;

            var rows = new List<List<string>>();
            foreach (var row in dataRows)
            {
                // splits every string to codes by ';' and then adding to rows
                var codes = row.Split(';').ToList();
                rows.Add(codes);
            }

            // Rows are reversed so the last spreadsheet row becomes rows[0]; e.g. input rows R1,
            // R2, R3 give the list R3, R2, R1.
            rows.Reverse();

            // creates pattern and sets it to DA
            var facadePattern = new FacadePattern(name, (Side) Enum.Parse(typeof(Side), side), rows);

            // split and transform every parapet to UT Parapet from rows
            var parapets = new List<Parapet>();
            foreach (var codes in parapetRows)
            {
                // A row "M1;P1" gives bottom module M1 and parapet P1; a row with no ';' uses the
                // same text for both, and extra fields between first and last are ignored.
                var parapet = new Parapet
                {
                    BottomModuleName = codes.Split(';').First(),
                    ParapetModulName = codes.Split(';').Last()
                };

                parapets.Add(parapet);
            }

            facadePattern.Parapets = parapets;

            DA.SetData(0, new GH_FacadePattern(facadePattern));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("6F09D26F-CF08-4552-B585-06FF675DD163");
    }
}
