/*
 * Builds one PlacedCellsContainer from text inputs: an "x;y" level coordinate, a comma-separated
 * list of cell codes, one "x;y" local coordinate per cell, and an apartment location name. The
 * i-th code is paired with the i-th coordinate to make an AptCell. The cells go into a
 * CellsContainer with the parsed ApartmentLocation. That container is placed at the level
 * coordinate with HorizontalSizeAnchor.Bottom and VerticalSizeAnchor.Left and sent to the single
 * output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Utility
{
    public class CreatePlacedCellsContainerComponent : GH_Component
    {
        public CreatePlacedCellsContainerComponent()
          : base("CreatePlacedCellsContainer", "CreatePlacedCellsContainer",
              "Creates PlacedCellsContainer",
              "Jaldeza-new", "DbUtility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("LevelCoordinate", "LC", "LevelCoordinate string (\"x;y\")", GH_ParamAccess.item);
            pManager.AddTextParameter("ModuleCodeString", "MC", "Module Code string", GH_ParamAccess.item);
            pManager.AddTextParameter("LocalCoordinates", "LCs", "List of cells local coordinates", GH_ParamAccess.list);
            pManager.AddTextParameter("AptLocaion", "L", "LocationCode", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("PlacedCellsContainer", "PCC", "Placed Cells Container", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string levelCoordinatesString = string.Empty;
            if (!DA.GetData(0, ref levelCoordinatesString)) return;
            string moduleCodes = string.Empty;
            if (!DA.GetData(1, ref moduleCodes)) return;
            List<string> localCoordinatesStrings = new();
            if (!DA.GetDataList(2, localCoordinatesStrings)) return;
            string stringLocationCode = string.Empty;
            if (!DA.GetData(3, ref stringLocationCode)) return;

            // Example: "3;-2" gives x 3 and y -2. Text after a second ';' is ignored. A value
            // without ';' throws IndexOutOfRangeException, and a non-integer part such as "3.5"
            // throws FormatException.
            int x = Convert.ToInt32(levelCoordinatesString.Split(';')[0]);
            int y = Convert.ToInt32(levelCoordinatesString.Split(';')[1]);

            // Example: "A,B,C" gives three codes. Spaces around commas stay part of the codes, and
            // an empty string gives one empty code.
            string[] cellCodes = moduleCodes.Split(',');

            // A count mismatch produces a warning and no output, rather than pairing cells with
            // the wrong coordinates.
            if (localCoordinatesStrings.Count != cellCodes.Length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cells module code count doesn't equal count of cells local coordinates");
                return;
            }

            List<AptCell> cells = new();
            for (int i = 0; i < localCoordinatesStrings.Count; i++)
            {
                string ls = localCoordinatesStrings[i];
                string cc = cellCodes[i];
                // Each local coordinate is split the same way as the level coordinate, with the
                // same exceptions on bad text.
                string lsx = ls.Split(';')[0];
                string lsy = ls.Split(';')[1];
                AptCell cell = new AptCell(cc);
                cell.Origin.X = Convert.ToInt32(lsx);
                cell.Origin.Y = Convert.ToInt32(lsy);
                cells.Add(cell);
            }

            CellsContainer container = new()
            {
                ApartmentLocation = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), stringLocationCode),
                Cells = cells
            };
            PlacedCellsContainer pcc = new()
            {
                Origin = new ContainerOrigin(x, y, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left),
                CellsContainer = container
            };

            DA.SetData(0, pcc);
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
            get { return new Guid("22b9cc73-525b-488e-af8e-846fff5992fb"); }
        }
    }
}
