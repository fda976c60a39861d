/*
 * Lays out drawing elements on a sheet that carries a stamp. SolveInstance reads a sheet
 * configuration, a list of elements and a stamp folder path. It builds layer attributes for each
 * configured element Id and finds the element with Id "drawingBoundingRectangle", which selects a
 * stamp JSON. The stamp is loaded and scaled, and its line work is emitted. The configured
 * elements are then moved from the bounding rectangle origin to the stamp's drawing zone origin
 * and emitted as hatches, boundaries, curves and texts. The Geometry and Attributes outputs are
 * parallel lists, so entry i of one belongs to entry i of the other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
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
    /// Grasshopper component under the "Jaldeza-new" / "Export" tab; all of its work happens inside
    /// one SolveInstance call with no state kept between solves.
    /// </summary>
    public class GhCreateDrawings : GH_Component
    {
        public GhCreateDrawings()
          : base("Create Drawings", "Nickname",
            "Description",
            "Jaldeza-new", "Export")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input 0 is cast into a SheetConfiguration by GetData in SolveInstance, so any other
            // goo type makes the solve return early.
            pManager.AddGenericParameter("Sheet configuration", "SC", "Sheets configurations", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "List of Elements", GH_ParamAccess.list);
            pManager.AddTextParameter("Stamps Location", "SL", "Relative path to stamps folder", GH_ParamAccess.item);
            // Index 2 is the stamp location input registered just above.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs 0 and 1 are filled in step, one attributes entry per geometry object.
            pManager.AddGenericParameter("Geometry", "G", "Geometry from elements", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "Att", "Layer, layer colour, layer plot weight", GH_ParamAccess.list);
            pManager.AddGenericParameter("Geometry", "Ggg", "Geometry from elements", GH_ParamAccess.list);
            // Output 3 receives the translated elements; output 2 is registered here but
            // SolveInstance never writes to it.
            pManager.AddGenericParameter("Geometry", "transelem", "Geometry from elements", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs in fixed order: read inputs, build attributes per Id, place the stamp, translate
        /// the elements, emit their geometry. Each later step depends on dictionaries or origins
        /// set by an earlier one.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SheetConfiguration sheetConfiguration = null;
            List<GH_Element> elements = new List<GH_Element>();
            List<Element> BakeElements = new List<Element>();
            string pathToStampDirectory = string.Empty;

            List<object> OutputGeometry = new List<object>();
            List<ObjectAttributes> OutputAttributes = new List<ObjectAttributes>();
            // Holds every configured Id. It deduplicates the configuration and later filters which
            // input elements are output.
            HashSet<string> ElementsBaked = new HashSet<string>();

            // Each dictionary is keyed by element Id, and an Id is present only when the matching
            // Show flag is set.
            Dictionary<string, ObjectAttributes> FillAttributesDict = new Dictionary<string, ObjectAttributes>();
            Dictionary<string, ObjectAttributes> BoundaryAttributesDict = new Dictionary<string, ObjectAttributes>();
            Dictionary<string, ObjectAttributes> LinesAttributesDict = new Dictionary<string, ObjectAttributes>();
            Dictionary<string, ObjectAttributes> TextAttributesDict = new Dictionary<string, ObjectAttributes>();

            // Hatch pattern name, rotation in radians and scale per Id, filled together with
            // FillAttributesDict.
            Dictionary<string, string> HatchPatternDict = new Dictionary<string, string>();
            Dictionary<string, double> HatchRotationDict = new Dictionary<string, double>();
            Dictionary<string, double> HatchScaleDict = new Dictionary<string, double>();

            HatchPatternTable documentPatterns = RhinoDoc.ActiveDoc.HatchPatterns;

            // stamp variables
            List<int> scales = new List<int>();
            List<string> sheetFormats = new List<string>();

            if (!DA.GetData(0, ref sheetConfiguration)) { return; }
            if (!DA.GetDataList(1, elements) || !elements.Any()) { return; }
            // A missing or empty stamp path ends the solve without setting any output, even though
            // the input is marked optional.
            if (!DA.GetData(2, ref pathToStampDirectory) || String.IsNullOrEmpty(pathToStampDirectory)) { return; }

            // stamp elements prerequisites
            scales.AddRange(sheetConfiguration.Scale);
            // Stamp selection below uses the formats and scales taken from the configuration.
            sheetFormats.AddRange(sheetConfiguration.SheetFormat);

            int counter = 1;
            string drawingName = string.Empty;

            // logic for tree banches sensiific drawing names
            if (sheetConfiguration.StampElements.DrawingName == "some_scheme")
            {
                // With a DrawingName equal to the literal "some_scheme" and counter 1, the name
                // becomes "some_scheme1", which then prefixes every layer path.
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
                // Only the first configuration entry for an Id is used. Without this check, a
                // duplicate Id would make Dictionary.Add throw.
                if (!ElementsBaked.Contains(drawingElement.Id))
                {
                    ElementsBaked.Add(drawingElement.Id);
                    var elementId = drawingElement.Id;

                    if (drawingElement.ShowFill)
                    {
                        // Layer path example: drawing "Plan" with Id "Wall" gives
                        // "Plan::Wall::Fill". CreateAttributes finds or creates each level in the
                        // active document, and fills get weight 0.0.
                        FillAttributesDict.Add(
                            drawingElement.Id,
                            ExportUtility.CreateAttributes(
                                string.Format("{0}::{1}::{2}", drawingName, elementId, "Fill"),
                                drawingElement.FillColor,
                                0.0
                                )
                            );

                        HatchPatternDict.Add(drawingElement.Id, drawingElement.FillPatternName);
                        // Converts degrees to radians for Hatch.Create, e.g. 90° gives 90·π/180 ≈
                        // 1.5708.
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

            #region place stamp into the wordl XY plane in positive quadrant
            // Both origins stay Unset until the bounding rectangle and the stamp's DrawingZone are
            // found.
            StampElementsConfiguration currentStampElements = null;

            Point3d boundingRectOrigin = Point3d.Unset;
            Point3d drawingZoneOrigin = Point3d.Unset;

            // prune nulls
            foreach (Jaldeza.Goo.GH_Element element in elements.Where(e => e != null))
            {
                Element ghElement = element.Value;
                if (ghElement != null && ghElement.Id == "drawingBoundingRectangle")
                {
                    currentStampElements = new StampElementsConfiguration(ghElement, sheetFormats, scales);
                    boundingRectOrigin = ghElement.Plane.Origin;
                    break;
                }
            }

            // Without the bounding rectangle there is no stamp file name and no translation
            // origin, so the solve stops with a warning.
            if (currentStampElements == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Elements don't contain a drawing bounding rectangle");
                return;
            }

            // select proper stamp by sheet scale and sheet format
            string stampElementsPath = StampElementsUtility.GetFilePath(pathToStampDirectory, currentStampElements.StampJsonFileName);

            if (String.IsNullOrEmpty(stampElementsPath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, String.Format("Stamp directory doesn't contain choosen stamp \"{0}\"", currentStampElements.StampJsonFileName));
                return;
            }

            List<GH_Element> stampElementsRaw = StampElementsUtility.DeserealizeStampElementsJson(stampElementsPath);
            List<GH_Element> stampElements = new List<GH_Element>();

            foreach (var elem in stampElementsRaw)
            {
                if (elem.Value != null)
                {
                    // Scales each stamp element uniformly about the world origin by StampScale.
                    // Raw stamp elements with a null Value are dropped.
                    GH_Element transElem = elem.Transform(Transform.Scale(Plane.WorldXY.Origin, currentStampElements.StampScale)) as GH_Element;
                    stampElements.Add(transElem);
                }
            }

            // Only ThickLines and ThinLines produce output. DrawingZone supplies the target
            // origin, DefaultText and NorthDirSign are skipped, and other Ids are ignored.
            foreach (var element in stampElements)
            {
                Element ghElement = element.Value;

                string folderForStamps = "StampElements";

                if (ghElement.Id == "ThickLines")
                {
                    string layerName = ghElement.Id;

                    // Repeats one attributes object once per inner curve to keep both output lists
                    // aligned, e.g. 5 curves give 5 references to the same attributes.
                    IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(
                        ExportUtility.CreateAttributes(
                            string.Format("{0}::{1}::{2}", drawingName, folderForStamps, layerName), currentStampElements.ElementsColor, currentStampElements.ThickLinesWeight), ghElement.InnerCurves.Count);

                    OutputGeometry.AddRange(ghElement.InnerCurves);
                    OutputAttributes.AddRange(atts);
                }
                else if (ghElement.Id == "ThinLines")
                {
                    string layerName = ghElement.Id;

                    // Same as ThickLines but with ThinLinesWeight, on the
                    // "…::StampElements::ThinLines" layer.
                    IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(
                        ExportUtility.CreateAttributes(
                            string.Format("{0}::{1}::{2}", drawingName, folderForStamps, layerName), currentStampElements.ElementsColor, currentStampElements.ThinLinesWeight), ghElement.InnerCurves.Count);

                    OutputGeometry.AddRange(ghElement.InnerCurves);
                    OutputAttributes.AddRange(atts);
                }
                else if (ghElement.Id == "DefaultText")
                {
                    continue;
                }
                else if (ghElement.Id == "DrawingZone")
                {
                    // Sets the target origin for the translation; if the stamp has several
                    // DrawingZone elements, the last one wins.
                    drawingZoneOrigin = ghElement.Plane.Origin;
                }
                else if (ghElement.Id == "NorthDirSign")
                {
                    continue;
                }
            }
            #endregion

            #region place geometries into sheet
            List<Jaldeza.Goo.GH_Element> transformedElements = new List<Jaldeza.Goo.GH_Element>();

            // calculate vector for elements transformation in 3d euclidiean space
            Vector3d translateVector = drawingZoneOrigin - boundingRectOrigin;

            // prune nulls
            foreach (Jaldeza.Goo.GH_Element element in elements.Where(e => e != null))
            {
                Element ghElement = element.Value;
                // Only elements whose Id appears in the configuration are moved and output.
                if (ghElement != null && ElementsBaked.Contains(ghElement.Id))
                {
                    transformedElements.Add(element.Transform(Transform.Translation(translateVector)) as Jaldeza.Goo.GH_Element);
                }
            }

            // prune nulls
            foreach (Jaldeza.Goo.GH_Element element in transformedElements.Where(e => e != null))
            {
                Element ghElement = element.Value;
                if (ghElement != null)
                {
                    // Fill needs boundary curves because hatches are built from them. The same
                    // boundaries may also be emitted below as outlines.
                    if (FillAttributesDict.ContainsKey(ghElement.Id) && (ghElement.Boundary != null && ghElement.Boundary.Any()))
                    {
                        int index = 0;
                        var fillType = HatchPatternDict[ghElement.Id];
                        // Looks up the configured pattern by name in the active document's table.
                        // If it is not found, index stays 0 and a warning is added for that
                        // element.
                        HatchPattern currentFillType = documentPatterns.FindName(fillType);
                        if (currentFillType != null)
                        {
                            index = currentFillType.Index;
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Hatch pattern table is empty or some pattern does not exist. Solid pattern index will be used instead");
                        }
                        // Builds hatches from the boundary curves using the document's absolute
                        // tolerance; the attributes count follows the returned array length.
                        Hatch[] element_hatch = Hatch.Create(ghElement.Boundary, index, HatchRotationDict[ghElement.Id], HatchScaleDict[ghElement.Id], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                        IEnumerable<ObjectAttributes> atts = Enumerable.Repeat(FillAttributesDict[ghElement.Id], element_hatch.Length);

                        OutputGeometry.AddRange(element_hatch);
                        OutputAttributes.AddRange(atts);
                    }

                    if (BoundaryAttributesDict.ContainsKey(ghElement.Id) && (ghElement.Boundary != null && ghElement.Boundary.Any()))
                    {
                        // The per-element output order is hatches, boundaries, inner curves, then
                        // texts, and all of them follow the stamp lines.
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

            DA.SetDataList(0, OutputGeometry);
            DA.SetDataList(1, OutputAttributes);
            // Output 3 carries the moved elements themselves, including those whose layers
            // produced no geometry.
            DA.SetDataList(3, transformedElements);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            // The fixed GUID identifies this component type in saved Grasshopper definitions;
            // changing it would break those references.
            get { return new Guid("864e1304-a3d4-401a-8759-29f442c3889b"); }
        }
    }
}
