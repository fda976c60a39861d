/*
 * Filters level codes down to those whose apartments all exist in a catalogue read from
 * JaldezaContext. Each catalogue-matched apartment is swapped for an AptContainer built from the
 * catalogue record. The catalogue is loaded on the first solve and kept in a field. Within a
 * solve, matches are cached by apartment id and steps, so repeated apartments across codes hit the
 * catalogue only once. LLU placements are passed through unchanged. A code with any non-LLU
 * apartment that is not found is dropped whole, and the rest are output as GH_LevelCode in input
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix.Data;
using VelviNix.Kvartirografiya;


namespace Jaldeza.Kvart
{
    public class LevelCodeFilterComponent : GH_Component
    {
        /// <summary>
        /// This is null until the first solve and is never refreshed afterwards. Catalogue rows
        /// added later are seen only by a new component instance.
        /// </summary>
        private List<AptContainerDb> aptContainersDb;
        public LevelCodeFilterComponent()
            : base("LevelCodeFilter", "LevelCodeFilter",
                "Filters level codes",
                "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Список кодов квартирографии с размерами",
                GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Оставшиеся коды", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_LevelCode> levelCodes = new List<GH_LevelCode>();
            // With nothing connected the solve ends early and sets no output.
            if (!DA.GetDataList(0, levelCodes))
            {
                return;
            }

            var levelCodesUnpacked = levelCodes.Select(g => g.Value);

            if (aptContainersDb == null)
            {
                using (var db = new JaldezaContext())
                {
                    // ToList materialises the rows while the context is still open, because it is
                    // disposed at the end of the using block.
                    aptContainersDb = db.AptContainerDb.ToList();
                }
            }

            // Caches matched catalogue apartments by apartment id and steps across all level codes
            // in this solve, so the same apartment is looked up only once.
            var aptContainersActives = new Dictionary<string, AptContainer>();
            var resultList = new List<LevelCode>();

            foreach (var levelCode in levelCodesUnpacked)
            {
                // This turns true on the first apartment with no catalogue match and suppresses
                // the whole level code.
                var discard = false;
                var resultPlacedAptCont = new List<PlacedAptContainer>();

                foreach (var placedAptCont in levelCode.PlacedAptContainers)
                {
                    // LLU containers are not looked up and pass through unchanged.
                    if (placedAptCont.AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.LLU)
                    {
                        resultPlacedAptCont.Add(placedAptCont);
                        continue;
                    }

                    var apt = placedAptCont.AptContainer;
                    PlacedAptContainer result = null;
                    // The step lists matched below are not part of Id, so they join the key.
                    var key = apt.Id + string.Join(",", apt.HorizontalSteps) + ";" + string.Join(",", apt.VerticalSteps);

                    if (aptContainersActives.ContainsKey(key))
                    {
                        // A cache hit reuses the same AptContainer object, so every placement
                        // sharing this key references one instance.
                        result = new PlacedAptContainer(placedAptCont) { AptContainer = aptContainersActives[key]};

                        resultPlacedAptCont.Add(result);

                    }
                    else
                    {
                        // A record matches on location name, room count, both step lists written
                        // as comma-joined strings, and top and bottom window counts. Steps 3,4
                        // compare against "3,4", and the first matching row is taken.
                        var aptInDb = aptContainersDb
                            .Where(ac => ac.AptLocationCode == apt.CellsContainer.ApartmentLocation.ToString() &&
                                         ac.RoomCount == apt.RoomCount &&
                                         ac.HorisontalStepsString == string.Join(",", apt.HorizontalSteps) &&
                                         ac.VerticalStepsString == string.Join(",", apt.VerticalSteps) &&
                                         ac.TopSteps == apt.CellsContainer.TopWindowsCount &&
                                         ac.BottomSteps == apt.CellsContainer.BottomWindowsCount)
                            .FirstOrDefault();

                        if (aptInDb == null)
                        {
                            // The remaining apartments of this code are not checked once one
                            // fails. Clearing the list matters little, since the code is not
                            // output.
                            discard = true;
                            resultPlacedAptCont = new List<PlacedAptContainer>();
                            break;

                        }


                        // The placement is copied and then given the catalogue-built container,
                        // leaving its own placement data from the input.
                        result = new PlacedAptContainer(placedAptCont);
                        var activeApt = new AptContainer(aptInDb);
                        result.AptContainer = activeApt;
                        // Keyed by the original apartment id and steps, so later level codes
                        // holding the same apartment reuse this catalogue apartment.
                        aptContainersActives.Add(key, activeApt);
                        resultPlacedAptCont.Add(result);

                    }

                }

                if (!discard)
                {
                    // The output code is a copy of the input whose placements are replaced by the
                    // filtered list, in the same order.
                    var lc = new LevelCode(levelCode) {PlacedAptContainers = resultPlacedAptCont};

                    resultList.Add(lc);
                }
            }


            DA.SetDataList(0, resultList.Select(l => new GH_LevelCode(l)));
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("90797e9e-404d-484f-981c-dbd2381630a4");
    }
}
