/*
 * Bakes Grasshopper geometry into the active Rhino document, exports it to a DWG or .ai file and
 * to a PDF through the Bullzip printer, then removes it again. SolveInstance prepares layers from
 * the attributes, which also updates those attribute objects in place. It then bakes each item
 * with Bake and passes the collected ids to SaveDWG and SavePDF, which select or hide objects and
 * run Rhino command scripts. The isRaster field carries from Bake to the PDF step whether a
 * picture was baked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Bullzip.PdfWriter;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using VelviNix;
using Jaldeza.Extra;
using Jaldeza.Goo;


namespace Jaldeza.Export
{
    public class GhExportDwgPdf : GH_Component
    {
        /// <summary>
        /// Set to RhinoDoc.ActiveDoc at each export and passed to every helper, so baking,
        /// exporting and deleting all act on one document.
        /// </summary>
        private RhinoDoc activeRhDoc;

        public GhExportDwgPdf()
            : base("Export DWG and PDF", "ExDwgPdf", "Экспорт геометрии", "Jaldeza-new", "Export")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Geometry", "Geo", "Geometry to export", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "Att", "Object attributes", GH_ParamAccess.list);
            pManager.AddTextParameter("DWG path", "DWG", "DWG file save path", GH_ParamAccess.item);
            pManager.AddTextParameter("PDF path", "PDF", "PDF file save path", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Layout width", "LW", "Print layout width", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Layout height", "LH", "Print layout height", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Export", "E", "Do it!", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Delay", "D", "Delay after \"save pdf\" command in milliseconds",
                GH_ParamAccess.item);

            // Only Geometry and Attributes are required; when a path is not given, its export is
            // skipped.
            for (int i = 2; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "True if success", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var rawGeometry = new List<object>();
            var attributes = new List<GH_Attributes>();
            string dwgPath = string.Empty;
            string pdfPath = string.Empty;
            int layoutWidth = 0;
            int layoutHeight = 0;
            bool doIt = false;
            int delay = 0;

            if (!DA.GetDataList(0, rawGeometry)) return;
            if (!DA.GetDataList(1, attributes)) return;
            // Null goos become null entries, which keeps positions aligned with the geometry;
            // their geometry is not baked and layer preparation skips them.
            var objectAttributes = attributes.Select(goo => goo?.Value).ToList();

            DA.GetData(2, ref dwgPath);
            DA.GetData(3, ref pdfPath);
            DA.GetData(4, ref layoutWidth);
            DA.GetData(5, ref layoutHeight);
            DA.GetData(6, ref doIt);
            DA.GetData(7, ref delay);

            // The page size is checked before the Export toggle, so a PDF path with a zero or
            // negative width or height reports an error even while Export is false.
            if (!string.IsNullOrEmpty(pdfPath))
            {
                if (layoutWidth <= 0 || layoutHeight <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Для экспорта PDF ширина и высота листа должны быть больше 0");
                    return;
                }
            }

            if (!doIt) return;
            var bakedGuids = new List<Guid>();
            int attributesIndex = 0;
            // Reset before baking, so a picture from an earlier run does not force raster output
            // now.
            isRaster = false;

            activeRhDoc = RhinoDoc.ActiveDoc;
            // Must run before the bake loop, because it writes LayerIndex and PlotWeightSource
            // into the same attribute objects that Bake receives.
            ExtractLayerAttributes(objectAttributes, activeRhDoc);

            for (int i = 0; i < rawGeometry.Count; i++)
            {
                // Если атрибутов меньше, чем геометрии, для оставшихся объектов используются последние атрибуты
                if (i < objectAttributes.Count)
                    attributesIndex = i;
                // Example: with 5 geometry items and 3 attributes, items 3 and 4 keep
                // attributesIndex 2. A Guid.Empty from Bake is not collected.
                if (rawGeometry[i] == null || objectAttributes[attributesIndex] == null)
                    continue;
                var guid = Bake(rawGeometry[i], objectAttributes[attributesIndex], activeRhDoc);
                if (guid != Guid.Empty)
                    bakedGuids.Add(guid);
            }

            // Сохраняем объекты в DWG и PDF, если заданы пути
            bool dwgResult = true;
            // Each result starts true, so an export without a path counts as success; with neither
            // path set, the objects are baked, deleted again, and the output is true.
            bool pdfResult = true;

            if (!string.IsNullOrEmpty(dwgPath))
            {
                dwgResult = SaveDWG(dwgPath, bakedGuids, activeRhDoc);
                if (!dwgResult)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "DWG Export failed");
            }

            if (!string.IsNullOrEmpty(pdfPath))
            {
                var guidsStrings = bakedGuids.Select(g => g.ToString()).ToList();
                pdfResult = SavePDF(pdfPath, guidsStrings, layoutWidth, layoutHeight, OnPingDocument(), isRaster,
                    activeRhDoc);
                // Waits Delay milliseconds after the print script, whether or not it succeeded,
                // and does not wait with the default 0. Thread.Sleep rejects negatives other than
                // -1, and -1 waits forever.
                Thread.Sleep(delay);
                if (!pdfResult)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "PDF Export failed");
            }

            // Baked objects stay in the document when either export fails.
            if (dwgResult & pdfResult)
                activeRhDoc.Objects.Delete(bakedGuids, true);
            DA.SetData(0, dwgResult & pdfResult);
        }
        /// <summary>
        /// Set by Bake when a picture is baked and reset before each export's bake, so only a PDF
        /// with a picture is printed as raster.
        /// </summary>
        private bool isRaster;

        #region BakeItemByType
        /// <summary>
        /// Добавляет объекты в модель в зависимости от типа
        /// </summary>
        private Guid Bake(object geometry, ObjectAttributes attributes, RhinoDoc activeRhDoc)
        {
            // Stays Guid.Empty for an unsupported type or a failed add; SolveInstance drops such
            // results.
            var guid = Guid.Empty;

            switch (geometry)
            {
                case GH_Curve curve:
                    guid = activeRhDoc.Objects.AddCurve(curve.Value, attributes);
                    break;
                case GH_Line line:
                    guid = activeRhDoc.Objects.AddLine(line.Value, attributes);
                    break;
                case GH_Rectangle rectangle:
                    guid = activeRhDoc.Objects.AddRectangle(rectangle.Value, attributes);
                    break;
                case GH_Circle circle:
                    guid = activeRhDoc.Objects.AddCircle(circle.Value, attributes);
                    break;
                case GH_Arc arc:
                    guid = activeRhDoc.Objects.AddArc(arc.Value, attributes);
                    break;
                case GH_Hatch hatch:
                    guid = activeRhDoc.Objects.AddHatch(hatch.Value, attributes);
                    break;
                case GH_Robotext robotext:
                    guid = activeRhDoc.Objects.AddText(robotext.Value.TextObject, attributes);                    
                    break;
                // The picture-frame overload takes no attributes, so the layer is applied
                // afterwards through FindId and CommitChanges; a frame that was not added has none.
                case GH_Robopic robopic:
                    // Set before the add, so a picture makes the PDF raster even if its frame is
                    // not added.
                    isRaster = true;
                    var primRobopic = robopic.Value;
                    guid = activeRhDoc.Objects.AddPictureFrame(primRobopic.Plane,
                        primRobopic.PicPath, primRobopic.AsMesh, primRobopic.Width, primRobopic.Height,
                        primRobopic.IsSelfIllum, primRobopic.IsEmbeded);
                    var imgObject = activeRhDoc.Objects.FindId(guid);
                    if (imgObject == null)
                        break;
                    imgObject.Attributes.LayerIndex = attributes.LayerIndex;
                    imgObject.CommitChanges();
                    break;
                case GH_ObjectWrapper wrapper:
                    // A Hatch or a Robotext that arrives wrapped in a generic goo is baked like a
                    // GH_Hatch or a GH_Robotext. Any other wrapped value produces an error and returns Guid.Empty.
                    if (wrapper.Value is Hatch h)
                    {
                        guid = activeRhDoc.Objects.AddHatch(h, attributes);
                        break;
                    }
                    if (wrapper.Value is Robotext t)
                    {
                        guid = activeRhDoc.Objects.AddText(t.TextObject, attributes);
                        break;
                    }

                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsupported stuff in ObjectWraper");
                    break;
                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsupported stuff as geometry");
                    break;
            }

            return guid;
        }
        #endregion

        #region ExtractAttributesFromGH
        // Создает нужные слои или меняет цвета на существующих слоях, в документе рхино, в соответствии с заданными атрибутами
        private void ExtractLayerAttributes(List<ObjectAttributes> attributes, RhinoDoc activeRhDoc)
        {
            // Entries run in order, so when several attributes point at one layer, the last one
            // sets its colour and plot weight.
            foreach (var att in attributes)
            {
                if (att == null)
                    continue;

                int layerIndex;
                // When this user string is present, LayerIndex is replaced by the index from
                // GrasshopperUtility.AddLayerByFullPath; otherwise the existing LayerIndex is
                // used.
                var objLayerName = att.GetUserString("<<LayerFullPath>>");

                if (objLayerName != null)
                {
                    layerIndex = GrasshopperUtility.AddLayerByFullPath(objLayerName, activeRhDoc);
                    att.LayerIndex = layerIndex;
                }

                layerIndex = att.LayerIndex;
                var layer = activeRhDoc.Layers.FindIndex(layerIndex);
                layer.Color = att.ObjectColor;

                // A value that parses as a double in the current culture sets the layer's plot
                // weight and makes the object take its weight from the layer; an unparsable value
                // changes neither.
                if (att.GetUserString("<<LayerPlotWeight>>") is string plotWeightString &&
                    Double.TryParse(plotWeightString, out double plotWeight))
                {
                    att.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromLayer;
                    layer.PlotWeight = plotWeight;
                }
            }
        }
        #endregion

        #region SaveDWG
        /// <summary>
        /// Returns false without running anything for an empty path, a path with a quote or line
        /// break, or no ids.
        /// </summary>
        internal static bool SaveDWG(string dwgPath, List<Guid> bakedGuids, RhinoDoc activeRhDoc)
        {
            if (string.IsNullOrEmpty(dwgPath))
                return false;
            // The path sits between double quotes in a command script, so a quote or line break in
            // it would end the argument or the command early.
            if (dwgPath.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
                return false;
            if (bakedGuids == null || !bakedGuids.Any())
                return false;
            // делаем все не выделенным, выделяем необходимые объекты..
            activeRhDoc.Objects.UnselectAll();
            // -Export writes the current selection, which is now only the baked objects.
            activeRhDoc.Objects.Select(bakedGuids);
            string command;

            // The test ignores case; .ai files get just a scheme choice, and every other path gets
            // the DWG options with millimetre units and solid hatch fills.
            if (dwgPath.ToLower().EndsWith(".ai"))
            {
                command = "-Export \"" + dwgPath + "\" Scheme \"2007 Natural\" Enter";
            }
            else
            {
                command = "-Export \"" + dwgPath +
                          "\" PreserveUnits=Yes AIScale=1 Unit=mm RhinoScale=10000 ViewportBoundary=No Color=RGB HatchesAsSolidFills=Yes OrderLayers=Yes Enter";
            }

            // Returns whether Rhino ran the script, and clears the selection either way.
            var result = RhinoApp.RunScript(command, true);
            activeRhDoc.Objects.UnselectAll();
            return result;
        }
        #endregion

        #region SavePDF
        /// <summary>
        /// Writes settings for the Bullzip printer so the next job goes straight to path, with no
        /// dialogs or progress windows, no opening of the result, overwrite without asking, and no
        /// remembered names.
        /// </summary>
        private static void CreateSettings(string path)
        {
            var settings = new PdfSettings() {PrinterName = "Bullzip PDF Printer"};
            settings.SetValue("Output", path);
            settings.SetValue("showsaveas", "never");
            settings.SetValue("showsettings", "never");
            settings.SetValue("rememberlastfilename", "no");
            settings.SetValue("rememberlastfoldername", "no");
            settings.SetValue("suppresserrors", "no");
            settings.SetValue("showprogress", "no");
            settings.SetValue("showprogressfinished", "no");
            settings.SetValue("showpdf", "no");
            settings.SetValue("confirmoverwrite", "no");
            settings.WriteSettings(PdfSettingsFileType.Settings);
        }
        
        /// <summary>
        /// Shows a message box and returns false when no printer with that exact name is installed.
        /// The settings are written before the id check, so an empty id list rewrites them but
        /// prints nothing.
        /// </summary>
        public static bool SavePDF(string path, List<string> guids, int printWidth, int printHeight, GH_Document activeGhDoc, bool isRasterOutput, RhinoDoc activeRhDoc)
        {
            //// Проверка установки Bullzip PDF Printer
            var hasBullzipPrinter = false;
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                if (printer == "Bullzip PDF Printer")
                {
                    hasBullzipPrinter = true;
                    break;
                }
            }
            if (!hasBullzipPrinter)
            {
                System.Windows.Forms.MessageBox.Show("You need to install Bullzip PDF Printer!");
                return false;
            }

            var rasterOutput = isRasterOutput ? "Raster" : "Vector";
            var sb = new StringBuilder();
            // One -Print script: printer and page size, the Top viewport at extents scaled to fit,
            // zero margins, and background, wallpaper, grid and margins hidden.
            sb.Append(string.Format("-Print Setup Destination Printer \"Bullzip PDF Printer\" PageSize {0} {1} OutputType={2} OutputColor=DisplayColor Enter ", printWidth, printHeight, rasterOutput));
            sb.Append("View ViewportArea=Extents ScaleToFit ViewPort Top Enter ");
            sb.Append("Margins LeftMargin=0 RightMargin=0 TopMargin=0 BottomMargin=0 Enter ");
            sb.Append("Visibility BackgroundColor=Hide Wallpaper=Hide OnlySelectedObjects=No LockedObjects=Show Grid=Hide GridAxes=Hide Margins=Hide Enter Enter Enter Enter");
            var expr = sb.ToString();

            CreateSettings(path);
            if (guids != null && guids.Any())
            {
                // Деактивируем превью грассхоппера..
                GH_PreviewMode previousPreviewMode = GH_PreviewMode.Disabled;
                if (activeGhDoc != null)
                {
                    // The previous mode is kept and put back after printing.
                    previousPreviewMode = activeGhDoc.PreviewMode;
                    activeGhDoc.PreviewMode = GH_PreviewMode.Disabled;
                }

                // Прячем всю геометрию, не относящуюся к выводу компонента..
                var toHide = activeRhDoc.Objects.FindByFilter(new ObjectEnumeratorSettings() { HiddenObjects = false })
                    .Where(o => !guids.Contains(o.Id.ToString())).ToList();
                toHide.ForEach(o => activeRhDoc.Objects.Hide(o.Id, true));

                var result = Print(expr);
                // Возвращаем прежность фигам, раз уж спрятали чего не надо
                toHide.ForEach(o => activeRhDoc.Objects.Show(o.Id, true));

                if (activeGhDoc != null)
                    activeGhDoc.PreviewMode = previousPreviewMode;
                return result;
            }

            return false;
        }

        /// <summary>
        /// Runs the script with echo on and returns whether it ran.
        /// </summary>
        private static bool Print(string command)
        {
            return RhinoApp.RunScript(command, true);
        }
        #endregion

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("b72077b5-a9e9-4dcd-b638-58adb5553355");
    }


}
