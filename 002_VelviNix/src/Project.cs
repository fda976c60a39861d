/*
 * Holds a project's data: its location, blocks, a surroundings mesh, elements, ownership, settings
 * and the required unit mix. It also offers async entry points for calculations and exports.
 * CalculateTep hands HBlocks and ProjectSettings to a TepCalculator and returns the properties it
 * produces.
 */
using MongoDB.Bson.Serialization.Attributes;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelviNix.Data;
using VelviNix.Data.Models;
using VelviNix.Kvartirografiya;

namespace VelviNix
{
    public class Project
    {
        public string Id { get; set; }
        public Location Location { get; set; }
        public List<HBlock> HBlocks { get; set; }
        public Mesh Surroundings { get; set; }
        public List<Element> Elements { get; set; }
        public string Owner { get; set; }
        public List<string> Contributors { get; set; }
        public Dictionary<string, string> ProjectSettings { get; set; }
        public UnitMixDB KvartirografiyaRequired { get; set; }

        public Project()
        {
        }

        #region calculations

        /// <summary>
        /// Builds an Insolation calculator from Location's sun vectors and latitude, with zero
        /// minutes per vector and no surroundings mesh. Location must therefore be set before this
        /// is called.
        /// </summary>
        public async Task CalculateInsolation(bool fast)
        {
            var minutesPerVector = 0;
            Mesh surroundings = null;
            var insolationCalculator = new Insolation(Location.SunVectors, minutesPerVector, Location.Lattitude, surroundings);
            
        }

        /// <summary>
        /// The returned dictionary is the calculator's Properties, keyed by name. Its contents
        /// depend entirely on what TepCalculator computes from the blocks and settings.
        /// </summary>
        public async Task<Dictionary<string, double>> CalculateTep()
        {
            var calc = new TepCalculator(HBlocks, ProjectSettings);
            return calc.Properties;
        }
        #endregion

        #region drawings

        public async Task ExportDrawings(DrawingSettings drawingSettings, string folderPath)
        {
        }

        #endregion

        public async Task Export(string folderPath)
        {
        }
    }
}
