/*
 * Produces a new property set from an incoming one by overwriting existing keys and adding new
 * ones from paired key and value lists. SolveInstance copies the input dictionary, applies the
 * pairs in list order and outputs the copy wrapped as GH_Properties, leaving the incoming
 * dictionary as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;
using Jaldeza.Goo;

namespace Jaldeza.Edit {
    public class GhEditProperties : GH_Component {
        public GhEditProperties() : base("Edit Properties", "EdProp", "Заменит существующие и добавит новые", "Jaldeza-new", "Edit") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("Properties", "P", "Properties to edit", GH_ParamAccess.item);
            pManager.AddTextParameter("Key", "K", "Key", GH_ParamAccess.list);
            pManager.AddTextParameter("Value", "V", "Value", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Properties", "P", "Properties", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            //properties
            GH_Properties gh_properties = null;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Without a Properties input, the component warns and outputs nothing.
            if (!DA.GetData(0, ref gh_properties)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in P input");
                return;
            }
            // An invalid input starts from an empty dictionary, so only the new pairs are output.
            if (gh_properties.IsValid) {
                dict = new Dictionary<string, string>(gh_properties.Value);
            }

            List<string> keys = new List<string>();
            // Pairs are applied only when both the key and value lists supply data. If either is
            // missing, the copy passes through unchanged.
            if (DA.GetDataList(1, keys)) {
                List<string> values = new List<string>();
                if (DA.GetDataList(2, values)) {
                    // Mismatched lengths throw instead of pairing, which stops this solve.
                    if (keys.Count != values.Count) {
                        throw new Exception("Количество ключей и значений должно совпадать");
                    }
                    for (int i = 0; i < keys.Count; i++) {
                        // Null keys are skipped. A repeated key keeps its last value, since later
                        // pairs overwrite earlier ones.
                        if (keys[i] != null) {
                            if (dict.ContainsKey(keys[i])) {
                                dict[keys[i]] = values[i];
                            }
                            else {
                                dict.Add(keys[i], values[i]);
                            }
                        }
                    }
                }
            }
            

            DA.SetData(0, new GH_Properties(dict));
        }

        protected override System.Drawing.Bitmap Icon {
            get { return null; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("a693efd0-bbe4-4786-84ca-6534b734e818"); }
        }
    }
}
