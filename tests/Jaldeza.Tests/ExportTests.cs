/*
 * Tests for the Jaldeza Grasshopper components: each test solves one component through the Gh
 * helpers with positional inputs, then checks its outputs, its runtime messages and the layers and
 * objects left in the Rhino document. The static helpers build planar curves, texts, YAML sheet
 * configurations and stamp folders that several tests share. Tests that look at layers or baked
 * objects call Gh.NewDoc first and query the document it returns. The R3dm alias brings in a
 * second set of Rhino types, used only to write a .3dm file for the Get Some From Rhino test.
 */
extern alias R3dm;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Jaldeza.Export;
using Jaldeza.Goo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using VelviNix;
using VelviNix.SheetConfigurator;
using Xunit;
using YamlDotNet.Serialization;
using R3 = R3dm::Rhino;

namespace Jaldeza.Tests
{
    /// <summary>
    /// Some tests touch static state (RhinoApp.RecordedScripts, the RhinoDoc.SelectObjects event),
    /// so they compare against a count taken before solving or unsubscribe in a finally block.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Closed rectangle at z = 0: five points, the last repeating the first, running from (x0,
        /// y0) to (x1, y0), (x1, y1) and (x0, y1).
        /// </summary>
        static PolylineCurve Rect(double x0, double y0, double x1, double y1) => new PolylineCurve(new[]
        {
            new Point3d(x0, y0, 0), new Point3d(x1, y0, 0), new Point3d(x1, y1, 0), new Point3d(x0, y1, 0), new Point3d(x0, y0, 0)
        });

        static LineCurve Line(double x0, double y0, double x1, double y1) => new LineCurve(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));

        /// <summary>
        /// The text plane is parallel to world XY with its origin at (x, y, 0).
        /// </summary>
        static Robotext Text(string text, double x, double y) =>
            new Robotext { TextObject = new TextEntity { PlainText = text, Plane = new Plane(new Point3d(x, y, 0), Vector3d.ZAxis) } };

        /// <summary>
        /// YamlDotNet fills a SheetConfiguration from the YAML text, and the wrapper lets it be
        /// passed as a component input.
        /// </summary>
        static GH_ObjectWrapper Sheet(string yaml) => new GH_ObjectWrapper(new Deserializer().Deserialize<SheetConfiguration>(yaml));

        /// <summary>
        /// The pattern index is read from the hatch's JSON form, so the test depends on that form
        /// having a "PatternIndex" property.
        /// </summary>
        static int PatternIndex(Hatch hatch) => (int)JObject.FromObject(hatch)["PatternIndex"];

        /// <summary>
        /// The -1 passed to FindByFullPath is the index it returns when no layer has that path.
        /// </summary>
        static Layer LayerAt(RhinoDoc doc, string fullPath) => doc.Layers.FindIndex(doc.Layers.FindByFullPath(fullPath, -1));

        /// <summary>
        /// Corner 0 of a bounding box is its minimum and corner 6 its maximum, so this checks the
        /// whole box with exact equality; expected z is 0 because every helper curve lies at z = 0.
        /// </summary>
        static void AssertBox(Curve curve, double x0, double y0, double x1, double y1)
        {
            var corners = curve.GetBoundingBox(true).GetCorners();
            Assert.Equal(new Point3d(x0, y0, 0), corners[0]);
            Assert.Equal(new Point3d(x1, y1, 0), corners[6]);
        }

        // ---- Create Attributes ----

        [Fact]
        public void CreateAttributesPacksNameLayerColourWeightAndUserText()
        {
            // Inputs in order: name, layer full path, colour, plot weight, user text keys, user
            // text values.
            var c = Gh.Solve<GhCreateAttributes>("Wall", "Plan::Walls", Color.Red, 0.35,
                new object[] { "mark", "zone" }, new object[] { "W1", "" });

            var a = Gh.Out1<ObjectAttributes>(c, 0);
            Assert.Equal("Wall", a.Name);
            Assert.Equal(Color.Red.ToArgb(), a.ObjectColor.ToArgb());
            // The layer and weight travel as reserved user strings on the attributes, not as a
            // layer index.
            Assert.Equal("Plan::Walls", a.GetUserString("<<LayerFullPath>>"));
            Assert.Equal(0.35, double.Parse(a.GetUserString("<<LayerPlotWeight>>")));
            Assert.Equal("W1", a.GetUserString("mark"));
            Assert.Null(a.GetUserString("zone")); // an empty value is not written
            Assert.Empty(Gh.Messages(c));
        }

        [Fact]
        public void CreateAttributesClampsNegativeWeightAndWarnsOnUnpairedKeys()
        {
            // Name, layer and colour are null, the weight is -2.5, and there are two keys but only
            // one value.
            var c = Gh.Solve<GhCreateAttributes>(null, null, null, -2.5, new object[] { "a", "b" }, new object[] { "x" });

            var a = Gh.Out1<ObjectAttributes>(c, 0);
            // The weight -2.5 is written as "-1".
            Assert.Equal("-1", a.GetUserString("<<LayerPlotWeight>>"));
            // With unequal key and value counts no user text is written at all, not even "a",
            // which has a value.
            Assert.Null(a.GetUserString("a"));
            Assert.Null(a.GetUserString("<<LayerFullPath>>"));
            // This is the only message: a warning that the numbers of keys and values must match.
            Assert.Equal(new[] { "Количество ключей и значений должно совпадать" }, Gh.Messages(c));
            Assert.False(new GH_Attributes((ObjectAttributes)null).Duplicate().IsValid); // an empty wrapper copies as empty
        }

        // ---- Robohatch, Robopic, Robotext ----

        [Fact]
        public void RobohatchHatchesEachOuterLoopWithItsHolesAndTagsThePattern()
        {
            Gh.NewDoc();
            // Inputs: a 10 x 10 square, a 2..4 square inside it, a separate 5 x 5 square at x =
            // 20, and an open line, then pattern name, scale and rotation; the open line gives no
            // hatch.
            var c = Gh.Solve<GhCreateRobohatch>(
                new object[] { Rect(0, 0, 10, 10), Rect(2, 2, 4, 4), Rect(20, 0, 25, 5), Line(0, 20, 5, 20) },
                "Grid", 2.0, 0.5);

            var hatches = Gh.Out(c, 0).Cast<Hatch>().ToList();
            Assert.Equal(2, hatches.Count);
            Assert.Single(hatches[0].Get3dCurves(false)); // the 2..4 square is a hole of the first
            // The square at x = 20 contains no other curve, so its hatch has no inner loops.
            Assert.Empty(hatches[1].Get3dCurves(false));
            Assert.All(hatches, h =>
            {
                Assert.Equal("Grid", h.GetUserString("PatternName"));
                Assert.Equal(0, PatternIndex(h)); // the name is only recorded, the index stays 0
                // Scale and rotation are copied unchanged; 0.5 is not converted, unlike the
                // degrees in a sheet configuration.
                Assert.Equal(2.0, h.PatternScale);
                Assert.Equal(0.5, h.PatternRotation);
            });
            var empty = new GH_Hatch((Hatch)null);
            Assert.False(empty.Duplicate().IsValid); // an empty wrapper copies as empty and previews nothing
            // The test only requires that drawing an empty hatch wrapper does not throw.
            empty.DrawViewportWires(new GH_PreviewWireArgs(new DisplayPipeline(), Color.Black));
        }

        [Fact]
        public void RobopicKeepsPathPlaneSizeAndFlagsWithDefaults()
        {
            var plane = new Plane(new Point3d(1, 2, 0), Vector3d.ZAxis);
            // Inputs: path, plane, width, height, as-mesh; the remaining inputs keep their
            // defaults.
            var c = Gh.Solve<GhCreateRobopic>("/tmp/pic.png", plane, 4.0, 3.0, true);

            var pic = Gh.Out1<Robopic>(c, 0);
            Assert.Equal("/tmp/pic.png", pic.PicPath);
            Assert.Equal(plane.Origin, pic.Plane.Origin);
            Assert.Equal(4.0, pic.Width);
            Assert.Equal(3.0, pic.Height);
            Assert.True(pic.AsMesh);
            Assert.True(pic.IsSelfIllum); // input default
            // The embedded flag defaults to false.
            Assert.False(pic.IsEmbeded);

            // An empty wrapper previews nothing and has no box.
            var empty = new GH_Robopic((Robopic)null);
            empty.DrawViewportWires(new GH_PreviewWireArgs(new DisplayPipeline(), Color.Black));
            // An empty wrapper gives an unset box even under a transform.
            Assert.Equal(BoundingBox.Unset.GetCorners(), empty.GetBoundingBox(Transform.Translation(new Vector3d(1, 0, 0))).GetCorners());
        }

        [Theory]
        [InlineData("", true, "Picture path is null or empty")]
        [InlineData("/tmp/pic.png", false, "Invalid plane")]
        public void RobopicNeedsAPathAndAValidPlane(string path, bool validPlane, string error)
        {
            // Only path and plane are supplied, so an empty path or an unset plane is the only
            // fault in each case.
            var c = Gh.Solve<GhCreateRobopic>(path, validPlane ? Plane.WorldXY : Plane.Unset);

            Assert.Empty(Gh.Out(c, 0));
            Assert.Equal(new[] { error }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void RobotextWrapsTextAndTakesStyleFromTheDocument()
        {
            var doc = Gh.NewDoc();
            // Inputs in order: id, text, plane, style name, dimension scale, bold, italic,
            // underline, horizontal and vertical alignment, text height and a final 5.
            var c = Gh.Solve<GhCreateRobotext>("t1", "aa bb cc", new Plane(new Point3d(5, 5, 0), Vector3d.ZAxis), "Default",
                2.0, true, false, true, "Center", "Middle", 3.0, 5);

            var rt = Gh.Out1<Robotext>(c, 0);
            var t = rt.TextObject;
            Assert.Equal("t1", rt.Id);
            // With these inputs "aa bb cc" comes out as "aa bb\ncc\n": broken into two lines, each
            // ending with a newline.
            Assert.Equal("aa bb\ncc\n", t.PlainText);
            Assert.Equal(new Point3d(5, 5, 0), t.Plane.Origin);
            // The style name is looked up in the document's DimStyles and stored by Id.
            Assert.Equal(doc.DimStyles.FindName("Default").Id, t.DimensionStyleId);
            Assert.Equal(2.0, t.DimensionScale);
            // Bold, italic and underline follow the three booleans true, false, true.
            Assert.True(t.IsAllBold() && !t.IsAllItalic() && t.IsAllUnderlined());
            Assert.Equal(TextHorizontalAlignment.Center, t.TextHorizontalAlignment);
            Assert.Equal(TextVerticalAlignment.Middle, t.TextVerticalAlignment);
            Assert.Equal(3.0, t.TextHeight);
        }

        [Theory]
        [InlineData("", "Plain text input is null or empty")]
        // the default style "Millimeter Architectural" is not in a new document
        [InlineData("text", "Solution exception:Annotation style not found")]
        public void RobotextNeedsTextAndAKnownStyle(string text, string error)
        {
            Gh.NewDoc();
            // No style name is given, so the component falls back to its default style.
            var c = Gh.Solve<GhCreateRobotext>(null, text, Plane.WorldXY);

            Assert.Empty(Gh.Out(c, 0));
            // The missing style is thrown while solving and reported with the "Solution
            // exception:" prefix, unlike the empty-text check.
            Assert.Equal(new[] { error }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
        }

        // ---- Simple Drawings, Drawings ----

        [Fact]
        public void SimpleDrawingsGivesGeometryWithLayeredAttributesPerShownPart()
        {
            var doc = Gh.NewDoc();
            // DrawingName becomes the root layer "plan". The room entry sets fill, boundary and
            // lines styles, with colours written as names or as "0, 0, 255". The corridor entry
            // hides fill and lines.
            var sheet = Sheet(@"
StampElements:
  DrawingName: plan
DrawingElements:
  - Id: room
    FillPatternName: Grid
    FillColor: Red
    PatternRotationDeg: 90
    PatternScale: 2
    BoundaryColor: 0, 0, 255
    BoundaryWeight: 0.5
    LinesColor: Green
    LinesWeight: 0.25
  - Id: corridor
    ShowFill: false
    ShowLines: false
");
            var room = new Element("room", Plane.WorldXY)
            {
                Boundary = new List<Curve> { Rect(0, 0, 4, 3) }, InnerCurves = new List<Curve> { Line(0, 1, 4, 1) },
                Robotexts = new List<Robotext> { Text("Room", 1, 1) }
            };
            var corridor = new Element("corridor", Plane.WorldXY)
            {
                Boundary = new List<Curve> { Rect(4, 0, 10, 2) }, InnerCurves = new List<Curve> { Line(4, 1, 10, 1) }
            };
            // The stair has no entry in DrawingElements.
            var stair = new Element("stair", Plane.WorldXY) { Boundary = new List<Curve> { Rect(10, 0, 12, 2) } };
            var c = Gh.Solve<GhCreateSimpleDrawings>(sheet, new object[] { new GH_Element(room), new GH_Element(corridor), new GH_Element(stair) });

            var geometry = Gh.Out(c, 0);
            // Output 1 runs parallel to output 0, so each attribute's layer path names the part
            // drawn at the same index.
            var layers = Gh.Out(c, 1).Cast<ObjectAttributes>().Select(a => doc.Layers.FindIndex(a.LayerIndex).FullPath).ToList();
            // The room gives Fill, Boundary, Lines and Text in that order. The corridor gives only
            // Boundary, its inner line being hidden. The unconfigured stair gives nothing.
            Assert.Equal(new[] { "plan::room::Fill", "plan::room::Boundary", "plan::room::Lines", "plan::room::Text", "plan::corridor::Boundary" }, layers);
            var hatch = Assert.IsType<Hatch>(geometry[0]);
            Assert.Equal(doc.HatchPatterns.FindName("Grid").Index, PatternIndex(hatch));
            // PatternRotationDeg 90 becomes π/2 radians, compared to 12 digits.
            Assert.Equal(Math.PI / 2, hatch.PatternRotation, 12);
            Assert.Equal(2.0, hatch.PatternScale);
            AssertBox((Curve)geometry[1], 0, 0, 4, 3);
            AssertBox((Curve)geometry[2], 0, 1, 4, 1);
            Assert.Equal("Room", ((Robotext)geometry[3]).TextObject.PlainText);
            AssertBox((Curve)geometry[4], 4, 0, 10, 2);
            // FillColor sets the Fill layer's colour, while BoundaryColor (0, 0, 255, which is
            // Blue) sets the Boundary layer's plot colour.
            Assert.Equal(Color.Red.ToArgb(), LayerAt(doc, "plan::room::Fill").Color.ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), LayerAt(doc, "plan::room::Boundary").PlotColor.ToArgb());
            Assert.Equal(0.5, LayerAt(doc, "plan::room::Boundary").PlotWeight);
            Assert.Equal(0.25, LayerAt(doc, "plan::room::Lines").PlotWeight);
            Assert.Empty(Gh.Messages(c));

            // Wired into Export (Geometry, Attributes), with a DWG path it can't export to, so the baked objects stay.
            var export = Gh.Solve<GhExportDwgPdf>(c.Params.Output[0].VolatileData.AllData(false).ToArray(),
                c.Params.Output[1].VolatileData.AllData(false).ToArray(), "/tmp/a\"b.dwg", null, null, null, true);
            Assert.Equal(new[] { "DWG Export failed" }, Gh.Messages(export, GH_RuntimeMessageLevel.Error));
            // The baked text is a plain TextEntity, and the layer colour set by Simple Drawings
            // survives baking.
            Assert.Equal("Room", doc.Objects.Select(o => o.Geometry).OfType<TextEntity>().Single().PlainText);
            Assert.Equal(Color.Red.ToArgb(), LayerAt(doc, "plan::room::Fill").Color.ToArgb());
        }

        [Fact]
        public void SimpleDrawingsNumbersTheDefaultNameKeepsTheFirstOfRepeatedIdsAndFallsBackToPatternZero()
        {
            var doc = Gh.NewDoc();
            // Without StampElements the drawing name defaults to a numbered "some_scheme1". The
            // two entries share the Id room, and only the first is used: its Fill and Boundary
            // show, and the second entry's ShowBoundary: false has no effect.
            var sheet = Sheet(@"
DrawingElements:
  - Id: room
    FillPatternName: NoSuchPattern
    ShowLines: false
    ShowText: false
  - Id: room
    FillPatternName: Grid
    ShowBoundary: false
");
            var room = new Element("room", Plane.WorldXY) { Boundary = new List<Curve> { Rect(0, 0, 4, 3) } };
            var c = Gh.Solve<GhCreateSimpleDrawings>(sheet, new object[] { new GH_Element(room) });

            var layers = Gh.Out(c, 1).Cast<ObjectAttributes>().Select(a => doc.Layers.FindIndex(a.LayerIndex).FullPath);
            Assert.Equal(new[] { "some_scheme1::room::Fill", "some_scheme1::room::Boundary" }, layers);
            // The unknown pattern name falls back to index 0, with the warning below.
            Assert.Equal(0, PatternIndex((Hatch)Gh.Out(c, 0)[0]));
            Assert.Equal(new[] { "Hatch pattern table is empty or some pattern does not exist. Solid pattern index will be used instead" },
                Gh.Messages(c));
        }

        /// <summary>
        /// Scale lists the candidate scales to try. SheetFormat names the stamp file A3_A_a.json in
        /// the stamp folder. The room shows only fill and boundary.
        /// </summary>
        const string DrawingSheet = @"
StampElements:
  DrawingName: plan
Scale: [1, 2]
SheetFormat: [A3_A_a]
DrawingElements:
  - Id: room
    ShowLines: false
    ShowText: false
";

        /// <summary>A stamp folder with A3_A_a.json: thick, thin and skipped lines and a drawing zone at (10, 20).</summary>
        static string StampFolder()
        {
            // A new folder per call keeps tests from sharing stamp files.
            var dir = Path.Combine(Path.GetTempPath(), "stamps-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // DefaultText carries a line that the drawings leave out. DrawingZone has no curves;
            // only its plane origin is used.
            var stamp = new List<Element>
            {
                new Element("ThickLines", Plane.WorldXY) { InnerCurves = new List<Curve> { Line(0, 0, 10, 0), Line(0, 0, 0, 10) } },
                new Element("ThinLines", Plane.WorldXY) { InnerCurves = new List<Curve> { Line(0, 5, 10, 5) } },
                new Element("DefaultText", Plane.WorldXY) { InnerCurves = new List<Curve> { Line(0, 9, 1, 9) } },
                new Element("DrawingZone", new Plane(new Point3d(10, 20, 0), Vector3d.ZAxis)),
            };
            // The stamp is stored as the JSON of a List<Element>.
            File.WriteAllText(Path.Combine(dir, "A3_A_a.json"), JsonConvert.SerializeObject(stamp));
            return dir;
        }

        /// <summary>
        /// The two texts carry the drawing's width and height as strings. The plane origin (100,
        /// 100) is the point other elements are moved from.
        /// </summary>
        static GH_Element BoundingRectangle(string width, string height) =>
            new GH_Element(new Element("drawingBoundingRectangle", new Plane(new Point3d(100, 100, 0), Vector3d.ZAxis))
            {
                Robotexts = new List<Robotext> { Text(width, 0, 0), Text(height, 0, 0) }
            });

        [Fact]
        public void DrawingsScaleTheFittingStampAndMoveElementsIntoItsDrawingZone()
        {
            var doc = Gh.NewDoc();
            var room = new GH_Element(new Element("room", new Plane(new Point3d(100, 100, 0), Vector3d.ZAxis))
            {
                Boundary = new List<Curve> { Rect(100, 100, 110, 105) }
            });
            // 500 x 300 does not fit A3_A_a (385 x 222) at scale 1, it does at scale 2
            var c = Gh.Solve<GhCreateDrawings>(Sheet(DrawingSheet), new object[] { BoundingRectangle("500", "300"), room }, StampFolder());

            var geometry = Gh.Out(c, 0);
            var attributes = Gh.Out(c, 1).Cast<ObjectAttributes>().ToList();
            // Five items: two thick lines, one thin line, the room hatch and boundary. The
            // bounding rectangle, DefaultText and DrawingZone draw nothing.
            Assert.Equal(5, geometry.Count);
            Assert.Equal(geometry.Count, attributes.Count);
            // Stamp curves are scaled by 2, so 0..10 becomes 0..20 and the thin line at y = 5
            // moves to y = 10.
            AssertBox((Curve)geometry[0], 0, 0, 20, 0);
            AssertBox((Curve)geometry[1], 0, 0, 0, 20);
            AssertBox((Curve)geometry[2], 0, 10, 20, 10);
            Assert.IsType<Hatch>(geometry[3]);
            // The zone origin (10, 20) scaled by 2 is (20, 40), so the room moves by (-80, -60): x
            // 100..110 becomes 20..30 and y 100..105 becomes 40..45.
            AssertBox((Curve)geometry[4], 20, 40, 30, 45); // moved by (20, 40) - (100, 100)
            Assert.Equal(new[] { "plan::StampElements::ThickLines", "plan::StampElements::ThickLines", "plan::StampElements::ThinLines",
                "plan::room::Fill", "plan::room::Boundary" }, attributes.Select(a => doc.Layers.FindIndex(a.LayerIndex).FullPath));
            // Stamp layers sit under "plan::StampElements" with plot weights 0.40 for thick and
            // 0.18 for thin lines.
            Assert.Equal(0.40, LayerAt(doc, "plan::StampElements::ThickLines").PlotWeight);
            Assert.Equal(0.18, LayerAt(doc, "plan::StampElements::ThinLines").PlotWeight);
            // Output 3 holds the moved elements; the bounding rectangle is not among them.
            var moved = Assert.IsType<Element>(Assert.Single(Gh.Out(c, 3)));
            Assert.Equal(new Point3d(20, 40, 0), moved.Plane.Origin);
        }

        [Theory]
        [InlineData(false, true, "Elements don't contain a drawing bounding rectangle")]
        [InlineData(true, false, "Stamp directory doesn't contain choosen stamp \"A3_A_a.json\"")]
        public void DrawingsNeedABoundingRectangleAndTheChosenStampFile(bool withRectangle, bool withStamp, string warning)
        {
            Gh.NewDoc();
            var room = new GH_Element(new Element("room", Plane.WorldXY) { Boundary = new List<Curve> { Rect(0, 0, 1, 1) } });
            var elements = withRectangle ? new object[] { BoundingRectangle("100", "100"), room } : new object[] { room };
            // Without a stamp, the folder is a new empty directory, so the chosen file is missing.
            var folder = withStamp ? StampFolder() : Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "stamps-" + Guid.NewGuid().ToString("N"))).FullName;
            var c = Gh.Solve<GhCreateDrawings>(Sheet(DrawingSheet), elements, folder);

            // Either fault leaves the geometry output empty and gives a single warning.
            Assert.Empty(Gh.Out(c, 0));
            Assert.Equal(new[] { warning }, Gh.Messages(c));
        }

        // ---- Export DWG and PDF ----

        static GH_Attributes WallAttributes() => (GH_Attributes)Gh.Solve<GhCreateAttributes>(null, "Export::Walls", Color.Red, 0.5)
            .Params.Output[0].VolatileData.AllData(true).Single();

        /// <summary>
        /// A DWG path gets the long option tail, while an AI path (here in capitals) gets the
        /// scheme tail.
        /// </summary>
        [Theory]
        [InlineData("plan.dwg", "\" PreserveUnits=Yes AIScale=1 Unit=mm RhinoScale=10000 ViewportBoundary=No Color=RGB HatchesAsSolidFills=Yes OrderLayers=Yes Enter")]
        [InlineData("plan.AI", "\" Scheme \"2007 Natural\" Enter")]
        public void ExportBakesSelectsExportsAndDeletesWhatItBaked(string file, string commandTail)
        {
            var doc = Gh.NewDoc();
            var path = Path.Combine(Path.GetTempPath(), file);
            // One hatch from a 2 x 2 square, using pattern 0, rotation 0, scale 1 and tolerance
            // 0.01.
            var hatch = Hatch.Create(new[] { Rect(0, 0, 2, 2) }, 0, 0, 1, 0.01)[0];
            // Nine inputs covering each accepted wrapper: curve, hatch, hatch inside an object
            // wrapper, Robotext, Robopic, line, rectangle, circle and arc.
            var geometry = new object[]
            {
                new GH_Curve(Rect(0, 0, 1, 1)), new GH_Hatch(hatch), new GH_ObjectWrapper(hatch.Duplicate()),
                new GH_Robotext(Text("Wall", 0, 0)), new GH_Robopic(new Robopic("/tmp/pic.png", Plane.WorldXY, 4, 3, false, true, false)),
                new GH_Line(new Line { From = Point3d.Origin, To = new Point3d(3, 0, 0) }), new GH_Rectangle(new Rectangle3d(Plane.WorldXY, 2, 1)),
                new GH_Circle(new Circle(Plane.WorldXY, 1)), new GH_Arc(new Arc(Plane.WorldXY, 1, Math.PI))
            };
            int selectedAtExport = 0;
            // The handler records how many objects are selected when selection happens, which is
            // before the objects are deleted.
            EventHandler<RhinoObjectSelectionEventArgs> onSelect = (s, e) => selectedAtExport = doc.Objects.GetSelectedObjects(false, false).Count();
            RhinoDoc.SelectObjects += onSelect;
            GhExportDwgPdf c;
            // The event is static, so the handler is removed even if solving throws.
            try { c = Gh.Solve<GhExportDwgPdf>(geometry, WallAttributes(), path, null, null, null, true); }
            finally { RhinoDoc.SelectObjects -= onSelect; }

            Assert.True(Gh.Out1<bool>(c, 0));
            // The path is written in quotes straight after "-Export", followed by the format's
            // options.
            Assert.Equal("-Export \"" + path + commandTail, RhinoApp.RecordedScripts.Last());
            Assert.Equal(9, selectedAtExport); // one attribute serves every item
            Assert.Empty(Gh.Messages(c, GH_RuntimeMessageLevel.Error));
            // After a successful export the baked objects are gone, but the layer keeps its colour
            // and plot weight.
            Assert.Empty(doc.Objects);
            var layer = LayerAt(doc, "Export::Walls");
            Assert.Equal(Color.Red.ToArgb(), layer.Color.ToArgb());
            Assert.Equal(0.5, layer.PlotWeight);
        }

        [Fact]
        public void FailedDwgExportReportsAndLeavesTheBakedObjects()
        {
            var doc = Gh.NewDoc();
            // Counting scripts first shows that no export command is recorded when the path is
            // rejected.
            int scripts = RhinoApp.RecordedScripts.Count;
            // A number and a wrapped string are not drawable, so only the curve is baked.
            var c = Gh.Solve<GhExportDwgPdf>(new object[] { new GH_Curve(Rect(0, 0, 1, 1)), new GH_Number(1), new GH_ObjectWrapper("x") },
                WallAttributes(), "/tmp/a\"b.dwg", null, null, null, true);

            Assert.False(Gh.Out1<bool>(c, 0));
            // Errors come in input order, followed by the export failure.
            Assert.Equal(new[] { "Unsupported stuff as geometry", "Unsupported stuff in ObjectWraper", "DWG Export failed" },
                Gh.Messages(c, GH_RuntimeMessageLevel.Error));
            Assert.Equal(scripts, RhinoApp.RecordedScripts.Count);
            var baked = Assert.Single(doc.Objects);
            Assert.Equal(doc.Layers.FindByFullPath("Export::Walls", -1), baked.Attributes.LayerIndex);
        }

        [Fact]
        public void PdfPathNeedsALayoutSizeEvenWithExportOff()
        {
            var doc = Gh.NewDoc();
            // Inputs: geometry, attributes, no DWG path, a PDF path, width 420, height 0 and
            // export off.
            var c = Gh.Solve<GhExportDwgPdf>(new GH_Curve(Rect(0, 0, 1, 1)), WallAttributes(), null, "/tmp/plan.pdf", 420, 0, false);

            Assert.Empty(Gh.Out(c, 0));
            // The single error says that both PDF sheet width and height must be above zero;
            // nothing is baked before this check.
            Assert.Equal(new[] { "Для экспорта PDF ширина и высота листа должны быть больше 0" }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
            Assert.Empty(doc.Objects);
        }

        // ---- Get Some From Rhino ----

        [Fact]
        public void GetSomeFromRhinoReadsGeometryUserTextPerObjectAndDrawsItsTexts()
        {
            var path = Path.Combine(Path.GetTempPath(), "some-" + Guid.NewGuid().ToString("N") + ".3dm");
            using (var file = new R3.FileIO.File3dm())
            {
                var marked = new R3.DocObjects.ObjectAttributes();
                marked.SetUserString("mark", "W1");
                marked.SetUserString("zone", "A");
                // Only the polyline carries user text; the line has none.
                file.Objects.AddPolyline(new[] { new R3.Geometry.Point3d(0, 0, 0), new R3.Geometry.Point3d(4, 0, 0), new R3.Geometry.Point3d(4, 3, 0) }, marked);
                file.Objects.AddLine(new R3.Geometry.Point3d(0, 0, 0), new R3.Geometry.Point3d(0, 5, 0));
                file.Objects.AddText("Hello", new R3.Geometry.Plane(new R3.Geometry.Point3d(1, 2, 0), R3.Geometry.Vector3d.ZAxis), 2.5, "Arial", false, false);
                // The file is written as version 7, and the test stops if writing fails.
                Assert.True(file.Write(path, 7));
            }

            var c = Gh.Solve<GhGetSomeFromRhino>(path);

            var keys = c.Params.Output[0].VolatileData;
            // Each object in the file gets its own branch, in the order the objects were added.
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{0;2}" }, keys.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { "mark", "zone" }, keys.get_Branch(0).Cast<IGH_Goo>().Select(Gh.Unwrap));
            // Keys (output 0) and values (output 1) line up item by item within a branch.
            Assert.Equal(new[] { "W1", "A" }, c.Params.Output[1].VolatileData.get_Branch(0).Cast<IGH_Goo>().Select(Gh.Unwrap));
            // An object without user text still gets a branch, holding a single null.
            Assert.Null(Assert.Single(keys.get_Branch(1).Cast<object>()));
            var geometry = Gh.Out(c, 2);
            Assert.Equal(3, geometry.Count);
            AssertBox((Curve)geometry[0], 0, 0, 4, 3);
            // The text comes back as a TextEntity in third place.
            var text = Assert.IsType<TextEntity>(geometry[2]);
            Assert.Equal("Hello", text.PlainText);

            var pipeline = new DisplayPipeline();
            c.DrawViewportWires(new GH_PreviewArgs(pipeline, Color.Black));
            // Drawing the wires makes exactly one DrawAnnotation call, for the file's text.
            var drawn = Assert.Single(pipeline.RecordedCalls, call => call.Item1 == "DrawAnnotation");
            Assert.Same(text, drawn.Item2[0]);
            // The annotation is drawn with the preview colour passed in the args.
            Assert.Equal(Color.Black, drawn.Item2[1]);
        }
    }
}
