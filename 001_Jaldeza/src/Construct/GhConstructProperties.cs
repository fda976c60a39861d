using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Construct
{
    /// <summary>
    /// Grasshopper component that pairs key and value lists by index into one properties
    /// dictionary.
    /// </summary>
    public class GhConstructProperties : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhConstructProperties class.
        /// </summary>
        public GhConstructProperties()
          : base("Construct Properties", "ConProp",
              "Создает новые свойства из ключей и значений",
              "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "Keys", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "Values", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Properties", "P", "Properties", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> keys = new List<string>();
            List<string> values = new List<string>();
            Dictionary<string, string> props = new Dictionary<string, string>();
            // If either list cannot be read, the solve stops silently with no warning and no
            // output.
            if (!DA.GetDataList(0, keys)) return;
            if (!DA.GetDataList(1, values)) return;

            // Pairing is by position, so the two lists must have equal length; otherwise nothing
            // is output.
            if (keys.Count != values.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Количество ключей и значений должно совпадать");
                return;
            }

            for (int i = 0; i < keys.Count; i++)
            {
                // Null or empty keys are skipped with a warning, and their values are dropped,
                // while the rest are still stored.
                if (string.IsNullOrEmpty(keys[i]))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Key is null or empty");
                    continue;
                }

                // Duplicate keys do not throw; the last value wins, so keys "a","a" with values
                // "1","2" give a=2.
                if (props.ContainsKey(keys[i])) props[keys[i]] = values[i];
                else props.Add(keys[i], values[i]);
            }

            DA.SetData(0, new GH_Properties(props));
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
            get { return new Guid("4ad26424-72b5-4f70-9c8a-2d63fa9c11f9"); }
        }
    }
}
