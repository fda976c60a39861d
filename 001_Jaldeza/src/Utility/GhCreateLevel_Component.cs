/*
 * Fills every level of an HBlock with one shared floor layout derived from a level code.
 * SolveInstance builds a LevelCode and an HBlock from the incoming goo values, wraps each placed
 * container's AptContainer in an AptGeometry, and hands that list with the code to LevelsCreator.
 * The creator's FloorLayout is then assigned to each level. The block is output only when a layout
 * was produced; otherwise the creator's ErrorMessage becomes a warning and the output stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;


namespace Jaldeza.Utility
{
    public class GhCreateLevel_Component : GH_Component
    {
        public GhCreateLevel_Component() : base("CreateLevel", "CreateLevel", "Adds FloorLayouts and Apartments to HBlock's Levels based on given LevelCode", "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Level Code", GH_ParamAccess.item);
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
            pManager.AddGenericParameter("Apartment Configuration", "Config", "Apartment configuration (!not needed in AptContainner case)", GH_ParamAccess.item);
            // Only the third input may be left unconnected; a missing level code or HBlock ends
            // the solve before any output is set.
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var levelCodeGoo = new GH_LevelCode();
            if (!DA.GetData(0, ref levelCodeGoo)) return;
            var levelCode = new LevelCode(levelCodeGoo.Value);
            if (levelCode == null) return;

            GH_HBlock hbGoo = null;
            if (!DA.GetData(1, ref hbGoo)) return;
            var hb = new HBlock(hbGoo.Value);
            if (hb == null) return;

            AptConfiguration config = null;
            DA.GetData(2, ref config);
            var floorPlan = new List<AptGeometry>();

            // One AptGeometry per placed container, in the order of PlacedAptContainers; a code
            // with no placed containers passes an empty list to LevelsCreator.
            foreach (var apt in levelCode.PlacedAptContainers.Select(ac => ac.AptContainer))
            {
                floorPlan.Add(new AptGeometry(apt));
            }
                
            var floorCreator = new LevelsCreator(floorPlan, levelCode);
            foreach (var level in hb.Levels)
            {
                // Every level receives the same FloorLayout object, and this happens before the
                // null check below, so levels are overwritten with null when the creator produced
                // no layout.
                level.FloorLayout = floorCreator.FloorLayout;
            }

            if (floorCreator.FloorLayout != null)
            {
                // The modified block is wrapped in a new GH_HBlock for output.
                DA.SetData(0, new GH_HBlock(hb));
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, floorCreator.ErrorMessage);
            }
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
            get { return new Guid("ab891c15-c047-40a7-9f2f-cc84184700b8"); }
        }
    }
}
