/*
 * Reads YAML text into a configuration object chosen from the context menu, using YamlDotNet's
 * Deserializer. The menu label stored in Message selects the target configuration type, and
 * SolveInstance sets the single result on the first output. Message persists through Write and
 * Read under the "JsonOption" key, the same key the JSON reader uses. Deserialization errors are
 * caught and shown as a warning containing the full exception text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper.Kernel;
using GH_IO.Serialization;

using Rhino.Geometry;

using VelviNix;
using Jaldeza.Goo;

using YamlDotNet.Serialization;

namespace Jaldeza.Utility
{
    public class GhReadYaml : GH_Component
    {
        /// <summary>
        /// Labels shown in the menu; SolveInstance compares Message against these strings, so a
        /// label produces output only if it has a matching case.
        /// </summary>
        private readonly List<string> classes = new List<string>()
        {
            "Apartment", "Street Profile", "HBlock", "Ublock", "Sheet"
        };

        /// <summary>
        /// Initializes a new instance of the GhReadYaml class.
        /// </summary>
        public GhReadYaml()
          : base("ReadYaml", "ReadYaml",
              "Читает файл конфигурации",
              "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Yaml", "Y", "Yaml text to read", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "Grasshopper object", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "P", "Other properties", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var yaml = string.Empty;
            if (!DA.GetData(0, ref yaml)) return;

            // Without a menu choice nothing is output, even for valid YAML.
            if (!string.IsNullOrEmpty(Message))
            {
                try
                {
                    switch (Message)
                    {
                        case "Apartment":
                            // Each case creates a default Deserializer and sets its result as a
                            // single item on the list output.
                            var deserializerApt = new Deserializer();
                            // The "Apartment" label maps to AptConfiguration, the type that
                            // GhCreateLevel_Component reads from its optional configuration input.
                            var apt = deserializerApt.Deserialize<AptConfiguration>(yaml);
                            DA.SetData(0, apt);
                            break;
                        case "HBlock":
                            var deserializer = new Deserializer();
                            var hb = deserializer.Deserialize<VelviNix.HBlockConfigurator.HBlockConfiguration>(yaml);
                            DA.SetData(0, hb);
                            break;
                        case "Street Profile":
                            var profDeserilizer = new Deserializer();
                            var prof = profDeserilizer.Deserialize<VelviNix.Masterplan.ProfileConfiguration>(yaml);
                            DA.SetData(0, prof);
                            break;
                        case "Sheet":
                            var sheetDeserializer = new Deserializer();
                            var sheet = sheetDeserializer.Deserialize<VelviNix.SheetConfigurator.SheetConfiguration>(yaml);
                            DA.SetData(0, sheet);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from parsing or mapping becomes a warning with e.ToString(),
                    // stack trace included, and the outputs stay empty.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, e.ToString());
                }
            }
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            foreach (var cl in classes)
            {
                Menu_AppendItem(menu, cl, ElementClicked, true, Message == cl);
            }
        }

        private void ElementClicked(Object sender, EventArgs e)
        {
            // The clicked label becomes Message, and expiring the solution re-runs SolveInstance
            // with the new target type.
            Message = (sender as ToolStripMenuItem).Text;
            ExpireSolution(true);
        }

        public override bool Write(GH_IWriter writer)
        {
            // The key must match the one in Read below, or the saved choice is not restored on
            // load.
            writer.SetString("JsonOption", Message);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            Message = reader.GetString("JsonOption");
            return base.Read(reader);
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("126843F1-31AD-4700-BC28-CDC69D8D9B72"); }
        }
    }
}
