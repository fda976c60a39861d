/*
 * Draws a bar diagram of a requested apartment mix and, optionally, of an actual mix beside it.
 * Both diagrams are built by KvartirografiyaViz from one shared table. That table lists size ids
 * per room count, so the two diagrams use the same size categories in the same order. Markers and
 * legend entries are flattened into data trees, with branch {0} for the requested mix and branch
 * {1} for the actual one. When Bake is true, each diagram is also written into the active Rhino
 * document as text, meshes and polylines, all grouped together. Because this happens on every
 * solve while Bake stays true, each solve adds a new set of objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Jaldeza.Properties;
using VelviNix;
using VelviNix.Kvartirografiya;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace Jaldeza.Kvart
{
    public class KvartirografiyaVizComonent : GH_Component
    {
        public KvartirografiyaVizComonent()
            : base("KvartirografiyaVizComonent", "kViz", "Визуализация квартирографии", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("RequestKvartirografia", "rqK", "Квартирография по заданию", GH_ParamAccess.item);
            pManager.AddGenericParameter("ResultKvartirografia", "rsK", "Квартирография фактическая", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость размещения диаграммы", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("VerticalSize", "S", "Высота диаграммы", GH_ParamAccess.item, 1000);
            pManager.AddColourParameter("BaseColors", "C", "Базовые цвета квартир по типам", GH_ParamAccess.list);
            pManager.AddNumberParameter("ColorShiftDepth", "D", "Интенсивность цветового смещения", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("StitchMax", "s", "Максимальный размер разрыва в % между маркерами, после которого он считается существенным", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("Bake", "B", "Запекание диаграммы в Rhino", GH_ParamAccess.item, false);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Rectangles", "Rects", "Surface маркеров диаграммы", GH_ParamAccess.list);
            pManager.AddColourParameter("Colors", "Color", "Цвета для маркеров диаграммы", GH_ParamAccess.list);
            pManager.AddPlaneParameter("TextPlanes", "P", "Plane для текста аннотаций", GH_ParamAccess.list);
            pManager.AddTextParameter("Texts", "Text", "Текст аннотаций к диаграмме", GH_ParamAccess.list);
            pManager.AddNumberParameter("TextSizes", "Size", "Размер текста аннотаций к диаграмме", GH_ParamAccess.list);
            pManager.AddTextParameter("TextFont", "Font", "Шрифт текста аннотаций к диаграмме", GH_ParamAccess.list);
            pManager.AddColourParameter("TextColor", "Color", "Цвет текста аннотаций к диаграмме", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These are placeholders. Every input except the first is optional, so an unconnected
            // input falls back to its registered default, such as Plane.WorldXY or a height of
            // 1000.
            var rqK = new Kvartirografiya();
            var rsK = new Kvartirografiya();
            var plane = Plane.Unset;
            var size = 0.0;
            var baseColors = new List<Color>();
            var colorShift = 0.0;
            var stitchMax = 0.0;
            var bake = false;

            // The requested mix is the only required input. Without it the solve reports an error
            // and sets no outputs.
            if (!DA.GetData(0, ref rqK))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Kvartirografiya is null or empty");
                return;
            }

            // isRS records whether an actual mix was supplied. Only then is it added to the size
            // table and drawn as a second diagram.
            bool isRS = DA.GetData(1, ref rsK);

            DA.GetData(2, ref plane);
            DA.GetData(3, ref size);

            DA.GetDataList(4, baseColors);

            // With no colours connected, five fixed HTML hex colours are used. One base colour is
            // expected per room-count group 0 to 4, so any list whose count differs from five
            // stops the solve with a warning.
            if (!baseColors.Any())
                baseColors = new List<string>
                {
                    "#D97446",
                    "#C4BB59",
                    "#2F9869",
                    "#1D4B4C",
                    "#262E34"
                }.Select(c => ColorTranslator.FromHtml(c)).ToList();

            else if (baseColors.Count != 5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Количество базовых цветов должно ровняться 5.");
                return;
            }

            DA.GetData(5, ref colorShift);
            DA.GetData(6, ref stitchMax);
            DA.GetData(7, ref bake);

            var sizeTypes = new Dictionary<int, HashSet<string>>();
            var allpt = new List<AptPercentage>();
            // Sizes are gathered from both mixes, so a size that appears in only one of them still
            // gets a slot in both diagrams.
            allpt.AddRange(rqK.AptPercentages);

            if (isRS)
                allpt.AddRange(rsK.AptPercentages);

            // Room counts are cast to int and only 0 through 4 are scanned. Apartments with any
            // other count get no size entry, but all five keys are still added, possibly with
            // empty sets.
            for (int i = 0; i <= 4; i++)
            {
                // For example, sizes M, XL, XS, M for one room count become the list XS, M, M, XL,
                // and the set holds XS, M, XL.
                var s = allpt.Where(a => (int) a.NumberOfRooms == i).Select(t => t.Size.Id).ToList();
                var sr = new List<string>();
                // Size ids are ordered XS first, XL last (with or without the leading "_"), others
                // in between in source order; the HashSet then keeps first-seen order here because
                // only adds are made, which removes duplicates.
                sr.AddRange(s.Where(xs => xs == "XS" || xs == "_XS"));
                sr.AddRange(s.Where(xs => xs != "XS" && xs != "XL" && xs != "_XS" && xs != "_XL"));
                sr.AddRange(s.Where(xs => xs == "XL" || xs == "_XL"));

                sizeTypes.Add(i, new HashSet<string>(sr));
            }

            var graph = new List<KvartirografiyaViz>();

            // The final flag is true only for the requested diagram. Both diagrams receive the
            // same plane, colours, size table, shift depth, gap limit and height.
            graph.Add(new KvartirografiyaViz(rqK, plane, baseColors, sizeTypes, colorShift, stitchMax, size, true));

            if (isRS)
                graph.Add(new KvartirografiyaViz(rsK, plane, baseColors, sizeTypes, colorShift, stitchMax, size,
                    false));

            // Every tree gets one branch per diagram, numbered by its index in graph.
            var gRectangles = new DataTree<Polyline>();
            var gColors = new DataTree<Color>();
            var gLegendPlanes = new DataTree<Plane>();
            var gLegendText = new DataTree<string>();
            var gLegendSizes = new DataTree<double>();
            var gLegendFonts = new DataTree<string>();
            var gLegendColors = new DataTree<Color>();

            for (var i = 0; i < graph.Count; i++)
            {
                // Rectangles and colours are flattened in the same marker order, so index j in one
                // list matches index j in the other. The bake step below depends on this.
                gRectangles.AddRange(graph[i].Markers.SelectMany(m => m.Rectangles).ToList(), new GH_Path(i));
                gColors.AddRange(graph[i].Markers.SelectMany(m => m.Colors).ToList(), new GH_Path(i));

                // Legend entries are ordered as primary, then area, then size. The five legend
                // trees are filled from this single list, so their items stay aligned by index.
                var legendList = new List<AptLegend>();
                legendList.AddRange(graph[i].PrimaryLegend);
                legendList.AddRange(graph[i].SecondaryLegendArea);
                legendList.AddRange(graph[i].SecondaryLegendSize);

                gLegendPlanes.AddRange(legendList.Select(p => p.Plane).ToList(), new GH_Path(i));
                gLegendText.AddRange(legendList.Select(p => p.Text).ToList(), new GH_Path(i));
                gLegendSizes.AddRange(legendList.Select(p => p.TextSize).ToList(), new GH_Path(i));
                gLegendFonts.AddRange(legendList.Select(p => p.TextFont).ToList(), new GH_Path(i));
                gLegendColors.AddRange(legendList.Select(p => p.Color).ToList(), new GH_Path(i));

                // Bake does nothing unless it is true. Tree output above has already happened for
                // this diagram either way.
                if (!bake) continue;

                var bufferObj = new List<Guid>();
                var bufferLegend = new List<Guid>();
                var bufferGeometryIds = new List<Guid>();

                foreach (var lc in legendList)
                {
                    var attributes = new ObjectAttributes
                    {
                        ObjectColor = lc.Color,
                        ColorSource = ObjectColorSource.ColorFromObject
                    };

                    // Each legend entry becomes non-bold, non-italic text, centred on its plane
                    // and coloured by its own object colour rather than by its layer.
                    var id = RhinoDoc.ActiveDoc.Objects.AddText(text:
                        lc.Text, plane: lc.Plane, height: lc.TextSize, fontName: lc.TextFont, bold: false,
                        italic: false, justification: TextJustification.MiddleCenter,
                        attributes: attributes);

                    bufferLegend.Add(id);
                }

                var rectangles = graph[i].Markers.SelectMany(m => m.Rectangles).ToList();
                var colors = graph[i].Markers.SelectMany(m => m.Colors).ToList();

                for (var j = 0; j < rectangles.Count; j++)
                {
                    // A polyline with more than three segments is baked as a mesh built from its
                    // boundary, flipped on vertex normals, face normals and face orientation.
                    // Shorter polylines are baked as plain polylines. In both cases the marker's
                    // colour is set on the object.
                    if (rectangles[j].SegmentCount > 3)
                    {
                        var aptMesh = Util.GetBaseBoundaryMesh(rectangles[j]);
                        aptMesh.Flip(true, true, true);

                        var attributes = new ObjectAttributes
                        {
                            ObjectColor = colors[j],
                            ColorSource = ObjectColorSource.ColorFromObject
                        };

                        var id = RhinoDoc.ActiveDoc.Objects.AddMesh(aptMesh, attributes);
                        bufferGeometryIds.Add(id);
                    }
                    else
                    {
                        var attributes = new ObjectAttributes
                        {
                            ObjectColor = colors[j],
                            ColorSource = ObjectColorSource.ColorFromObject
                        };

                        var id = RhinoDoc.ActiveDoc.Objects.AddPolyline(rectangles[j], attributes);
                        bufferGeometryIds.Add(id);
                    }
                }

                // Geometry ids come first and legend ids after them. One group is made per
                // diagram, so the whole diagram can be selected as one unit. If no objects were
                // added, the group and the redraw are skipped.
                var idList = new List<Guid>();
                idList.AddRange(bufferGeometryIds);
                idList.AddRange(bufferLegend);

                if (idList.Count <= 0)
                    continue;

                RhinoDoc.ActiveDoc.Groups.Add(idList);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            // The trees are set after the loop whether or not anything was baked, so Bake changes
            // only the Rhino document and never these outputs.
            DA.SetDataTree(0, gRectangles);
            DA.SetDataTree(1, gColors);
            DA.SetDataTree(2, gLegendPlanes);
            DA.SetDataTree(3, gLegendText);
            DA.SetDataTree(4, gLegendSizes);
            DA.SetDataTree(5, gLegendFonts);
            DA.SetDataTree(6, gLegendColors);
        }

        protected override Bitmap Icon
        {
            // The icon comes from the project's embedded resources.
            get { return Resources.diagram; }
        }

        public override Guid ComponentGuid
        {
            // This fixed id identifies the component in saved definitions.
            get { return new Guid("7036BC52-497A-4039-B7BD-468EC5BA050D"); }
        }
    }
}
