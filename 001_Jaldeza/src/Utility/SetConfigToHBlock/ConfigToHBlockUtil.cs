/*
 * Copies one HBlock type's settings onto an HBlock: the LLU width table is replaced outright,
 * while properties are merged so that config values overwrite matching keys and other existing
 * keys stay.
 */
using System.Collections.Generic;
using VelviNix.HBlockConfigurator;
using VelviNix;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Utility.SetConfigToHBlock
{
    internal class ConfigToHBlockUtil
    {
        internal void SetConfigToHBlock(HBlockTypeSettings config, HBlock hblock)
        {
            hblock.LluWidthDict = new SortedDictionary<int, double>(config.LluWidth);
            // Copying the properties keeps the HBlock from sharing the config's dictionary, so
            // later edits to one don't reach the other.
            Dictionary<string, string> properties = new Dictionary<string, string>(config.Properties);
            SetOrAddProperties(hblock, properties);
        }
        internal void SetOrAddProperties(HBlock hblock, Dictionary<string,string> properties)
        {
            // With no existing properties, the passed dictionary itself becomes the HBlock's
            // dictionary.
            if(hblock.Properties== null)
            {
                hblock.Properties = properties;
            }
            else
            {
                foreach (KeyValuePair<string, string> kvp in properties)
                {
                    if(hblock.Properties.ContainsKey(kvp.Key))
                    {
                        hblock.Properties[kvp.Key] = kvp.Value;
                    }
                    else
                    {
                        hblock.Properties.Add(kvp.Key,kvp.Value);
                    }
                }

            }
        }
    }
}
