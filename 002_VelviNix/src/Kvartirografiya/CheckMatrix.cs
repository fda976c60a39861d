/*
 * Scores a set of level layouts against a required apartment mix. A level counts as a good variant
 * when every placed apartment outside the LLU location has a room count listed in the mix and an
 * area strictly inside that entry's range. CountGoodVar holds the number of good levels, and
 * Result is true when there is at least one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    public class CheckMatrix
    {
        public bool Result { get; set; }
        public int CountGoodVar { get; set; }
        public string idHblock { get; set; }
        public CheckMatrix()
        { }
        /// <summary>
        /// An empty lvlCodes list, or one where every level fails, leaves CountGoodVar at 0 and
        /// Result false. A level with no placed apartments counts as good.
        /// </summary>
        public CheckMatrix(List<LevelCode> lvlCodes, Kvartirografiya requiredKvartirografiya)
        {

            int CountGoodVar = 0;
            List<string> idApt = new List<string>();
            foreach (var item in lvlCodes)
            {
                bool result = true;
                foreach (var apt in item.PlacedAptContainers)
                {
                    if (apt.AptContainer.CellsContainer.ApartmentLocation != ApartmentLocation.LLU)
                    {
                        // When several mix entries share a room count, only the first one is used.
                        var findApt = requiredKvartirografiya.AptPercentages.Where(ap => (int)ap.NumberOfRooms == apt.AptContainer.RoomCount).FirstOrDefault();
                        // Both range bounds are exclusive: an area equal to MinArea or MaxArea
                        // fails the variant, as does a room count the required mix lacks.
                        if (findApt == null || findApt.Size.MinArea >= apt.AptContainer.Area || apt.AptContainer.Area >= findApt.Size.MaxArea)
                        {
                            // Records the first failing apartment as its Id plus its area rounded
                            // to two places, so 45.678 gives a "-45.68" suffix. The break then
                            // skips the rest of that level, since one miss fails it.
                            idApt.Add(apt.AptContainer.Id + "-" + Math.Round(apt.AptContainer.Area, 2));
                            result = false;
                            break;
                        }
                    }

                }
                if (result)
                {
                    CountGoodVar++;
                }
            }
            this.CountGoodVar = CountGoodVar;
            if (CountGoodVar > 0)
                Result = true;
            else
                Result = false;
        }
    }
}
