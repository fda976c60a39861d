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
    /// Component to combine a custom HBlock configuration with the default one
    /// </summary>
    public class GhCombineConfigs : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhCombineConfigs class.
        /// </summary>
        public GhCombineConfigs() : base("Combine Configs", "ComCon",
              "Picks default HBlock config if custom don't exist",
              "Jaldeza-new", "Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock Custom Configuration", "CC", "HBlock Custom Configuration", GH_ParamAccess.item); //0
            pManager.AddGenericParameter("HBlock Default Configuration", "DC", "HBlock Default Configutation", GH_ParamAccess.item); //1
            pManager[0].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock Configuration", "HC", "HBlock Configuration", GH_ParamAccess.item); //0
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            HBlockConfiguration CustomConfiguration = null;
            HBlockConfiguration DefaultConfiguration = null;
            HBlockConfiguration Configuration = new HBlockConfiguration();

            // The default configuration is required and read first; without it the component
            // reports an error and outputs nothing.
            DA.GetData(1, ref DefaultConfiguration);


            if (DefaultConfiguration == null || DefaultConfiguration.HBlockConfig == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in DC input");
                return;
            }

            // The outer dictionary is copied; a type found in both gets new settings below, so
            // the upstream default configuration is not changed.
            Dictionary<HBlockType, HBlockTypeSettings> DefaultConfig = new Dictionary<HBlockType, HBlockTypeSettings>(DefaultConfiguration.HBlockConfig);

            DA.GetData(0, ref CustomConfiguration);

            // With no custom input, or one with no HBlockConfig, the default configuration passes
            // through unchanged.
            if (CustomConfiguration==null || CustomConfiguration.HBlockConfig==null)
            {
                Configuration.HBlockConfig = DefaultConfig;
            }
            else
            {
                Dictionary<HBlockType, HBlockTypeSettings> CustomConfig = CustomConfiguration.HBlockConfig;

                // Merge rule: for a type in both, the custom LluWidth replaces the default one
                // entirely, while properties merge key by key with custom winning. For example,
                // default {A=1, B=2} and custom {B=5, C=7} give {A=1, B=5, C=7}.
                foreach (var hblockTypeSetting in CustomConfig)
                {
                    if (DefaultConfig.ContainsKey(hblockTypeSetting.Key))
                    {
                        // Whole-table replacement; a null LluWidth in the custom settings also
                        // replaces the default one.
                        DefaultConfig[hblockTypeSetting.Key] = new HBlockTypeSettings { LluWidth = CustomConfig[hblockTypeSetting.Key].LluWidth, Properties = new Dictionary<string, string>(DefaultConfig[hblockTypeSetting.Key].Properties ?? new Dictionary<string, string>()) };

                        foreach (KeyValuePair<string, string> kvp in CustomConfig[hblockTypeSetting.Key].Properties ?? new Dictionary<string, string>())
                        {
                            if (DefaultConfig[hblockTypeSetting.Key].Properties.ContainsKey(kvp.Key))
                            {
                                DefaultConfig[hblockTypeSetting.Key].Properties[kvp.Key] = kvp.Value;
                            }
                            else
                            {
                                DefaultConfig[hblockTypeSetting.Key].Properties.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                    else
                    {
                        // Types known only to the custom configuration are added as they are,
                        // without default properties filled in.
                        DefaultConfig.Add(hblockTypeSetting.Key, hblockTypeSetting.Value);
                    }
                }
                Configuration.HBlockConfig = DefaultConfig;
            }

            DA.SetData(0, Configuration);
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
            get { return new Guid("c7e0b87e-d8a1-47ff-9509-4e7747799ccb"); }
        }
    }
}
