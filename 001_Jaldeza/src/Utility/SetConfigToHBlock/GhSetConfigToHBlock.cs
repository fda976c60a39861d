using System;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.HBlockConfigurator;
using System.Collections.Generic;

namespace Jaldeza.Utility.SetConfigToHBlock
{

    /// <summary>
    /// Component to set config to HBlock fields and Properties
    /// </summary>
    public class GhSetConfigToHBlock : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhSetConfigToHBlock class.
        /// </summary>
        public GhSetConfigToHBlock() : base("Set HBlock Config To HBlock", "ConfigToHB",
              "Set HBlock configuration to HBlock fields and HBlock.Properties",
              "Jaldeza-new", "Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item); //0
            pManager.AddGenericParameter("HBlock Configuration", "HC", "HBlock Configuration", GH_ParamAccess.item); //1
            pManager.AddGenericParameter("HBlock Default Configuration", "DC", "HBlock Default Configutation", GH_ParamAccess.item); //2
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock GHhblock = null;
            HBlockConfiguration CustomConfiguration = null;
            HBlockConfiguration DefaultConfiguration = null;
            Dictionary<HBlockType, HBlockTypeSettings> configToSet = null;

            // The HBlock is required; without it an error is reported and nothing is output.
            if (!DA.GetData(0, ref GHhblock) || GHhblock.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in HB input");
                return;
            }
            // A missing custom configuration only reports an error and keeps going, so the default
            // configuration is still applied below.
            if (DA.GetData(1, ref CustomConfiguration) && CustomConfiguration != null)
            {
                configToSet = CustomConfiguration.HBlockConfig;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in HC input");
            }
            // The default configuration is required, unlike HC, and its absence stops the solve.
            if (!DA.GetData(2, ref DefaultConfiguration) || DefaultConfiguration == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in DC input");
                return;
            }

            Dictionary<HBlockType, HBlockTypeSettings> configurationDefault = DefaultConfiguration.HBlockConfig;
            // The settings go onto a new HBlock made from the input, so the upstream HBlock object
            // is not the one written to here.
            HBlock hblock = new HBlock(GHhblock.Value);
            HBlockType hbType = hblock.HBlockType;

            // Custom settings take priority for the block's type; default settings are used only
            // when the custom configuration is missing or lacks that type, so the two are never
            // merged here.
            if(configToSet!=null && configToSet.ContainsKey(hbType))
            {
                ConfigToHBlockUtil configToHbUtil = new ConfigToHBlockUtil();
                configToHbUtil.SetConfigToHBlock(configToSet[hbType], hblock);
            }
            else if (configurationDefault.ContainsKey(hbType))
            {
                ConfigToHBlockUtil configToHbUtil = new ConfigToHBlockUtil();
                configToHbUtil.SetConfigToHBlock(configurationDefault[hbType], hblock);
            }
            else
            {
                // When neither configuration describes the type, an error is reported but the
                // block is still output without settings applied.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Есть тип секции, не описанный в конфигураторе");
            }

            DA.SetData(0, new GH_HBlock(hblock));
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("203af2fd-c188-4790-8451-88aaa3c1e65c"); }
        }
    }
}
