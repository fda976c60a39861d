/*
 * Compares each apartment's area with the size bands of a required unit mix and builds the unit
 * mix that was actually achieved. SolveInstance reads the apartment geometries, a parallel list of
 * counts and the requirement. For each apartment it picks the first band with the same room count
 * and euro flag that holds the apartment's rounded area. Apartments that fit no band become
 * below-range (_XS) or above-range (_XL) entries, or keep an empty id, and every entry is merged
 * by id plus room count into one dictionary. The merged entries go through
 * Kvartirografiya.CalculatePercentage, are sorted by rooms and are ordered XS, requirement order,
 * XL within each room count, then output with per-apartment pass flags and ids.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Kvart
{
    public class CheckAptsFromReqKvart : GH_Component
    {
        public CheckAptsFromReqKvart() : base("CheckAptsFromReqKvart", "Nickname", "Description", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("AptGeometry", "AG", "Геометрии квартиры", GH_ParamAccess.list);
            pManager.AddIntegerParameter("AptGeometryCount", "C", "Количество квартир", GH_ParamAccess.list);
            pManager.AddGenericParameter("reqKvartirografia", "K", "Квартирография из таблицы", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "Проходит квартира по площади или нет", GH_ParamAccess.list);
            pManager.AddTextParameter("Size id", "Id", "Типоразмер квартиры", GH_ParamAccess.list);
            pManager.AddGenericParameter("Kvartirografiya", "K", "Наиболее подходящая квартирография.",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_AptGeometry> aptsGeometry = new List<GH_AptGeometry>();
            List<int> counts = new List<int>();

            // Fails with an error both when the input is missing and when it is an empty list, so
            // the loop below always has at least one apartment.
            if (!DA.GetDataList(0, aptsGeometry) || aptsGeometry.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in AG input");
                return;
            }

            // counts[i] is read for every apartment index, so a list with fewer counts than
            // geometries is rejected; counts beyond the geometry count are ignored.
            if (!DA.GetDataList(1, counts) || counts.Count < aptsGeometry.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in AGCount input");
                return;
            }


            // Each goo is unwrapped into an AptGeometry, and index i still matches counts[i].
            List<AptGeometry>
                AptsGeometryFiltered = aptsGeometry.Select(goo => new AptGeometry(goo.Value)).ToList();

            Kvartirografiya
                reqKvartirografia = new Kvartirografiya(); // квартирография, кот приходит из рабочей таблице

            // Without a requirement there are no bands to check against, so the solve stops with
            // no outputs and no message.
            if (!DA.GetData(2, ref reqKvartirografia))
            {
                return;
            }



            //для жилого дома из рабочей таблицы, проверяемая
            Kvartirografiya
                reqKvartirografiaHouse = new Kvartirografiya(reqKvartirografia);


            List<bool> passFlats = new List<bool>();
            List<string> sizeFlats = new List<string>();
            Dictionary<string, AptPercentage> dictAptPercentages = new Dictionary<string, AptPercentage>();
            // Each pass classifies one apartment and appends exactly one value to passFlats and
            // one to sizeFlats, so both outputs stay index-aligned with the geometry input.
            for (int i = 0; i < AptsGeometryFiltered.Count; i++)
            {
                var aptGeo = AptsGeometryFiltered[i];
                // Candidate bands share both the room count and the euro flag. When bands overlap,
                // the order of the requirement list decides which one wins, because the first
                // match breaks the loop.
                List<AptPercentage> aptPercentages = reqKvartirografiaHouse.AptPercentages
                    .Where(ap => (int)ap.NumberOfRooms == aptGeo.RoomsCount && ap.Euro == aptGeo.Euro)
                    .ToList();

                string apartmentIdName = string.Empty;
                bool isPass = false;
                AptPercentage apt = new AptPercentage();
                foreach (var aptPercentage in aptPercentages)
                {
                    // The area is rounded before the comparison and both bounds are inclusive.
                    // With a band of 35–45, an area of 45.4 rounds to 45 and passes, while 45.6
                    // rounds to 46 and fails.
                    if (aptPercentage.Size.MinArea <= Math.Round(aptGeo.Area) &&
                        Math.Round(aptGeo.Area) <= aptPercentage.Size.MaxArea)
                    {
                        apartmentIdName = aptPercentage.Size.Id;
                        isPass = true;
                        // The matched requirement entry is passed to the AptPercentage
                        // constructor, and the apartment count is set on the new object rather
                        // than on the requirement entry.
                        apt = new AptPercentage(aptPercentage);
                        apt.NumberOfApartments = counts[i];
                        break;
                    }
                }

                // When no band exists for this room count and euro flag, the whole requirement
                // list supplies the range below, so the apartment is judged against the overall
                // smallest and largest bounds.
                if (aptPercentages.Count == 0)
                {
                    aptPercentages = reqKvartirografiaHouse.AptPercentages;
                }

                // These are the smallest lower bound and the largest upper bound over the
                // candidate bands. First and Last throw on an empty sequence, so the requirement
                // must hold at least one entry.
                double minAreaSize = aptPercentages.Select(a => a.Size.MinArea).OrderBy(m => m).First();
                double maxAreaSize = aptPercentages.Select(a => a.Size.MaxArea).OrderBy(m => m).Last();

                if (!isPass)
                {
                    // An apartment that fits no band gets its own entry whose band is just its
                    // rounded area, so merged XS/XL entries later report the real spread of areas.
                    apt = new AptPercentage
                    {
                        NumberOfRooms = (FlatSize)aptGeo.RoomsCount,
                        NumberOfApartments = counts[i],
                        Size = new AreaSize
                        {
                            Id = apartmentIdName,
                            MinArea = Math.Round(aptGeo.Area),
                            MaxArea = Math.Round(aptGeo.Area)
                        }
                    };

                    // These tests use the unrounded area. An area below every band is _XS, and one
                    // above every band is _XL. An area in a gap, e.g. 42 with bands 30–40 and
                    // 45–60, keeps the empty id and is keyed by the room count alone.
                    if (minAreaSize > aptGeo.Area)
                    {
                        apartmentIdName = "_XS";
                        apt.Size.Id = apartmentIdName;
                    }
                    else if (maxAreaSize < aptGeo.Area)
                    {
                        apartmentIdName = "_XL";
                        apt.Size.Id = apartmentIdName;
                    }
                }
                // Entries are merged by id plus room count, e.g. "_XS" and 2 give "_XS2". The euro
                // flag is not part of the key.
                if (dictAptPercentages.ContainsKey(apartmentIdName + aptGeo.RoomsCount.ToString()))
                {
                    dictAptPercentages[apartmentIdName + aptGeo.RoomsCount.ToString()].NumberOfApartments +=
                        counts[i];
                    // For XS/XL entries the stored band only widens to cover the merged flat's own band.
                    if (apartmentIdName == "_XS" || apartmentIdName == "_XL")
                    {
                        // Example: a first one-room _XS apartment of 24.6 stores the band 25–25. A
                        // second one of 22.4 rounds to 22 and lowers the stored minimum, giving
                        // 22–25.
                        if (apt.Size.MinArea <
                            dictAptPercentages[apartmentIdName + aptGeo.RoomsCount.ToString()].Size.MinArea)
                        {
                            dictAptPercentages[apartmentIdName + aptGeo.RoomsCount.ToString()].Size.MinArea =
                                apt.Size.MinArea;
                        }

                        if (apt.Size.MaxArea >
                            dictAptPercentages[apartmentIdName + aptGeo.RoomsCount.ToString()].Size.MaxArea)
                        {
                            dictAptPercentages[apartmentIdName + aptGeo.RoomsCount.ToString()].Size.MaxArea =
                                apt.Size.MaxArea;
                        }
                    }
                }
                else
                {
                    // The first apartment for a key stores its own entry object, and later
                    // apartments with that key update that object in place.
                    dictAptPercentages.Add(apartmentIdName + aptGeo.RoomsCount.ToString(), apt);
                }

                passFlats.Add(isPass);
                sizeFlats.Add(apartmentIdName);
            }

            // Keys whose total count is zero, e.g. from zero counts in the input, are left out
            // before percentages are computed.
            List<AptPercentage> nonEmptyPercentages = dictAptPercentages.Values.Where(a => a.NumberOfApartments != 0).ToList();
            Kvartirografiya.CalculatePercentage(nonEmptyPercentages);
            var kvartirografiyaRealisation = new Kvartirografiya(nonEmptyPercentages);
            // Sorting by rooms first makes the GroupBy below yield room groups in ascending order,
            // because GroupBy keeps the order in which keys first appear.
            kvartirografiyaRealisation.AptPercentages = kvartirografiyaRealisation.AptPercentages
                .OrderBy(a => a.NumberOfRooms).ToList();

            var groupsByRooms = kvartirografiyaRealisation.AptPercentages.GroupBy(g => g.NumberOfRooms);

            List<AptPercentage> aptPercentageRealisations = new List<AptPercentage>();

            // Within each room group the output order is _XS, then entries matched in the order of
            // the requirement list, then _XL.
            foreach (var group in groupsByRooms)
            {
                aptPercentageRealisations.AddRange(group.Where(a => a.Size.Id == "_XS"));
                // Entries with an empty id land in temp but are kept only if some requirement
                // entry has the same room count and an empty id. A requirement list that repeats a
                // room count and id adds the same matches more than once.
                var temp = group.Where(a => (a.Size.Id != "_XS" && a.Size.Id != "_XL")).ToList();

                foreach (var aptPer in reqKvartirografiaHouse.AptPercentages)
                {
                    var matchingApts = temp.Where(b => b.NumberOfRooms == aptPer.NumberOfRooms && b.Size.Id == aptPer.Size.Id);
                    if (matchingApts.Count() > 0)
                    {
                        aptPercentageRealisations.AddRange(matchingApts);
                    }
                }

                aptPercentageRealisations.AddRange(group.Where(a => a.Size.Id == "_XL"));
            }

            // Any null entries are dropped before this list replaces the sorted one.
            kvartirografiyaRealisation.AptPercentages =
                aptPercentageRealisations.Where(a => a is object).ToList();


            DA.SetDataList(0, passFlats);
            DA.SetDataList(1, sizeFlats);
            DA.SetData(2, kvartirografiyaRealisation);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("DA13E517-8B7C-40CE-B85F-D0A6E27D513E");
    }
}
