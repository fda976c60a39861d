/*
 * Grasshopper component that turns a LevelCode, a pool of apartments and an LLU into one floor
 * layout through LevelsCreator. It builds an ordered list of apartment geometries from the code's
 * placed containers and passes that list, with the code, to LevelsCreator. The resulting
 * FloorLayout is published, or, when it is null, LevelsCreator's ErrorMessage is shown as a
 * warning instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Construct
{
    public class GhLevelGenerator : GH_Component
    {
        public GhLevelGenerator()
            : base(
                "LevelGenerator",
                "LevGen",
                "Generate levels from flats and combinations",
                "Jaldeza-new",
                "Construct"
            )
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "LevelCode",
                "LC",
                "Код уровня",
                GH_ParamAccess.item
            );
            pManager.AddGenericParameter(
                "Flats",
                "F",
                "All available flats",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "LLU",
                "LLU",
                "LLU",
                GH_ParamAccess.item
            );
            // Defaults to 14760 when nothing is connected to this input.
            pManager.AddNumberParameter(
                "Width",
                "W",
                "Hblock width",
                GH_ParamAccess.item,
                14760
            );
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "FloorLayouts",
                "FL",
                "Floor Layouts",
                GH_ParamAccess.list
            );
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            var ghFlats = new List<GH_Apartment>();
            GH_LLU ghLlu = null;
            LevelCode levelCode = null;
            double width = 0;
            
            // The LevelCode, the flats and the LLU are required; if any of them is missing, the
            // solve ends silently with no output.
            if (!DA.GetData(0, ref levelCode)) return;
            if (!DA.GetDataList("Flats", ghFlats)) return;
            if (!DA.GetData("LLU", ref ghLlu)) return;
            DA.GetData(3, ref width);
            
            // Only the apartment geometry is taken from each flat: in the code's order, the first flat
            // of each container's type, and the LLU input at an LLU container.
            var llu = ghLlu.Value;
            // A container whose type has no matching flat yields null and is dropped by the Where,
            // so flats can hold fewer entries than the code has containers.
            var flats = levelCode.PlacedAptContainers.Select(p => p.AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.LLU
                    ? new AptGeometry(llu.Id, llu.Plane, llu.Boundary) { AptCode = ApartmentLocation.LLU }
                    : ghFlats.Select(f => f.Value.AptGeometry).FirstOrDefault(f => f.AptCode == p.AptContainer.CellsContainer.ApartmentLocation))
                .Where(f => f != null).ToList();
            var floorCreator = new LevelsCreator(flats, levelCode);
            // LevelsCreator reports failure through a null FloorLayout; its ErrorMessage becomes a
            // warning and the output stays empty.
            if (floorCreator.FloorLayout == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, floorCreator.ErrorMessage);
                return;
            }
            // The single layout goes out as a one-item list to match the output's list access.
            DA.SetDataList(0, new List<GH_FloorLayout> { new GH_FloorLayout(floorCreator.FloorLayout) });
        }
        
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so it has to
        /// stay constant for existing files to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A5083FB0-8E5E-42DB-9173-8E83FCDDAFBE");
    }
}
