/*
 * Builds and compares apartment mixes. A Kvartirografiya holds AptPercentage entries, each with a
 * room count, an area class id and an apartment count, and turns those counts into rounded
 * percentages. Two constructors count the apartments of a placed level against a required mix,
 * giving unmatched flats an "_XS", "_XL" or "_M" class. Operators merge and scale mixes,
 * CalculateDifference scores a mix against the required one, and SortApartPercentageFromReqUnitMix
 * orders the entries. The Id string is rebuilt from the percentages on each read and drives the
 * comparer, hashing and ToString; percentages are current only after CalculatePercentage, which
 * the level constructors and + call.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;


namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Compares objects by their unique id
    /// </summary>
    class KvartiorgrafiyaComparer : IEqualityComparer<Kvartirografiya>
    {
        public KvartiorgrafiyaComparer()
        {

        }

        /// <summary>
        /// Two mixes are equal when their Id strings match, that is, when they have the same room,
        /// class and rounded percentage entries. Apartment counts are not compared: one 2_M flat
        /// and three 2_M flats both give 2_M-100% and count as equal.
        /// </summary>
        public bool Equals(Kvartirografiya x, Kvartirografiya y)
        {
            return x.Id == y.Id;
        }

        /// <summary>
        /// Hashing the same Id string keeps the hash consistent with Equals.
        /// </summary>
        public int GetHashCode(Kvartirografiya obj)
        {
            return obj.Id.GetHashCode();
        }
    }


    /// <summary>
    /// Class represents kvartirografiya entity
    /// </summary>
    public class Kvartirografiya
    {
        /// <summary>
        /// Apartment percentages list
        /// </summary>
        public List<AptPercentage> AptPercentages { get; set; }

        /// <summary>
        /// Percentage list for 1,2,3 and 4 room flats
        /// </summary>
        public List<double> Percentage { get { return GetPercentage(); } }

        /// <summary>
        /// Kvartirografyia unique id
        /// </summary>
        public string Id { get { return GetId(); } }

        /// <summary>
        /// Difference between artificially built kvartirografyia and general objective kvartirografyia
        /// </summary>
        public double Difference { get; set; }

        /// <summary>
        /// Difference only for area
        /// </summary>
        public double DifferenceArea { get; set; }

        /// <summary>
        /// Kvartirografiya constructor
        /// </summary>
        /// <param name="aptPercentages"></param>
        public Kvartirografiya(List<AptPercentage> aptPercentages)
        {
            // Null entries are dropped; a null list leaves AptPercentages null.
            AptPercentages = aptPercentages?.Where(ap => ap != null).ToList();
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Kvartirografiya()
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public Kvartirografiya(Kvartirografiya other)
        {
            // Without a source list, the copy keeps AptPercentages null and Difference zero.
            if (other == null || other.AptPercentages == null)
            {
                return;
            }

            // Each entry is rebuilt with the AptPercentage copy constructor, so count changes on
            // the copy, as made by + and *, leave the source's entries alone.
            AptPercentages = other.AptPercentages.Select(ap => new AptPercentage(ap)).ToList();
            Difference = other.Difference;
        }

        /// <summary>
        /// Constructor that constructs kvartirografyia instance
        /// </summary>
        /// <param name="levelCode"></param>
        /// <param name="requiredKvartirografiya"></param>
        public Kvartirografiya(LevelCode levelCode, Kvartirografiya requiredKvartirografiya)
        {
            // Missing input on either check leaves AptPercentages null.
            if (levelCode == null || levelCode.PlacedAptContainers == null)
            {
                return;
            }

            if (requiredKvartirografiya == null)
            {
                return;
            }

            AptPercentages = new List<AptPercentage>();
            foreach (var aptCode in levelCode.PlacedAptContainers)
            {
                // LLU containers are skipped and do not count toward the mix.
                if (aptCode.AptContainer.CellsContainer.ApartmentLocation != ApartmentLocation.LLU)
                {
                    // The first required entry that IsMatch accepts for the container is used as
                    // is, so a matched flat takes that entry's room count and class id.
                    var aptPercentage = requiredKvartirografiya.AptPercentages.Where(ap => ap.IsMatch(aptCode.AptContainer)).FirstOrDefault();
                    if (aptPercentage == null)
                    {
                        // An unmatched flat gets a one-apartment entry with a class of its own,
                        // chosen below.
                        aptPercentage = new AptPercentage
                        {
                            NumberOfRooms = (FlatSize)aptCode.AptContainer.RoomCount,
                            Size = new AreaSize(),
                            NumberOfApartments = 1
                        };

                        var packedApts = requiredKvartirografiya.AptPercentages.Where(ap => ap.NumberOfRooms == aptPercentage.NumberOfRooms).ToList();
                        if (packedApts.Any())
                        {
                            // The flat is compared with required entries of the same room count:
                            // an area above the largest of their max areas gives "_XL", and
                            // anything else gives "_XS". For example, required 2-room max areas of
                            // 55 and 70 and a flat of 72.3 give "_XL", with min and max both 72.3.
                            if (aptCode.AptContainer.Area > packedApts.Max(ap => ap.Size.MaxArea))
                            {
                                aptPercentage.Size.Id = "_XL";
                            }
                            else
                            {
                                aptPercentage.Size.Id = "_XS";
                            }

                            aptPercentage.Size.MinArea = Math.Round(aptCode.AptContainer.Area, 2);
                            aptPercentage.Size.MaxArea = Math.Round(aptCode.AptContainer.Area, 2);
                        }
                        else
                        {
                            // If no required entry has that room count, the flat is classed "_M"
                            // and no area range is set.
                            aptPercentage.Size.Id = "_M";
                        }
                    }

                    var index = AptPercentages.IndexOf(aptPercentage);
                    var existingEntry = AptPercentages.Where(a => a.NumberOfRooms == aptPercentage.NumberOfRooms && a.Size.Id == aptPercentage.Size.Id).FirstOrDefault();
                    // The slot to update is found by room count and class id, so flats of the same
                    // kind accumulate in one entry.
                    index = AptPercentages.IndexOf(existingEntry);
                    if (index == -1)
                    {
                        // A new slot starts as a copy with a count of one.
                        var newApt = new AptPercentage(aptPercentage)
                        {
                            NumberOfApartments = 1
                        };
                        AptPercentages.Add(newApt);
                    }
                    else
                    {
                        AptPercentages[index].NumberOfApartments += 1;
                        // For "_XS" and "_XL" slots, the stored range widens to cover every flat
                        // counted. Continuing the example, a second "_XL" flat of 75 gives a count
                        // of 2 and a range of 72.3 to 75.
                        if (AptPercentages[index].Size.Id == "_XS" || AptPercentages[index].Size.Id == "_XL")
                        {
                            if (aptPercentage.Size.MinArea < AptPercentages[index].Size.MinArea)
                            {
                                AptPercentages[index].Size.MinArea = aptPercentage.Size.MinArea;
                            }

                            if (aptPercentage.Size.MaxArea > AptPercentages[index].Size.MaxArea)
                            {
                                AptPercentages[index].Size.MaxArea = aptPercentage.Size.MaxArea;
                            }
                        }
                    }
                }
            }

            // Percentages are filled in only after all flats have been counted.
            this.CalculatePercentage();
        }

        /// <summary>
        /// Constructor that constructs kvartirografyia instance
        /// </summary>
        /// <param name="level"></param>
        /// <param name="requiredKvartirografiya"></param>
        public Kvartirografiya(Level level, Kvartirografiya requiredKvartirografiya)
        {
            // Applies the same classing rules as the LevelCode constructor to the floor layout's
            // apartments and their geometry; no location is skipped in this loop.
            if (level == null || level.FloorLayout == null)
            {
                return;
            }

            if (requiredKvartirografiya == null)
            {
                return;
            }

            AptPercentages = new List<AptPercentage>();
            foreach (var aptCode in level.FloorLayout.Apartments)
            {
                var aptPercentage = requiredKvartirografiya.AptPercentages.Where(ap => ap.IsMatch(aptCode.AptGeometry)).FirstOrDefault();
                if (aptPercentage == null)
                {
                    aptPercentage = new AptPercentage
                    {
                        NumberOfRooms = (FlatSize)(int)aptCode.AptGeometry.RoomsCount,
                        Size = new AreaSize(),
                        NumberOfApartments = 1
                    };

                    var packedApts = requiredKvartirografiya.AptPercentages.Where(ap => ap.NumberOfRooms == aptPercentage.NumberOfRooms).ToList();
                    if (packedApts.Any())
                    {
                        if (aptCode.AptGeometry.Area > packedApts.Max(ap => ap.Size.MaxArea))
                        {
                            aptPercentage.Size.Id = "_XL";
                        }
                        else
                        {
                            aptPercentage.Size.Id = "_XS";
                        }

                        aptPercentage.Size.MinArea = Math.Round(aptCode.AptGeometry.Area, 2);
                        aptPercentage.Size.MaxArea = Math.Round(aptCode.AptGeometry.Area, 2);
                    }
                    else
                    {
                        aptPercentage.Size.Id = "_M";
                    }
                }

                // Here the slot is found with IsMatch rather than by class id. The loop does not
                // stop at the first hit, so the last matching slot is the one updated.
                var index = -1;
                for (int i = 0; i < AptPercentages.Count; i++)
                {
                    if (aptPercentage.IsMatch(AptPercentages[i]))
                    {
                        index = i;
                    }
                }
                if (index == -1)
                {
                    var newApt = new AptPercentage(aptPercentage)
                    {
                        NumberOfApartments = 1
                    };
                    AptPercentages.Add(newApt);
                }
                else
                {
                    AptPercentages[index].NumberOfApartments += 1;
                    if (AptPercentages[index].Size.Id == "_XS" || AptPercentages[index].Size.Id == "_XL")
                    {
                        if (aptPercentage.Size.MinArea < AptPercentages[index].Size.MinArea)
                        {
                            AptPercentages[index].Size.MinArea = aptPercentage.Size.MinArea;
                        }

                        if (aptPercentage.Size.MaxArea > AptPercentages[index].Size.MaxArea)
                        {
                            AptPercentages[index].Size.MaxArea = aptPercentage.Size.MaxArea;
                        }
                    }
                }
            }

            this.CalculatePercentage();
        }


        /// <summary>
        /// Sums the percentages for each room count from 0 to 4, giving five values; entries with
        /// other room counts are left out. For example, 1_M at 20, 2_XS at 10 and 2_M at 30 give 0,
        /// 20, 40, 0, 0. A missing or empty list returns null.
        /// </summary>
        private List<double> GetPercentage()
        {
            if (AptPercentages == null || !AptPercentages.Any())
            {
                return null;
            }


            List<double> mix = new List<double>();
            for (int i = 0; i < 5; i++)
            {
                var percentage = AptPercentages.Where(p => (int)p.NumberOfRooms == i).Select(p => p.Percentage).Sum();
                mix.Add(percentage);
            }

            return mix;
        }

        /// <summary>
        /// Calculates apartment percentages in kvartirografiya
        /// </summary>
        public void CalculatePercentage()
        {
            // Sets each entry to its share of the total apartment count, in percent rounded to one
            // decimal. For example, counts 1, 2 and 3 give 16.7, 33.3 and 50, while counts 1, 1
            // and 1 give 33.3 each, a total of 99.9.
            var count = AptPercentages.Sum(a => a.NumberOfApartments);

            foreach (var ap in AptPercentages)
            {
                ap.Percentage = Math.Round((ap.NumberOfApartments * 100.0) / count, 1);
            }
        }

        /// <summary>
        /// Calculates apartment percentages in kvartirografiya
        /// </summary>
        /// <param name="aptPercs"></param>
        public static void CalculatePercentage(List<AptPercentage> aptPercs)
        {
            // Runs the same calculation as the instance method on any list the caller passes,
            // updating its entries in place.
            var count = aptPercs.Sum(a => a.NumberOfApartments);

            for (int i = 0; i < aptPercs.Count; i++)
            {
                aptPercs[i].Percentage = Math.Round(aptPercs[i].NumberOfApartments * 100.0 / count, 1);
            }
        }

        /// <summary>
        /// Calculates the difference between this instance and required instance
        /// </summary>
        /// <param name="requiredKvartirografiya"></param>
        /// <param name="finePoints"></param>
        public void CalculateDifference(Kvartirografiya requiredKvartirografiya, int finePoints)
        {
            // DifferenceArea is only reset here; this method does not set it to anything else.
            DifferenceArea = 0;

            double difference = 0;
            for (int j = 0; j < this.AptPercentages.Count; j++)
            {
                // An entry found in the required mix by Equals adds the absolute gap between the
                // two percentages; for example, 30 required against 25 built adds 5.
                var aptPer = requiredKvartirografiya.AptPercentages.Where(a => a.Equals(this.AptPercentages[j])).FirstOrDefault();
                if (aptPer != null)
                {
                    difference += Math.Abs(aptPer.Percentage - AptPercentages[j].Percentage);
                }
                else
                {
                    // An entry with no required counterpart costs finePoints plus finePoints times
                    // its relative area excess times its apartment count. An "_M" entry keeps dif
                    // at 0 and costs finePoints alone.
                    double dif = 0;
                    var apts = requiredKvartirografiya.AptPercentages.Where(a => this.AptPercentages[j].NumberOfRooms == a.NumberOfRooms);
                    if (AptPercentages[j].Size.Id == "_XS")
                    {
                        // For "_XS" the reference is the smallest required min area. For example,
                        // a required min of 40 and a flat of 36 give dif = 0.1; a flat between two
                        // required ranges, above that min, counts its distance from it too.
                        var smallestRequiredMinArea = apts.OrderBy(a => a.Size.MinArea).Select(a => a.Size.MinArea).FirstOrDefault();
                        dif = Math.Abs(smallestRequiredMinArea - AptPercentages[j].Size.MinArea) / smallestRequiredMinArea;
                    }
                    else if (AptPercentages[j].Size.Id == "_XL")
                    {
                        // For "_XL", the reference is the smallest required max area. For example,
                        // required max areas of 50 and 60 and a flat max of 66 give dif 0.32; with
                        // finePoints 10 and two such flats, the entry adds 10 * 0.32 * 2 + 10 =
                        // 16.4.
                        var smallestRequiredMaxArea = apts.OrderBy(a => a.Size.MaxArea).Select(a => a.Size.MaxArea).FirstOrDefault();
                        dif = (AptPercentages[j].Size.MaxArea - smallestRequiredMaxArea) / smallestRequiredMaxArea;
                    }

                    difference += (finePoints * dif) * AptPercentages[j].NumberOfApartments + finePoints;
                }
            }

            // A lower total means smaller percentage gaps and fewer or smaller out-of-range
            // entries against the required mix.
            Difference = difference;
        }

        /// <summary>
        /// Builds one token per entry with a nonzero percentage, made of room count, class id and
        /// percentage (for example 2_M-25.5%, written in the current culture's number format). The
        /// tokens are sorted and joined with commas, so the order of the entries does not change
        /// the id.
        /// </summary>
        private string GetId()
        {
            // A null list gives an empty string.
            if (AptPercentages == null)
            {
                return string.Empty;
            }

            var aptIds = new List<string>();
            foreach (var ap in AptPercentages)
            {
                if (ap.Percentage != 0)
                {
                    var aptId = string.Format("{0}{1}-{2}%", (int)ap.NumberOfRooms, ap.Size?.Id, ap.Percentage);
                    aptIds.Add(aptId);
                }
            }

            aptIds = aptIds.OrderBy(id => id).ToList();

            return string.Join(",", aptIds);
        }

        /// <summary>
        /// Returns Kavartirografyia id
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetId();
        }

        /// <summary>
        /// Returns Kvartirografyia id's hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes the same Id that the comparer uses, so the hash changes whenever the entries
            // or their percentages change.
            return Id.GetHashCode();
        }

        /// <summary>
        /// Merges two kvartirografyia objects
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Kvartirografiya operator +(Kvartirografiya a, Kvartirografiya b)
        {
            // The result starts as a copy of a, made by the copy constructor, and carries over a's
            // Difference.
            Kvartirografiya newKvartirografiya = new Kvartirografiya(a);

            foreach (var ap in b.AptPercentages)
            {
                var index = -1;
                for (int i = 0; i < newKvartirografiya.AptPercentages.Count; i++)
                {
                    // Each entry of b joins the last result entry it IsMatch-es, summing counts
                    // and widening "_XS" or "_XL" ranges as the level constructors do; otherwise
                    // it is appended as a copy. For example, a with three 2_M flats and b with one
                    // give four 2_M flats at 100%.
                    if (ap.IsMatch(newKvartirografiya.AptPercentages[i]))
                    {
                        index = i;
                    }
                }
                if (index == -1)
                {
                    newKvartirografiya.AptPercentages.Add(new AptPercentage(ap));
                }
                else
                {
                    newKvartirografiya.AptPercentages[index].NumberOfApartments += ap.NumberOfApartments;
                    if (newKvartirografiya.AptPercentages[index].Size.Id == "_XS" || newKvartirografiya.AptPercentages[index].Size.Id == "_XL")
                    {
                        if (ap.Size.MinArea < newKvartirografiya.AptPercentages[index].Size.MinArea)
                        {
                            newKvartirografiya.AptPercentages[index].Size.MinArea = ap.Size.MinArea;
                        }

                        if (ap.Size.MaxArea > newKvartirografiya.AptPercentages[index].Size.MaxArea)
                        {
                            newKvartirografiya.AptPercentages[index].Size.MaxArea = ap.Size.MaxArea;
                        }
                    }
                }
            }

            // Percentages are recomputed from the merged counts.
            newKvartirografiya.CalculatePercentage();
            return newKvartirografiya;
        }

        /// <summary>
        /// Multiplies kvartirografyia object by number
        /// </summary>
        /// <param name="a"></param>
        /// <param name="multiplier"></param>
        /// <returns></returns>
        public static Kvartirografiya operator *(Kvartirografiya a, int multiplier)
        {
            // Only the counts are scaled and percentages are not recalculated here. Because every
            // count is multiplied by the same factor, the shares the counts describe stay the
            // same.
            Kvartirografiya newKvartirografiya = new Kvartirografiya(a);
            foreach (var ap in newKvartirografiya.AptPercentages)
            {
                ap.NumberOfApartments *= multiplier;
            }

            return newKvartirografiya;
        }

        /// <summary>
        /// Determines whether Kvartirografyia instance equals other instance
        /// </summary>
        /// <param name="otherKvartirografia"></param>
        /// <returns></returns>
        public bool Equal(Kvartirografiya otherKvartirografia)
        {
            // The quick check comes first: the five per-room percentage totals and the number of
            // entries must both agree.
            if (string.Join("_", this.Percentage) == string.Join("_", otherKvartirografia.Percentage) && this.AptPercentages.Count == otherKvartirografia.AptPercentages.Count)
            {
                bool IsEqual = true;
                // Every entry of the other mix, keyed by room count, min area and max area, must
                // then appear among this mix's keys; class ids are not part of the key.
                var str1 = this.AptPercentages.Select(a => a.NumberOfRooms.ToString() + a.Size.MinArea.ToString() + a.Size.MaxArea.ToString()).ToList();
                var str2 = otherKvartirografia.AptPercentages.Select(a => a.NumberOfRooms.ToString() + a.Size.MinArea.ToString() + a.Size.MaxArea.ToString()).ToList();
                foreach (var st in str2)
                {
                    if (!str1.Contains(st))
                    {
                        IsEqual = false;
                        break;
                    }
                }
                return IsEqual;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sorts apartment percentage list to achieve sequence like
        /// 1_XS, 1_M, 1_XL, 2_XS, 2_M, 2_XL, 3_XS, 3_M, 3_XL...
        /// </summary>
        /// <param name="requiredKvartirografiya"></param>
        public void SortApartPercentageFromReqUnitMix(Kvartirografiya requiredKvartirografiya)
        {
            // Orders by room count. Within each room group it places "_XS" first, then the
            // remaining classes in the order of the required mix (those it lacks, such as "_M",
            // after them), then "_XL".
            this.AptPercentages = AptPercentages.OrderBy(a => a.NumberOfRooms).ToList();
            // Grouping after the sort keeps the room groups in ascending order of room count.
            var group = AptPercentages.GroupBy(g => g.NumberOfRooms);

            List<AptPercentage> aptPercentages = new List<AptPercentage>();

            foreach (var g in group)
            {
                aptPercentages.AddRange(g.Where(a => a.Size.Id == "_XS"));
                var update = g.Where(a => a.Size.Id != "_XS" && a.Size.Id != "_XL").ToList();
                // Middle classes with no match among the required entries follow the matched ones.
                foreach (var aptPer in requiredKvartirografiya.AptPercentages)
                {
                    // Required entries are walked in their own order, so matched middle classes
                    // follow that order; required entries with other room counts match nothing in
                    // this group.
                    var aps = update.Where(b => b.NumberOfRooms == aptPer.NumberOfRooms && b.Size.Id == aptPer.Size.Id).ToList();
                    if (aps.Count > 0)
                    {
                        aptPercentages.AddRange(aps);
                    }
                }
                aptPercentages.AddRange(update.Where(b => !requiredKvartirografiya.AptPercentages.Any(r => r.NumberOfRooms == b.NumberOfRooms && r.Size.Id == b.Size.Id)));
                aptPercentages.AddRange(g.Where(a => a.Size.Id == "_XL"));
            }

            // Null entries are dropped from the reordered list.
            this.AptPercentages = aptPercentages.Where(a => a != null).ToList();
        }
    }
}
