/*
 * Replaces the apartment containers in level codes with matching containers from the database. A
 * level code is dropped if any of its non-LLU containers has no match. Database rows are loaded
 * once into a static list, and a per-call dictionary keyed by container Id reuses each match
 * across all level codes in the same call. LLU containers pass through unchanged, and each kept
 * level code is a copy carrying the new container list.
 */
using VelviNix.Data;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    public class LevelCodeFilter
    {
        /// <summary>
        /// Filled on the first call and never reloaded, so rows added or changed later are not
        /// seen.
        /// </summary>
        static List<AptContainerDb> aptContainersDb;

        public static List<LevelCode> LevelCodeFilterCalculate(List<LevelCode> levelCodes)
        {

            if (aptContainersDb == null)
            {
                using (JaldezaContext uc = new JaldezaContext())
                {
                    aptContainersDb = uc.AptContainerDb.ToList();
                }
            }
            Dictionary<string, AptContainer> containerDbDictionary = new Dictionary<string, AptContainer>();

            var filteredLevelCodes = new List<LevelCode>();

            foreach (LevelCode levelCode in levelCodes)
            {
                bool toDelete = false;
                List<PlacedAptContainer> filteredPlacedAptContainers = new List<PlacedAptContainer>();

                foreach (var placedAptContainer in levelCode.PlacedAptContainers)
                {
                    if (placedAptContainer.AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.LLU)
                    {
                        filteredPlacedAptContainers.Add(placedAptContainer);
                        continue;
                    }

                    var containerHere = placedAptContainer.AptContainer;
                    PlacedAptContainer newPlacedAptContainer = null;
                    // An Id already matched in this call reuses the same AptContainer instance
                    // built from its database row.
                    if (containerDbDictionary.ContainsKey(containerHere.Id))
                    {
                        newPlacedAptContainer = new PlacedAptContainer(placedAptContainer) { AptContainer = containerDbDictionary[containerHere.Id] };
                        filteredPlacedAptContainers.Add(newPlacedAptContainer);
                        continue;

                    }
                    

                    // A row matches when location code, room count, the comma-joined horizontal
                    // and vertical step strings and the top and bottom window counts all agree;
                    // the first such row is taken.
                    var aptContainerDb = (aptContainersDb.Where(ac => ac.AptLocationCode == containerHere.CellsContainer.ApartmentLocation.ToString() && ac.RoomCount == containerHere.RoomCount && ac.HorisontalStepsString == string.Join(",", containerHere.HorizontalStepsDic) && ac.VerticalStepsString == string.Join(",", containerHere.VerticalStepsDic) && ac.TopSteps == containerHere.CellsContainer.TopWindowsCount && ac.BottomSteps == containerHere.CellsContainer.BottomWindowsCount).FirstOrDefault());
                    if (aptContainerDb == null)
                    {
                        // One unmatched container discards the whole level code; unmatched Ids are
                        // not cached, so later containers with that Id are searched again.
                        toDelete = true;
                        filteredPlacedAptContainers = new List<PlacedAptContainer>();
                        break;
                    }
                    else
                    {
                        newPlacedAptContainer = new PlacedAptContainer(placedAptContainer);
                        var placedAptContainerValue = new AptContainer(aptContainerDb);
                        newPlacedAptContainer.AptContainer = placedAptContainerValue;
                        containerDbDictionary.Add(placedAptContainer.AptContainer.Id, placedAptContainerValue);
                        filteredPlacedAptContainers.Add(newPlacedAptContainer);
                    }

                }
                if (!toDelete)
                {
                    // Copies the layout and containers, then puts the filtered list in place,
                    // keeping the original container order.
                    LevelCode levelCodeFiltered = new LevelCode(levelCode) { PlacedAptContainers = filteredPlacedAptContainers };
                    filteredLevelCodes.Add(levelCodeFiltered);
                }
            }
            return filteredLevelCodes;
        }
    }
}
