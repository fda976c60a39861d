/*
 * Assigns an area to every placed apartment container of every level, in every HBlock list. The
 * area is the container's perimeter area times a coefficient K, looked up in a database list by
 * simple apartment code. A mirrored code (one containing "R") is flipped before the lookup, and
 * LLU containers keep K = 1. Areas are cached by container Id across all blocks and levels. The
 * output keeps the input's nesting and order, but holds new LevelCode and PlacedAptContainer
 * objects with Area set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    public class ApproximateArea
    {
        public List<List<LevelCode>> LevelCodesWithArea { get; set; }

        public ApproximateArea(List<List<LevelCode>> allLvlCodes, List<AptContainerAreaMongo> aptAreasDb)
        {
            LevelCodesWithArea = new List<List<LevelCode>>();
            // The cache is shared by all HBlocks, so a container Id met a second time reuses its
            // first area without another database lookup.
            var codesWithCalculatedAreas = new Dictionary<string, double>();
            for (var hblockIndex = 0; hblockIndex < allLvlCodes.Count; hblockIndex++)
            {
                var levelCodesUnloaded = allLvlCodes[hblockIndex];
                var levelCodesLoaded = new List<LevelCode>();
                //lvl - сборка квартир(этаж)
                foreach (var lvlCode in levelCodesUnloaded)
                {
                    //укомплектованные каркасы этажа (квартиры)
                    var placed = new List<PlacedAptContainer>();
                    //каркас квартиры
                    foreach (var apt in lvlCode.PlacedAptContainers)
                    {
                        //Проверка, не была ли квартира уже загружена
                        if (codesWithCalculatedAreas.ContainsKey(apt.AptContainer.Id))
                        {
                            // Area is written on a new PlacedAptContainer built from apt, not on
                            // apt itself.
                            var ph = new PlacedAptContainer(apt);
                            ph.AptContainer.Area = codesWithCalculatedAreas[apt.AptContainer.Id];
                            placed.Add(ph);
                        }
                        else
                        {
                            //Новый код - рассчёт площади
                            var periArea = AptContainer.CalculatePerimeterArea(apt.AptContainer);
                            // LLU containers skip the database, so their area is exactly the
                            // perimeter area.
                            double coeff = 1;
                            if (apt.AptContainer.CellsContainer.ApartmentLocation != ApartmentLocation.LLU)
                            {
                                var simpleCode = apt.AptContainer.CellsContainer.GetSimpleId();
                                //Если код пришёл зеркальный - привести в порядок
                                if (simpleCode.Contains("R"))
                                {
                                    // Flip runs on a new CellsContainer built from the original,
                                    // and only its simple id is used for the lookup.
                                    var b = new CellsContainer(apt.AptContainer.CellsContainer);
                                    b.Flip();
                                    simpleCode = b.GetSimpleId();
                                }
                                // Only the first database entry with a matching code is used.
                                var aptArea = aptAreasDb.Where(a => a.SimpleAptCode == simpleCode).FirstOrDefault();
                                if (aptArea == null)
                                {
                                    // The error message shows the unflipped simple id, even when
                                    // the lookup used the flipped one.
                                    throw new Exception("В базе коэффициентов площадей отсутствует квартира " +
                                                        apt.AptContainer.CellsContainer.GetSimpleId());
                                }

                                coeff = aptArea.K;
                            }
                            // Example: a perimeter area of 60 with K = 0.9 gives 54.
                            var aptArea1 = periArea * coeff;
                            var placedApt1 = new PlacedAptContainer(apt);
                            placedApt1.AptContainer.Area = aptArea1;
                            placed.Add(placedApt1);
                            // Add would throw on a duplicate key, but this branch runs only when
                            // the Id is absent from the cache.
                            codesWithCalculatedAreas.Add(apt.AptContainer.Id, aptArea1);
                        }
                    }
                    // The level is copied with its container list replaced by the area-loaded one.
                    levelCodesLoaded.Add(new LevelCode(lvlCode) { PlacedAptContainers = placed });
                }
                LevelCodesWithArea.Add(levelCodesLoaded);
            }
        }
    }
}
