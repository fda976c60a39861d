/*
 * Looks up default module codes and area ratios by simple apartment code, using two static
 * dictionaries that are each filled from the AptContainerAreaMongo collection on first use. Codes
 * containing 'R' are looked up under their left-hand form, and for module codes the result is
 * flipped back. Update reloads only the module codes, so the cached area ratios keep their
 * first-loaded values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using VelviNix.Data;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya
{
    public static class DefaultModuleCodeBase
    {
        /// <summary>
        /// Both caches are null until their first lookup and are shared by all callers.
        /// </summary>
        private static Dictionary<string, string> DefaultCodes { get; set; }
        private static Dictionary<string, double> DefaultAreaRatios { get; set; }

        /// <summary>
        /// A null or empty code throws ArgumentException before any database read.
        /// </summary>
        public static string GetDefaultCode(string simpleAptCode)
        {
            if (string.IsNullOrEmpty(simpleAptCode))
            {
                throw new ArgumentException(@"""simpleAptCode"" не может быть неопределенным или пустым.", "simpleAptCode");
            }

            if (DefaultCodes == null)
            {
                DefaultCodes = ReadCodesFromDatabase();
            }

            string code = simpleAptCode;
            // Если нужны зеркальные матчи, то они берутся от левосторонних, и в changed запоминаем, что изменняли код квартиры
            bool changed = false;
            if (simpleAptCode.Contains('R'))
            {
                code = CellsContainer.FlipAptCode(simpleAptCode);
                changed = true;
            }
            string moduleCode;
            // Any 'R' still present after flipping becomes 'L' in the key. A code absent from the
            // table leaves moduleCode null.
            DefaultCodes.TryGetValue(code.Replace('R','L'), out moduleCode);

            // Если изменяли код квартиры, то и матрицу модулей изменяем
            if (changed)
            {
                moduleCode = CellsContainer.FlipModuleCode(code, moduleCode);
            }
            return moduleCode;
        }

        public static void Update()
        {
            DefaultCodes = ReadCodesFromDatabase();
        }

        private static Dictionary<string, string> ReadCodesFromDatabase()
        {
            Dictionary<string, string> defaultCodes = new Dictionary<string, string>();

            foreach (var dbAptArea in MongoRepository<AptContainerAreaMongo, ObjectId>.Get())
            {
                // A repeated SimpleAptCode makes Dictionary.Add throw ArgumentException, which
                // fails the whole load.
                defaultCodes.Add(dbAptArea.SimpleAptCode, dbAptArea.DefaultModuleCode);
            }
            
            return defaultCodes;
        }
        private static Dictionary<string, double> ReadAreaRatioFromDatabase()
        {
            Dictionary<string, double> defaultAreaRatio = new Dictionary<string, double>();

            foreach (var dbAptArea in MongoRepository<AptContainerAreaMongo, ObjectId>.Get())
            {
                defaultAreaRatio.Add(dbAptArea.SimpleAptCode, dbAptArea.K);
            }

            return defaultAreaRatio;
        }

        /// <summary>
        /// Uses the same left-hand lookup as GetDefaultCode, but an unknown code returns -1 instead
        /// of a ratio, so -1 marks a missing entry.
        /// </summary>
        internal static double GetDefaultAreaRatio(string simpleAptCode)
        {
            if (DefaultAreaRatios == null)
            {
                DefaultAreaRatios = ReadAreaRatioFromDatabase();
            }

            string code = simpleAptCode;
            // Если нужны зеркальные матчи, то они берутся от левосторонних
            if (simpleAptCode.Contains('R'))
            {
                code = CellsContainer.FlipAptCode(simpleAptCode);
            }

            double ratio;
            if (DefaultAreaRatios.TryGetValue(code.Replace('R', 'L'), out ratio))
            {
                return ratio;
            }

            return -1;
        }
    }
}
