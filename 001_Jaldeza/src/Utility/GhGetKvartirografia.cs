/*
 * Builds a Kvartirografiya from a table read out of Google Sheets, where branch 0 holds the column
 * headings and each later branch is one row. The text inputs name the headings that hold the room
 * count, the Euro flag, the type size, the minimum and maximum area and the percentage. The Rooms
 * list gives the cell values that stand for each FlatSize. Each row becomes one AptPercentage with
 * an AreaSize, and the list of these builds the Kvartirografiya; its Percentage list and the
 * object itself are the outputs. A missing or empty input stops the solve with an error before any
 * row is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Utility
{
    public class GhGetKvartirografia : GH_Component
    {
        public GhGetKvartirografia()
            : base("ConstructKvartirografia", "ConKvart",
                "Создает класс квартирографии из данных гугл-таблицы",
                "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Data", "D", "Данные из GoogleSheets", GH_ParamAccess.tree);
            pManager.AddTextParameter("RoomsCount", "RC", "Количество комнат", GH_ParamAccess.item);
            pManager.AddTextParameter("Type", "T", "Евро или классика", GH_ParamAccess.item);
            pManager.AddTextParameter("TypeSize", "S", "Типоразмер", GH_ParamAccess.item);
            pManager.AddTextParameter("MinArea", "Min", "Минимальная площадь", GH_ParamAccess.item);
            pManager.AddTextParameter("MaxArea", "Min", "Максимальная площадь", GH_ParamAccess.item);
            pManager.AddTextParameter("Percentage", "P", "Процент", GH_ParamAccess.item);
            // Order matters: items 0 to 4 map to Studio through FourBedrooms and item 5, if present,
            // to FiveBedrooms; fewer than five items makes the lookup throw.
            pManager.AddTextParameter("Rooms", "R", "Комнатность", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Percentage", "P", "Percentage", GH_ParamAccess.list);
            pManager.AddGenericParameter("Kvartirografia", "K", "Kvartirografia", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string roomCount = string.Empty;
            string type = string.Empty;
            string typeSizeHeading = string.Empty;
            string minAreaHeading = string.Empty;
            string maxAreaHeading = string.Empty;
            string percentage = string.Empty;
            List<string> RoomsIdentifireNames = new List<string>();

            GH_Structure<GH_String> tree;
            if (!DA.GetDataTree(0, out tree))
                return;

            if (!DA.GetData(1, ref roomCount) || string.IsNullOrEmpty(roomCount))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "RoomCount is null or empty");
                return;
            }

            if (!DA.GetData(2, ref type) || string.IsNullOrEmpty(type))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Type is null or empty");
                return;
            }

            if (!DA.GetData(3, ref typeSizeHeading) || string.IsNullOrEmpty(typeSizeHeading))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "TypeSize is null or empty");
                return;
            }

            if (!DA.GetData(4, ref minAreaHeading) || string.IsNullOrEmpty(minAreaHeading))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "MinArea is null or empty");
                return;
            }

            if (!DA.GetData(5, ref maxAreaHeading) || string.IsNullOrEmpty(maxAreaHeading))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "MaxArea is null or empty");
                return;
            }

            if (!DA.GetData(6, ref percentage) || string.IsNullOrEmpty(percentage))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Percentage is null or empty");
                return;
            }

            // GetDataList succeeds on an empty list too, so the count is checked as well.
            if (!DA.GetDataList(7, RoomsIdentifireNames) || RoomsIdentifireNames.Count == 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Rooms is null or empty");
                return;
            }

            // One entry per data row, kept in row order.
            var percentageList = new List<AptPercentage>();

            // The header row; headings are matched by exact string equality, so case and spacing
            // must match the inputs.
            var headers = tree.Branches[0];

            // Starts at 1 to skip the header branch, so a tree holding only headers gives an empty
            // list.
            for (int i = 1; i < tree.Branches.Count; i++)
            {
                // Cells are indexed by header position j, so each row needs at least as many cells
                // as the header row, or the lookup throws.
                var branchStringList = tree.Branches[i].Select(b => b.ToString()).ToList();
                var aptPercentage = new AptPercentage();
                // These three are collected across the columns and combined into an AreaSize once
                // the whole row has been read.
                var typeSize = string.Empty;
                var minArea = string.Empty;
                var maxArea = string.Empty;
                for (int j = 0; j < headers.Count; j++)
                {
                    // Headings are tested in a fixed order, so if two heading inputs name the same
                    // column, only the first matching branch takes it.
                    var header = headers[j];

                    if (roomCount == header.ToString())
                    {
                        // A cell matching none of the room names stays Undefined.
                        var numRooms = FlatSize.Undefined;
                        // Cells are compared with exact equality, and the first matching room name
                        // wins.
                        if (branchStringList[j] == RoomsIdentifireNames[0]) 
                        {
                            numRooms = FlatSize.Studio;
                        }
                        else if (branchStringList[j] == RoomsIdentifireNames[1])
                        {
                            numRooms = FlatSize.OneBedroom;
                        }
                        else if (branchStringList[j] == RoomsIdentifireNames[2])
                        {
                            numRooms = FlatSize.TwoBedrooms;
                        }
                        else if (branchStringList[j] == RoomsIdentifireNames[3])
                        {
                            numRooms = FlatSize.ThreeBedrooms;
                        }
                        else if (branchStringList[j] == RoomsIdentifireNames[4])
                        {
                            numRooms = FlatSize.FourBedrooms;
                        }
                        else if (RoomsIdentifireNames.Count > 5 && branchStringList[j] == RoomsIdentifireNames[5])
                        {
                            numRooms = FlatSize.FiveBedrooms;
                        }

                        aptPercentage.NumberOfRooms = numRooms;
                    }
                    else if (type == header.ToString())
                    {
                        // ToLower makes this case-insensitive. It accepts Cyrillic е or евро and
                        // Latin e or euro; anything else, an empty cell included, sets Euro to
                        // false.
                        if (branchStringList[j].ToLower() == "е" || branchStringList[j].ToLower() == "евро" ||
                            branchStringList[j].ToLower() == "e" || branchStringList[j].ToLower() == "euro")
                        {
                            aptPercentage.Euro = true;
                        }
                        else
                        {
                            aptPercentage.Euro = false;
                        }
                    }
                    else if (typeSizeHeading == header.ToString())
                    {
                        typeSize = branchStringList[j];
                    }
                    else if (minAreaHeading == header.ToString())
                    {
                        minArea = branchStringList[j];
                    }
                    else if (maxAreaHeading == header.ToString())
                    {
                        maxArea = branchStringList[j];
                    }
                    else if (percentage == header.ToString())
                    {
                        // Turns the sheet's fraction into a percent, for example a cell of 0.35
                        // gives 35; double.Parse uses the current culture, so the decimal
                        // separator must match it.
                        aptPercentage.Percentage = double.Parse(branchStringList[j]) * 100.0;
                    }
                }

                // The area cells are parsed only here, so every row needs numeric cells under both
                // area headings; a missing or non-numeric value makes double.Parse throw and ends
                // the solve.
                var percentageSize = new AreaSize
                {
                    Id = typeSize,
                    MinArea = double.Parse(minArea),
                    MaxArea = double.Parse(maxArea)
                };

                aptPercentage.Size = percentageSize;

                percentageList.Add(aptPercentage);
            }

            // All rows are passed together, and the resulting Kvartirografiya supplies the
            // Percentage list output alongside itself.
            var kvartirografiya = new Kvartirografiya(percentageList);

            DA.SetDataList(0,kvartirografiya.Percentage);
            DA.SetData(1,kvartirografiya);
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("34c9ed33-1c9a-4b48-b002-ced2a846981e"); }
        }
    }
}
