/*
 * When Run is true, takes wrapped HBlocks and a list of LevelType names and keeps only the blocks
 * whose section type is among those names. It reads YAML settings from the active Rhino document's
 * "TepSettings" string and hands the filtered blocks and settings to TepCalculator. The
 * calculator's Properties are turned into strings and output as one GH_Properties item.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Jaldeza.Goo;
using VelviNix;
using YamlDotNet.Serialization;

namespace Jaldeza.Utility
{
    public class GhTepCalculation : GH_Component
    {
        public GhTepCalculation() : base("Calculate Tep", "CalculateTep", "Calculates Tep from HBlock", "Jaldeza-new", "Utility")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBocks", "HB", "HBlocks", GH_ParamAccess.list);
            pManager.AddTextParameter("HBlock Types", "T", "HBlock types to calculate Tep for", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Properties", "P", "Properties", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool run = false;
            // Run is checked before anything else is fetched, so nothing is computed while it is
            // off.
            if (!DA.GetData(2, ref run)) return;

            if (!run) return;

            List<GH_HBlock> ghHbloks = new();
            List<string> hblockTypeStrings = new();
            List<LevelType> hblockTypes;

            if (!DA.GetDataList(0, ghHbloks)) return;
            if (!DA.GetDataList(1, hblockTypeStrings)) return;

            List<HBlock> hBlocks = ghHbloks.Select(gh => gh.Value).ToList();
            // Enum.Parse throws on a name that is not a LevelType member. The filter below
            // compares enum names as exact, case-sensitive strings. For example, types
            // ["Residential"] keep blocks with typeSection "Residential" or no typeSection, and
            // drop blocks with any other value.
            hblockTypes = hblockTypeStrings.Select(t => (LevelType)Enum.Parse(typeof(LevelType), t)).ToList();
            // Only sections whose typeSection is one of these types are counted; a section without
            // one is residential.
            hBlocks = hBlocks.Where(h => hblockTypes.Select(t => t.ToString()).Contains(h.Properties != null && h.Properties.TryGetValue("typeSection", out var bt) ? bt : LevelType.Residential.ToString())).ToList();

            // The document string under "TepSettings" holds YAML text and is passed straight to the
            // YAML deserializer.
            string tepSettingsYaml = Rhino.RhinoDoc.ActiveDoc.Strings.GetValue("TepSettings");

            // The YAML must be a flat mapping of keys to scalar values to fit Dictionary<string,
            // string>. Nested mappings or lists make the deserializer throw.
            Dictionary<string, string> tepSettings = new Deserializer().Deserialize<Dictionary<string, string>>(tepSettingsYaml).ToDictionary(x => x.Key, x => x.Value);

            TepCalculator tepCalc = new TepCalculator(hBlocks, tepSettings);

            // Each property value is cast to decimal before ToString, so the output text follows
            // decimal formatting in the current culture.
            DA.SetData(0, new GH_Properties(tepCalc.Properties.ToDictionary(t => t.Key, t => ((decimal)t.Value).ToString())));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("77665c7c-fe78-4c30-936c-7d6470b70d90");
            }
        }
    }
}
