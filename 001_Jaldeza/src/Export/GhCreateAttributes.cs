/*
 * Builds one Rhino ObjectAttributes from six optional inputs and outputs it wrapped in
 * Goo.GH_Attributes. The name goes to the attribute Name and the colour to ObjectColor. The layer
 * path and plot weight are only stored as user strings under the "<<LayerFullPath>>" and
 * "<<LayerPlotWeight>>" keys, and no layer is changed. Extra key/value pairs are added only when
 * the two lists have the same length.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace Jaldeza.Export
{
    public class GhCreateAttributes : GH_Component
    {
        public GhCreateAttributes()
          : base("Create Attributes", "CreAtt",
              "Создает аттрибуты для экспорта",
              "Jaldeza-new", "Export")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Object name", GH_ParamAccess.item);
            pManager.AddTextParameter("Layer", "L", "Object layer name", GH_ParamAccess.item);
            pManager.AddColourParameter("Color", "C", "Layer display and plot color", GH_ParamAccess.item);
            pManager.AddNumberParameter("Weight", "W", "Layer plot weight", GH_ParamAccess.item);
            pManager.AddTextParameter("Keys", "K", "User keys", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "User values", GH_ParamAccess.list);

            // Every input is optional, so an unconnected input makes its GetData call return false
            // and that attribute is simply left unset.
            for (int i = 0; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Attributes", "A", "Geometry attributes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string objName = string.Empty;
            string layerName = string.Empty;
            Color col = Color.Empty;
            // This sentinel is never stored: when Weight has no data the block below is skipped,
            // and any value that is read replaces it.
            double layerWeight = double.MinValue;
            List<string> keys = new List<string>();
            List<string> vals = new List<string>();
            ObjectAttributes attributes = new ObjectAttributes();

            // Setting attributes
            if (DA.GetData("Layer", ref layerName) && !string.IsNullOrEmpty(layerName)) attributes.SetUserString("<<LayerFullPath>>", layerName);
            if (DA.GetData("Color", ref col)) attributes.ObjectColor = col;
            if (DA.GetData("Weight", ref layerWeight))
            {
                // Any negative weight is normalised to -1 before being stored as text, e.g. -0.35
                // is stored as "-1".
                if (layerWeight < 0) layerWeight = -1;
                attributes.SetUserString("<<LayerPlotWeight>>", layerWeight.ToString());
            }
            // An empty name is ignored, so the attribute keeps its default name.
            if (DA.GetData("Name", ref objName) && !string.IsNullOrEmpty(objName)) attributes.Name = objName;
            DA.GetDataList("Keys", keys);
            DA.GetDataList("Values", vals);

            // Checking and adding keys and values if keys and values are paired
            if (keys.Count == vals.Count)
            {
                // This runs only when the counts match, and pairs are matched by index. A pair
                // whose key or value is null or empty is skipped without a message. On a length
                // mismatch no pairs are added at all, e.g. 3 keys with 2 values gives only the
                // warning.
                for (int i = 0; i < keys.Count; i++)
                    if (!string.IsNullOrEmpty(keys[i]) && !string.IsNullOrEmpty(vals[i]))
                        attributes.SetUserString(keys[i], vals[i]);
            }
            else AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Количество ключей и значений должно совпадать");

            // Returning attributes
            DA.SetData(0, new Goo.GH_Attributes(attributes));
        }

        // For UI elements
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so changing it
        /// breaks files that already use the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("09a62e66-afb2-4e16-9d43-5b38d9d28356");
    }
}
