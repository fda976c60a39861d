/*
 * Builds a colour-coded plan preview of one floor from a simple level code string. The code is
 * parsed into a LevelCode, and its apartment containers are rebuilt and given preview interface
 * sizes for the block type. They are then paired back, by position, with rebuilt placement
 * records, and a new cell layout is derived from them. LevelsCreator lays the result out. The
 * component outputs each apartment boundary moved onto its placement plane, sorted by room count,
 * with a parallel colour list, and appends the LLU boundary and colour last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Kvart
{
    public class GhLevelAbstractPreview : GH_Component
    {
        public GhLevelAbstractPreview()
            : base("Level Abstract Preview", "Nickname", "Description", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Simple Level Code", "SLC", "", GH_ParamAccess.item);
            // The colour at list position i is used for apartments whose RoomsCount equals i. For
            // example, with three colours a 2-room flat gets the third colour, while a 4-room flat
            // gets no match and falls back to white.
            pManager.AddColourParameter("Rooms-type colors", "RC", "Color for each rooms-type apartment", GH_ParamAccess.list);
            pManager.AddColourParameter("LLU's color", "LC", "Color for LLU", GH_ParamAccess.item, Color.White);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Both outputs are parallel lists: boundary i is drawn with colour i, and both end
            // with the LLU entry.
            pManager.AddCurveParameter("Apartments and LLU boundaries", "B", "Apartments boundaries by its rooms-type. And LLU last", GH_ParamAccess.list);
            pManager.AddColourParameter("Geometries colors", "C","Colors for boundaries by its rooms-type. And LLU color last", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var slc = string.Empty;
            var roomsColors = new List<Color>();
            var lluColor = Color.Empty;

            DA.GetData(0, ref slc);
            // An unconnected or blank code stops the solve here, so nothing below ever parses an
            // empty string.
            if (string.IsNullOrEmpty(slc))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null or empty string in SLC input");
                return;
            }

            // The return value is ignored, so with no colours connected the dictionary is empty
            // and every apartment is coloured white.
            DA.GetDataList(1, roomsColors);

            var colorDictionary = roomsColors.Select((color, index) => new KeyValuePair<int, Color>(index, color)).ToDictionary(pairs => pairs.Key, pairs => pairs.Value);

            DA.GetData(2, ref lluColor);

            var levelCode = new LevelCode(slc);
            // The preview resize below acts on these new AptContainer objects built from the
            // parsed ones.
            var aptContainers = levelCode.PlacedAptContainers.Select(placedAptCont => placedAptCont.AptContainer).Select(original => new AptContainer(original)).ToList();

            foreach (var apt in aptContainers)
            {
                apt.SetInterfacePreviewSizes(levelCode.CellLayout.HblockType);
            }

            // The pairing below works by index, because both lists come from
            // levelCode.PlacedAptContainers in the same order, so copy i receives resized
            // container i.
            var placedCopies = levelCode.PlacedAptContainers.Select(original => new PlacedAptContainer(original)).ToList();

            for (int i = 0; i < placedCopies.Count; i++)
            {
                placedCopies[i].ReplaceAptContainer(aptContainers[i]);
            }

            var simpleCodeToGenerate = new LevelCode(levelCode);
            simpleCodeToGenerate.ReplacePlacedAptContainers(placedCopies);
            // The section steps are gathered from the resized flats, since the simple code carries none.
            simpleCodeToGenerate.CellLayout = new CellLayout(placedCopies, levelCode.CellLayout.HblockType, levelCode.CellLayout.HblockSize);

            // Each resized container is wrapped as an AptGeometry and laid out against the
            // regenerated code.
            var layout = new LevelsCreator(aptContainers.Select(aptContainer => new AptGeometry(aptContainer)).ToList(), simpleCodeToGenerate).FloorLayout;

            var apartments = layout.Apartments;
            var lluGeom = layout.LLU;

            // Grouping and then ordering by key sorts apartments by ascending room count while
            // keeping layout order inside each group, for example rooms 3,1,3,2 become 1,2,3,3.
            var selected = apartments.GroupBy(apt => apt.AptGeometry.RoomsCount).OrderBy(group => group.Key)
                                     .SelectMany(gr => gr).ToList();

            var result = selected.Select(apt => apt.AptGeometry.Boundary).ToList();
            var lluBoundary = lluGeom.Boundary;

            // Each boundary is mapped from world XY onto its apartment's plane. Transform i
            // belongs to boundary i, since both come from the same sorted list.
            var transforms = selected.Select(apartment => apartment.Plane).Select(plane => Transform.PlaneToPlane(Plane.WorldXY, plane)).ToList();

            for (int i = 0; i < result.Count; i++)
            {
                result[i].Transform(transforms[i]);
            }

            var colorsResult = new List<Color>();

            foreach (var apt in selected)
            {
                double roomsCount = apt.AptGeometry.RoomsCount;

                // The room count is read as a double and truncated to an int to look up a colour.
                if (colorDictionary.ContainsKey((int)roomsCount))
                {
                    colorsResult.Add(colorDictionary[(int)roomsCount]);
                }
                else
                {
                    colorsResult.Add(Color.White);
                }
            }

            // The LLU boundary is added without any plane transform.
            result.Add(lluBoundary);
            colorsResult.Add(lluColor);
            DA.SetDataList(0, result);
            DA.SetDataList(1, colorsResult);

        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("32a2f2e9-02af-4e1b-98db-6e3e5f4db964");
    }
}
