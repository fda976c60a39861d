/*
 * Turns drawing elements into layered geometry without a sheet or stamp, and provides the colour
 * and layer helpers the export components share. GhCreateSimpleDrawings builds per-Id attributes
 * from a sheet configuration and emits each configured element's hatches, boundaries, curves and
 * texts at their own positions, with a parallel attributes list. ExportUtility.ColorFromString
 * parses a name or a number list into a Color. ExportUtility.CreateAttributes finds or creates a
 * "::"-separated layer path in the active Rhino document, then applies the colour and plot weight.
 * Layer creation is a side effect on the open document at solve time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using Rhino.DocObjects;
using VelviNix.SheetConfigurator;
using Rhino.DocObjects.Tables;

namespace Jaldeza.Export
{
    /// <summary>
    /// Same pipeline as the stamped drawing component, minus stamp placement and translation.
    /// </summary>
    public class GhCreateSimpleDrawings : GH_Component
    {
        public GhCreateSimpleDrawings()
          : base("Create Simple Drawings", "Nickname",
            "Creates drawing without sheet with stamp",
            "Jaldeza-new", "Export")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Both inputs are required; an empty element list ends the solve with no output.
            pManager.AddGenericParameter("Sheet configuration", "SC", "Sheets configurations", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "List of Elements", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Geometry", "G", "Geometry from elements", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "A", "Layer, layer colour, layer plot weight", GH_ParamAccess.list);
        }

        /// <summary>
        /// Two passes: build attribute dictionaries from the configuration, then emit geometry for
        /// matching input elements.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SheetConfiguration sheetConfiguration = null;
            List<GH_Element> elements = new List<GH_Element>();
            List<Element> BakeElements = new List<Element>();
            List<object> OutputGeometry = new List<object>();
            List<ObjectAttributes> OutputAttributes = new List<ObjectAttributes>();
            // Collects configured Ids; it both deduplicates configuration entries and filters the
            // input elements.
            HashSet<string> ElementsBaked = new HashSet<string>();

            Dictionary<string, ObjectAttributes> FillAttributesDict = new Dictionary<string, ObjectAttributes>();
            Dictionary<string, ObjectAttributes> BoundaryAttributesDict = new Dictionary<string, ObjectAttributes>();
            Dictionary<string, ObjectAttributes> LinesAttributesDict = new Dictionary<string, ObjectAttributes>();
            Dictionary<string, ObjectAttributes> TextAttributesDict = new Dictionary<string, ObjectAttributes>();

            Dictionary<string, string> HatchPatternDict = new Dictionary<string, string>();
            Dictionary<string, double> HatchRotationDict = new Dictionary<string, double>();
            Dictionary<string, double> HatchScaleDict = new Dictionary<string, double>();

            // Hatch patterns are resolved by name against the active document at solve time.
            HatchPatternTable documentPatterns = RhinoDoc.ActiveDoc.HatchPatterns;

            if (!DA.GetData(0, ref sheetConfiguration)) { return; }
            if (!DA.GetDataList(1, elements) || !elements.Any()) { return; }

            int counter = 1;
            string drawingName = string.Empty;

            // logic for tree banches sensiific drawing names
            if (sheetConfiguration.StampElements.DrawingName == "some_scheme")
            {
                // A DrawingName equal to "some_scheme" becomes "some_scheme1" here; that string
                // prefixes every layer path.
                drawingName = string.Format("{0}{1}", sheetConfiguration.StampElements.DrawingName, counter);
                counter++;
            }
            else
            {
                drawingName = sheetConfiguration.StampElements.DrawingName;
            }

            // attributes preparation
            foreach (var drawingElement in sheetConfiguration.DrawingElements)
            {
                // The first entry per Id wins; a repeated Id would otherwise throw on
                // Dictionary.Add.
                if (!ElementsBaked.Contains(drawingElement.Id))
                {
                    ElementsBaked.Add(drawingElement.Id);
                    var elementId = drawingElement.Id;

                    if (drawingElement.ShowFill)
                    {
                        // The layer path "<drawing>::<Id>::Fill" is created on demand by
                        // CreateAttributes, with plot weight 0.0 for fills.
                        FillAttributesDict.Add(
                            drawingElement.Id,
                            ExportUtility.CreateAttributes(
                                string.Format("{0}::{1}::{2}", drawingName, elementId, "Fill"),
                                drawingElement.FillColor,
                                0.0
                                )
                            );

                        HatchPatternDict.Add(drawingElement.Id, drawingElement.FillPatternName);
                        // Hatch.Create expects radians, e.g. 45° gives about 0.7854.
                        HatchRotationDict.Add(drawingElement.Id, drawingElement.PatternRotationDeg * Math.PI / 180);
                        HatchScaleDict.Add(drawingElement.Id, drawingElement.PatternScale);
                    }

                    if (drawingElement.ShowBoundary)
                    {
                        BoundaryAttributesDict.Add(
                            drawingElement.Id,
                            ExportUtility.CreateAttributes(
                                string.Format("{0}::{1}::{2}", drawingName, elementId, "Boundary"),
                                drawingElement.BoundaryColor,
                                drawingElement.BoundaryWeight
                                )
                            );
                    }

                    if (drawingElement.ShowLines)
                    {
                        LinesAttributesDict.Add(
                            drawingElement.Id,
                            ExportUtility.CreateAttributes(
                                string.Format("{0}::{1}::{2}", drawingName, elementId, "Lines"),
                                drawingElement.LinesColor,
                                drawingElement.LinesWeight
                                )
                            );
                    }

                    if (drawingElement.ShowText)
                    {
                        TextAttributesDict.Add(
                            drawingElement.Id,
                            ExportUtility.CreateAttributes(
                                string.Format("{0}::{1}::{2}", drawingName, elementId, "Text"),
                                drawingElement.TextColor,
                                0.0
                                )
                            );
                    }
                }
            }

            #region place geometries into sheet
            // prune nulls
            foreach (Jaldeza.Goo.GH_Element element in elements.Where(e => e != null))
            {
                Element ghElement = element.Value;
                if (ghElement != null && ElementsBaked.Contains(ghElement.Id))
                {
                    // A hatch is made only when fill is enabled and boundary curves exist to bound
                    // it.
                    if (FillAttributesDict.ContainsKey(ghElement.Id) && (ghElement.Boundary != null && ghElement.Boundary.Any()))
                    {
                        int index = 0;
                        var fillType = HatchPatternDict[ghElement.Id];
                        // If the named pattern is missing, index 0 is used and one warning is
                        // added per affected element.
                        HatchPattern currentFillType = documentPatterns.FindName(fillType);
                        if (currentFillType != null)
                        {
                            index = currentFillType.Index;
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Hatch pattern table is empty or some pattern does not exist. Solid pattern index will be used instead");
                        }
                        // Hatch.Create may return several hatches for one boundary set; every
                        // hatch gets the same fill attributes.
                        Hatch[] element_hatch = Hatch.Create(ghElement.Boundary, index, HatchRotationDict[ghElement.Id], HatchScaleDict[ghElement.Id], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                        IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(FillAttributesDict[ghElement.Id], element_hatch.Length);

                        OutputGeometry.AddRange(element_hatch);
                        OutputAttributes.AddRange(atts);
                    }

                    if (BoundaryAttributesDict.ContainsKey(ghElement.Id) && (ghElement.Boundary != null && ghElement.Boundary.Any()))
                    {
                        // One attributes entry per boundary curve keeps geometry and attributes
                        // aligned.
                        IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(BoundaryAttributesDict[ghElement.Id], ghElement.Boundary.Count);

                        OutputGeometry.AddRange(ghElement.Boundary);
                        OutputAttributes.AddRange(atts);
                    }

                    if (LinesAttributesDict.ContainsKey(ghElement.Id) && (ghElement.InnerCurves != null && ghElement.InnerCurves.Any()))
                    {
                        IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(LinesAttributesDict[ghElement.Id], ghElement.InnerCurves.Count);

                        OutputGeometry.AddRange(ghElement.InnerCurves);
                        OutputAttributes.AddRange(atts);
                    }

                    if (TextAttributesDict.ContainsKey(ghElement.Id) && (ghElement.Robotexts != null && ghElement.Robotexts.Any()))
                    {
                        IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(TextAttributesDict[ghElement.Id], ghElement.Robotexts.Count);

                        OutputGeometry.AddRange(ghElement.Robotexts);
                        OutputAttributes.AddRange(atts);
                    }
                }
            }
            #endregion

            // Both lists have equal length, and Bake components can pair them by index.
            DA.SetDataList(0, OutputGeometry);
            DA.SetDataList(1, OutputAttributes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("2fb36a90-2d59-461b-8a2e-fc3c5d0d64c5"); }
        }
    }

    /// <summary>
    /// Static helpers with no state of their own; CreateAttributes reads and writes the active
    /// document's layer table.
    /// </summary>
    public static class ExportUtility
    {
        /// <summary>
        /// Returns black for null or empty input and for any number count other than zero, three or
        /// four.
        /// </summary>
        public static Color ColorFromString(string color_like_string)
        {
            Color color;

            if (String.IsNullOrEmpty(color_like_string))
            {
                return Color.Black;
            }

            // Finds runs of digits only, so a minus sign is not captured: "-5" yields 5. A digit
            // run beyond the Int32 range makes Int32.Parse throw.
            MatchCollection matchesCol = Regex.Matches(color_like_string, @"\d+");
            
            if (matchesCol.Count == 0)
            {
                // With no digits the whole string is treated as a known colour name such as "Red".
                color = Color.FromName(color_like_string);
            }
            else if (matchesCol.Count == 3 || matchesCol.Count == 4)
            {
                int A = 255;
                int R = 0;
                int G = 0;
                int B = 0;

                List<int> values = new List<int>();

                for (int i = 0; i < matchesCol.Count; i++)
                {
                    // Values are clamped to 0–255, e.g. "300,10,10" gives R=255, G=10, B=10.
                    int match_ = Int32.Parse(matchesCol[i].Value);

                    if (match_ >= 0 && match_ <= 255)
                    {
                        values.Add(match_);
                    }
                    else if (match_ < 0)
                    {
                        values.Add(0);
                    }
                    else if (match_ > 255)
                    {
                        values.Add(255);
                    }
                }

                //normal argb
                if (values.Count == 3)
                {
                    R = values[0];
                    G = values[1];
                    B = values[2];
                }
                //argb
                else if (values.Count == 4)
                {
                    // With four numbers the first is alpha: "128,255,0,0" gives half-transparent
                    // red.
                    A = values[0];
                    R = values[1];
                    G = values[2];
                    B = values[3];
                }

                color = Color.FromArgb(A, R, G, B);
            }
            else
            {
                color = Color.Black;
            }

            return color;
        }

        /// <summary>
        /// Returns attributes pointing at the layer for layer_full_path, creating any missing
        /// levels first. The layer colour, plot colour and plot weight are then set on that Layer
        /// object.
        /// </summary>
        public static ObjectAttributes CreateAttributes(
            string layer_full_path, Color layer_color, double layer_weight)
        {
            ObjectAttributes res_att = new ObjectAttributes();
            // Display colour follows the layer, so the colour set on the layer below is what the
            // object shows.
            res_att.ColorSource = ObjectColorSource.ColorFromLayer;
            // If the path is empty, this detached Layer still receives the colour and weight, and
            // the attributes keep their default layer index.
            Layer attribute_layer = new Layer();

            if (!String.IsNullOrEmpty(layer_full_path))
            {
                LayerTable layerTable = RhinoDoc.ActiveDoc.Layers;
                // The second argument makes FindByFullPath return -1 when the path is absent.
                int index = layerTable.FindByFullPath(layer_full_path, -1);
                // if layer already exists we just set it in attributes
                if (index != -1)
                {
                    res_att.LayerIndex = index;
                    attribute_layer = RhinoDoc.ActiveDoc.Layers.FindIndex(index);
                }
                // if layer doesn't exist - we recreate it
                else if (index == -1)
                {
                    // creation is happening from top to lowest level
                    Guid parentLayerId = Guid.Empty;

                    // Example: "Plan::Wall::Fill" splits into three names. The loop checks "Plan",
                    // then "Plan::Wall", then the full path, adding each missing level under the
                    // parent found or created just before.
                    string[] layerNames = layer_full_path.Split(new string[] { "::" }, StringSplitOptions.None);

                    StringBuilder sb = new StringBuilder();
                    sb.Append(layerNames[0]);

                    for (int i = 0; i < layerNames.Length; i++)
                    {
                        index = layerTable.FindByFullPath(sb.ToString(), -1);
                        if (index != -1)
                        {
                            attribute_layer = RhinoDoc.ActiveDoc.Layers.FindIndex(index);
                            parentLayerId = attribute_layer.Id;
                        }
                        else if (index == -1)
                        {
                            // New layers start black; the requested colour is applied after the
                            // loop to the deepest layer only.
                            Layer newLayer = new Layer()
                            {
                                Name = layerNames[i],
                                ParentLayerId = parentLayerId,
                                Color = Color.Black
                            };
                            index = RhinoDoc.ActiveDoc.Layers.Add(newLayer);
                            attribute_layer = RhinoDoc.ActiveDoc.Layers.FindIndex(index);
                            parentLayerId = attribute_layer.Id;
                        }

                        // The guard stops the builder from reading past the last name; each
                        // iteration extends the path by one level for the next lookup.
                        if (i < layerNames.Length - 1)
                        {
                            sb.AppendFormat("{0}{1}", "::", layerNames[i + 1]);
                        }
                    }

                    // After the loop, index refers to the deepest layer in the path, so the object
                    // lands on the leaf layer.
                    res_att.LayerIndex = index;
                }
            }

            attribute_layer.Color = layer_color;
            attribute_layer.PlotColor = layer_color;
            // The object colour is stored too, but with ColorFromLayer the layer colour governs
            // display.
            res_att.ObjectColor = layer_color;

            // Accepts weights of zero or more, or exactly -1. Any other negative, e.g. -0.5,
            // leaves the layer's plot weight unchanged.
            if (layer_weight >= 0 || layer_weight == -1.0)
            {
                attribute_layer.PlotWeight = layer_weight;
            }

            return res_att;
        }
    }
}
