/*
 * Drives the Construct components end to end through the Gh helper: each test makes a fresh
 * RhinoDoc, adds blocks, curves or sections, solves a component with raw inputs and checks its
 * outputs, runtime messages and what ended up in the document. Facade tests chain components,
 * feeding the pattern's output into the layout and the layout's output into the bake, and the bake
 * can import missing blocks from a 3dm file written through the R3dm-aliased library. Components
 * read whichever document Gh.NewDoc made active last, so calling NewDoc again switches every later
 * solve to an empty document. The HBlock, level code and level generator tests build their
 * sections and containers by hand and check sizes, levels, window counts and the code strings
 * produced.
 */
extern alias R3dm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Jaldeza.Construct;
using Jaldeza.Goo;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Facades;
using VelviNix.HBlockConfigurator;
using VelviNix.Kvartirografiya;
using Xunit;
using R3 = R3dm::Rhino;

namespace Jaldeza.Tests
{
    /// <summary>The Construct components that read the document's blocks and objects, or build levels and level codes.</summary>
    public class ConstructDocTests
    {
        /// <summary>
        /// Takes the first item of output 0 exactly as stored, nulls included, so it can be wired
        /// into the next component's input without unwrapping.
        /// </summary>
        static object RawOut(GH_Component c) => c.Params.Output[0].VolatileData.AllData(false).First();

        // A facade block as modelled: width along X centred on the origin, height up Z.
        static Curve Elevation(double width, double height) => new Polyline(new[]
        {
            new Point3d(-width / 2, 0, 0), new Point3d(width / 2, 0, 0), new Point3d(width / 2, 0, height), new Point3d(-width / 2, 0, height), new Point3d(-width / 2, 0, 0)
        }).ToNurbsCurve();

        /// <summary>
        /// Gives each test a fresh active document holding one window block, 1200 wide and 3000
        /// high.
        /// </summary>
        static RhinoDoc NewDocWithWindowBlock()
        {
            var doc = Gh.NewDoc();
            // The glass geometry sits on this layer so that a bake asked to replace the Glass
            // layer has something to move (see LayerOf below).
            var glass = doc.Layers.Add("Glass", System.Drawing.Color.Blue);
            doc.InstanceDefinitions.Add("Win_1200x3000_A", "", "", "", Point3d.Origin, new[] { Elevation(1200, 3000) }, new[] { new ObjectAttributes { LayerIndex = glass } });
            return doc;
        }

        /// <summary>
        /// Builds the single-row pattern that Layout feeds into the facade layout component.
        /// </summary>
        static GH_Component Pattern(string row) => Gh.Solve<GhConstructFacadePattern>("T1", new object[] { row }, null, "Regular1");

        // Piers at both ends, windows repeated between them, on every floor.
        static GH_Component Layout(GH_Properties filePaths, params object[] floorHeights) =>
            Gh.Solve<GhConstructFacadeLayout>("FL1", RawOut(Pattern("0;Pier-;Win;-Pier")), filePaths, null, 6000.0, floorHeights);

        /// <summary>
        /// The window block comes from NewDocWithWindowBlock; the pier block is added here, so no
        /// file path is needed.
        /// </summary>
        [Fact]
        public void FacadeLayoutResolvesPatternNamesToDocumentBlocksAndPlacesThem()
        {
            var doc = NewDocWithWindowBlock();
            doc.InstanceDefinitions.Add("Pier_600x3000_B", "", "", "", Point3d.Origin, new[] { Elevation(600, 3000) }, null);

            // Two floor heights give two floors of six blocks each.
            var blocks = Gh.Out1<FacadeLayoutRhino>(Layout(null, 3000.0, 3300.0), 0).RhinoBlocks;

            // 600 + 4 x 1200 + 600 fills 6000 exactly; the default plane stands on world XZ.
            var xs = new[] { 300.0, 1200, 2400, 3600, 4800, 5700 };
            // Origins are block centres: the first pier at 600 / 2 = 300, windows at 600 + 600 =
            // 1200 and then every 1200, and the last pier at 6000 - 300 = 5700; the second floor
            // starts at the first floor's height, 3000.
            Assert.Equal(xs.Select(x => new Point3d(x, 0, 0)).Concat(xs.Select(x => new Point3d(x, 0, 3000))), blocks.Select(b => b.Plane.Origin));
            Assert.Equal(new[] { "Pier_600x3000_B", "Win_1200x3000_A" }, blocks.Take(2).Select(b => b.BlockFullName));
            Assert.Equal((1200.0, 3000.0, ""), (blocks[1].FacadeBlock.Width, blocks[1].FacadeBlock.Height, blocks[1].FacadeBlock.FilePath));
            // The 3000 floor keeps the 3000 high blocks at scale 1, while the 3300 floor stretches
            // them 3300 / 3000 = 1.1; rounding to six places absorbs floating-point error in that
            // quotient.
            Assert.Equal(new[] { 1.0, 1.1 }, blocks.Select(b => Math.Round(b.FacadeBlock.YScale, 6)).Distinct());
            // The widths add up to exactly 6000, so nothing is stretched along the facade.
            Assert.All(blocks, b => Assert.Equal(1, b.FacadeBlock.XScale));
            Assert.All(blocks, b => Assert.Equal(Vector3d.ZAxis, b.Plane.ZAxis));

            // Properties connected but empty, so its value is null: the document's blocks are used.
            Assert.Equal(6, Gh.Out1<FacadeLayoutRhino>(Layout(new GH_Properties(new Dictionary<string, string>()), 3000.0), 0).RhinoBlocks.Count);

            // A layout without blocks previews nothing.
            var noBlocks = new FacadeLayoutRhino(new FacadeLayout("FL2", null, 6000, new List<double>(), null), Plane.WorldZX, new HashSet<string>());
            // The pipeline records every draw call, so an empty record proves that nothing was
            // drawn.
            var pipeline = new Rhino.Display.DisplayPipeline();
            ((IGH_PreviewData)Gh.Internal("GH_FacadeLayoutRhino", noBlocks)).DrawViewportWires(new GH_PreviewWireArgs(pipeline, System.Drawing.Color.Black));
            Assert.Empty(pipeline.RecordedCalls);

            // No document block matches Door, so the layout outputs nothing and reports one error.
            var missing = Gh.Solve<GhConstructFacadeLayout>("FL1", RawOut(Pattern("0;Door-;Win")), null, null, 6000.0, new object[] { 3000.0 });
            Assert.Empty(Gh.Out(missing, 0));
            Assert.Equal(new[] { "Не найден блок Door" }, Gh.Messages(missing, GH_RuntimeMessageLevel.Error));
        }

        /// <summary>
        /// Writes a pier definition on a Stone layer into a temporary 3dm file; the GUID keeps the
        /// name unique between runs, and the caller deletes the file.
        /// </summary>
        static string WritePierFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "piers-" + Guid.NewGuid().ToString("N") + ".3dm");
            using (var file = new R3.FileIO.File3dm())
            {
                file.AllLayers.AddLayer("Stone", System.Drawing.Color.Gray);
                var outline = new R3.Geometry.Polyline(new[]
                {
                    new R3.Geometry.Point3d(-300, 0, 0), new R3.Geometry.Point3d(300, 0, 0), new R3.Geometry.Point3d(300, 0, 3000), new R3.Geometry.Point3d(-300, 0, 0)
                }).ToNurbsCurve();
                // Stone is the only layer added to the file, so it has index 0.
                var onStone = new R3.DocObjects.ObjectAttributes { LayerIndex = 0 };
                file.AllInstanceDefinitions.Add("Pier_600x3000_B", "", R3.Geometry.Point3d.Origin, new[] { outline }, new[] { onStone });
                // The write must succeed here, or the bake would fail for an unrelated reason.
                Assert.True(file.Write(path, 7));
            }
            return path;
        }

        /// <summary>
        /// The document holds only the window block, so the pier must be imported from the file.
        /// </summary>
        [Fact]
        public void BakeFacadeBlocksImportsMissingBlocksPlacesInstancesAndReplacesTheLastBake()
        {
            var doc = NewDocWithWindowBlock();
            var path = WritePierFile();
            // Properties map a block name to the file it can be imported from, and the layout
            // carries that path on each block.
            var layout = Layout(new GH_Properties(new Dictionary<string, string> { { "Pier_600x3000_B", path } }), 3000.0, 3300.0);
            Assert.Equal(path, Gh.Out1<FacadeLayoutRhino>(layout, 0).RhinoBlocks[0].FacadeBlock.FilePath);

            // Arguments: the layout, bake name F1, layers to replace, their replacements, and true
            // to run the bake.
            var bake = Gh.Solve<GhBakeFacadeBlocks>(RawOut(layout), "F1", new object[] { "Glass" }, new object[] { "Glass_F1" }, true);

            // Six blocks on each of two floors give 12 placements.
            Assert.Equal(12, Gh.Out(bake, 0).Count(r => ((string)r).StartsWith("Succesfully placed")));
            Assert.NotNull(doc.InstanceDefinitions.Find("Pier_600x3000_B"));
            var placed = doc.Objects.OfType<InstanceObject>().ToList();
            Assert.Equal(12, placed.Count);
            // Every instance is tagged with the bake name, which is how the second bake with the
            // same name finds and replaces these objects.
            Assert.All(placed, o => Assert.Equal("F1", o.Attributes.GetUserString("BakeName")));
            string LayerOf(string block) => string.Join(",", placed.Where(o => o.InstanceDefinition.Name == block).Select(o => doc.Layers[o.Attributes.LayerIndex].FullPath).Distinct());
            Assert.Equal("Glass_F1", LayerOf("Win_1200x3000_A"));
            // The imported block's layers are nested under a parent named after the file.
            Assert.Equal(Path.GetFileNameWithoutExtension(path) + "::Stone", LayerOf("Pier_600x3000_B"));
            // The second-floor window: moved to x 1200, z 3000 and stretched 1.1 times upwards from there.
            var window = placed[7];
            var top = new Point3d(0, 0, 1000);
            top.Transform(window.InstanceXform);
            // Worked: block point (0, 0, 1000) is stretched 1.1 in Z to 1100, then moved to the
            // floor origin (1200, 0, 3000), giving (1200, 0, 4100).
            Assert.Equal(new Point3d(1200, 0, 4100), top);
            Assert.Equal(1, doc.Groups.Count);

            // Baking again as F1 leaves the count at 12, so the earlier instances are removed
            // rather than added to.
            Gh.Solve<GhBakeFacadeBlocks>(RawOut(layout), "F1", null, null, true);
            Assert.Equal(12, doc.Objects.Count());

            // A block the file does not hold is warned about; the windows are placed all the same.
            doc = NewDocWithWindowBlock();
            // The file holds Pier_600x3000_B but not _C, so the import fails.
            layout = Layout(new GH_Properties(new Dictionary<string, string> { { "Pier_600x3000_C", path } }), 3000.0);
            bake = Gh.Solve<GhBakeFacadeBlocks>(RawOut(layout), "F1", null, null, true);
            Assert.Equal(new[] { $"Не удалось импортировать блок Pier_600x3000_C из файла {path}." }, Gh.Messages(bake));
            // Both pier slots of the single floor fail, but the four windows still go in.
            Assert.Equal(2, Gh.Out(bake, 0).Count(r => ((string)r).StartsWith("Error")));
            Assert.Equal(4, doc.Objects.Count());
            // Removes the temporary file written by WritePierFile.
            File.Delete(path);
        }

        /// <summary>
        /// Each refusal leaves the active document empty.
        /// </summary>
        [Fact]
        public void BakeFacadeBlocksLeavesTheDocumentAloneUntilItCanBake()
        {
            var doc = NewDocWithWindowBlock();
            doc.InstanceDefinitions.Add("Pier_600x3000_B", "", "", "", Point3d.Origin, new[] { Elevation(600, 3000) }, null);
            var layout = RawOut(Layout(null, 3000.0));

            // A false run flag produces no output at all.
            Assert.Empty(Gh.Out(Gh.Solve<GhBakeFacadeBlocks>(layout, "F1", null, null, false), 0));
            // One layer to replace against none to replace it with is refused before anything is
            // baked.
            var uneven = Gh.Solve<GhBakeFacadeBlocks>(layout, "F1", new object[] { "Glass" }, null, true);
            Assert.Equal(new[] { "Количество существующих слоев и слоев для замены, должно совпадать." }, Gh.Messages(uneven));
            Assert.Empty(doc.Objects);

            // Another document, without the blocks and with no file to take them from.
            Gh.NewDoc();
            // The layout still names the pier, but this document has no such block and no file is
            // mapped to it.
            var noFile = Gh.Solve<GhBakeFacadeBlocks>(layout, "F1", null, null, true);
            Assert.Equal(new[] { "Не найден блок Pier_600x3000_B. Отсутсвует путь к файлу." }, Gh.Messages(noFile, GH_RuntimeMessageLevel.Error));
            Assert.Empty(RhinoDoc.ActiveDoc.Objects);
        }

        /// <summary>
        /// No sign-in session exists in the tests, so the component stops at the check.
        /// </summary>
        [Fact]
        public void HblockFromCurveRefusesWithoutSignIn()
        {
            Gh.NewDoc();
            var id = RhinoDoc.ActiveDoc.Objects.AddCurve(ConstructTests.Rect(30000, 15000), null);

            // The curve is passed by its id as text, along with the floor height and the wrapped
            // configuration.
            var c = Gh.Solve<GhConstructHblockFromCurve>(new object[] { id.ToString() }, 3000.0, new GH_ObjectWrapper(new HBlockConfiguration()));

            Assert.Empty(Gh.Out(c, 0));
            Assert.Equal(new[] { "пользователь не авторизован" }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
        }

        // Behind the sign-in check: the curve is found by its id in the document and handed to the
        // HBlock constructor with its user strings and the section configuration, as the component does.
        [Fact]
        public void HBlockFromADocumentCurveTakesTypeSizeWindowsAndLevelsFromItsUserStrings()
        {
            // The user string asks for 5 floors against 9 in both the argument and the
            // configuration; the 5 wins (see TotalFloors below).
            var doc = Gh.NewDoc();
            var attributes = new ObjectAttributes();
            attributes.SetUserString("TotalFloors", "5");
            attributes.SetUserString("typeFirstfloor", "Retail");
            var id = doc.Objects.AddCurve(ConstructTests.Rect(30000, 15000), attributes);
            var config = new HBlockConfiguration
            {
                HBlockConfig = new Dictionary<HBlockType, HBlockTypeSettings>
                {
                    { HBlockType.Regular, new HBlockTypeSettings { Properties = new Dictionary<string, string> { { "TypicalFloorHeight", "3000" }, { "FirstFloorHeight", "4500" }, { "TechnicalFloorHeight", "2000" }, { "TotalFloors", "9" } } } },
                },
            };

            // Parsing the id back from text mirrors the component, which receives ids as strings.
            var found = doc.Objects.Find(new Guid(id.ToString()));
            var hb = new HBlock("tempId", (Curve)found.Geometry, found.Attributes.GetUserStrings(), 9, 3000, config, new Plane(), false);

            // 15 m wide is under 16 m: a regular section, ten 3 m steps long, its plane at the
            // corner the long bottom side ends in.
            Assert.Equal(HBlockType.Regular, hb.HBlockType);
            // 30000 long in 3000 steps gives size 10.
            Assert.Equal("10", hb.Size);
            Assert.Equal(Plane.WorldXY.Origin, hb.Plane.Origin);
            Assert.Equal(new Vector3d(1, 0, 0), hb.Plane.XAxis);
            // Two windows on each end, one a step on each long side.
            Assert.Equal(2 + 10 + 2 + 10, hb.Windows.Count);
            // The curve's TotalFloors user string overrides both the 9 passed in and the
            // configured 9.
            Assert.Equal(5, hb.TotalFloors);
            // Worked: Retail at 0 is 4500 high, then four residential floors of 3000 start at
            // 4500, 7500, 10500 and 13500, and the technical floor sits on top at 4500 + 4 × 3000
            // = 16500.
            Assert.Equal(new[] { "Retail 0 4500", "Residential 4500 3000", "Residential 7500 3000", "Residential 10500 3000", "Residential 13500 3000", "Technical 16500 2000" },
                hb.Levels.Select(l => $"{l.LvlType} {l.Plane.Origin.Z} {l.Height}"));

            // A block instance: its definition's outline moved by the instance transform, and the
            // section plane is the block's own.
            var index = doc.InstanceDefinitions.Add("HB", "", "", "", Point3d.Origin, new[] { ConstructTests.Rect(30000, 15000) }, new[] { attributes });
            // Moves the block to x 50000 and turns it a quarter turn, so its X axis becomes world
            // Y.
            var xform = Transform.PlaneToPlane(Plane.WorldXY, new Plane(new Point3d(50000, 0, 0), new Vector3d(0, 1, 0), new Vector3d(-1, 0, 0)));
            var instance = (InstanceObject)doc.Objects.Find(doc.Objects.AddInstanceObject(index, xform, null));
            // The definition's curve is duplicated before transforming, so the definition's own
            // geometry stays where it is.
            var outline = (Curve)instance.InstanceDefinition.GetObjects()[0].Geometry.Duplicate();
            outline.Transform(instance.InstanceXform);
            // Plane is a value type, so transforming this copy leaves Plane.WorldXY untouched.
            var blockPlane = Plane.WorldXY;
            blockPlane.Transform(instance.InstanceXform);

            // With the last argument true the section takes blockPlane as its plane instead of
            // deriving one from the outline.
            var rotated = new HBlock("tempId", outline, instance.InstanceDefinition.GetObjects()[0].Attributes.GetUserStrings(), 9, 3000, config, blockPlane, true);

            Assert.Equal((new Point3d(50000, 0, 0), new Vector3d(0, 1, 0)), (rotated.Plane.Origin, rotated.Plane.XAxis));
            // Turning the block changes only the plane: type, size, the 24 windows and the 6
            // levels match the unplaced section.
            Assert.Equal((HBlockType.Regular, "10", 24, 6), (rotated.HBlockType, rotated.Size, rotated.Windows.Count, rotated.Levels.Count));

            // No user strings and no block properties: the levels come from the type configuration.
            var bare = new HBlock("tempId", Plane.WorldXY, ConstructTests.Rect(30000, 15000), 5) { HBlockType = HBlockType.Regular };
            HBlockConstructUtilities.GenerateLevels(bare, null, config);
            // Nine floors plus the technical floor make ten levels.
            Assert.Equal((9, 10), (bare.TotalFloors, bare.Levels.Count));
        }

        /// <summary>
        /// 12000 long is four 3000 steps; every window passes insolation unless a test marks it
        /// otherwise.
        /// </summary>
        static HBlock Section(string id, int windows) => new HBlock(id, Plane.WorldXY, ConstructTests.Rect(12000, 15000), 10)
        {
            HBlockType = HBlockType.Regular, Size = "4",
            Windows = Enumerable.Range(0, windows).Select(i => new Window(Plane.WorldXY) { Insol = InsolationCheck.OK }).ToList(),
        };

        // A 4-step section round its 12 windows: a 1-room flat at each end, a 2-step LLU at the top
        // and two bottom steps between, either one 1-room flat or two studios. CR_0104 never fits.
        static readonly object[] Codes = { "CL_0101", "CR_0101", "CR_0104", "MD_0002", "MD_0001", "LLU_0200" };

        /// <summary>
        /// Inputs: the sections, LLU steps, typology percentages and the candidate codes.
        /// </summary>
        [Fact]
        public void GenerateLevelCodeChoosesTheFlatsClosestToTheTypologyForEverySection()
        {
            // H2 has no windows, so only H1 and H3 can be coded.
            var c = Gh.Solve<GhGenerateLevelCode>(new object[] { new GH_HBlock(Section("H1", 12)), new GH_HBlock(Section("H2", 0)), new GH_HBlock(Section("H3", 12)) },
                new object[] { 2 }, new object[] { 50, 50, 0, 0, 0 }, Codes);

            // Output 0 is a tree with one branch per section.
            var tree = c.Params.Output[0].VolatileData;
            // The section with no windows keeps its empty branch, so branch i is section i.
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{0;2}" }, tree.Paths.Select(p => p.ToString()));
            // The code string is the type and size, then each flat's count and code in order round
            // the section.
            Assert.Equal(new[] { "Regular_4:1CL_0101,1LLU_0200,1CR_0101,0MD_0001,0MD_0001" }, tree.get_Branch(0).Cast<IGH_Goo>().Select(Gh.Unwrap));
            // H3 is identical to H1 and gets a code; H2's branch stays empty.
            Assert.Equal(new[] { 0, 1 }, new[] { tree.get_Branch(1).Count, tree.get_Branch(2).Count });
            // Output 1 repeats the typology as strings.
            Assert.Equal(new object[] { "50", "50", "0", "0", "0" }, Gh.Out(c, 1));
            // H2 is reported but does not stop the other sections.
            Assert.Equal(new[] { "Hblock H2 = null или в нем нет окон" }, Gh.Messages(c));

            // A 4x4 tower round 16 windows: the bottom-right flat has right windows 10-11 and bottom 12-13, only 10 sunny; 14 is dark too.
            // A 5x6 corner round 18: the right flat has top 9, side 10-11 and bottom 12-14, all dark; 15 is the bottom-left flat's.
            var tower = Section("T", 16);
            (tower.HBlockType, tower.Size) = (HBlockType.Tower, "4x4T");
            var corner = Section("C", 18);
            (corner.HBlockType, corner.Size) = (HBlockType.Corner, "5x6L");
            // Marks windows 11 to 14 of the tower as failing insolation.
            for (var i = 11; i <= 14; i++) tower.Windows[i].Insol = InsolationCheck.False;
            // Marks windows 9 to 14 of the corner section as failing, which leaves its right flat
            // with no sunny window.
            for (var i = 9; i <= 14; i++) corner.Windows[i].Insol = InsolationCheck.False;
            // The typology puts all 100% into the third of the five shares.
            var sides = Gh.Solve<GhGenerateLevelCode>(new object[] { new GH_HBlock(tower), new GH_HBlock(corner) }, new object[] { 2 }, new object[] { 0, 0, 100, 0, 0 },
                new object[] { "2BL_2002", "2TL_2100", "2TR_0220", "2BR_0022", "2BL_3003", "2TLW_2010", "2CR_0103" });
            tree = sides.Params.Output[0].VolatileData;
            // LLU_0100 appears in the tower's code although it is not among the candidates.
            Assert.Equal(new[] { "Tower_4x4T:2BL_2002,2TL_2100,LLU_0100,2TR_0220,2BR_0022" }, tree.get_Branch(0).Cast<IGH_Goo>().Select(Gh.Unwrap));
            // The corner section gets an empty branch and one warning naming it.
            Assert.Empty(tree.get_Branch(1));
            Assert.Equal(new[] { "Нет комбинаций квартир для секции C" }, Gh.Messages(sides));
        }

        /// <summary>
        /// Checks that a bad typology or too many LLU step values stop the component before any
        /// code is built.
        /// </summary>
        [Theory]
        [InlineData(new[] { 2 }, new[] { 50, 50 }, "Требуется ровно 5 чисел, сумма которых должна быть равна 100")]
        [InlineData(new[] { 2, 3 }, new[] { 50, 50, 0, 0, 0 }, "Количество шагов ллу не должно превышать количество секций.")]
        public void GenerateLevelCodeChecksTypologyAndLluStepCounts(int[] lluSteps, int[] typology, string error)
        {
            // One section with the shared candidate codes; only the LLU steps and typology vary
            // between cases.
            var c = Gh.Solve<GhGenerateLevelCode>(new object[] { new GH_HBlock(Section("H1", 12)) }, lluSteps.Cast<object>().ToArray(), typology.Cast<object>().ToArray(), Codes);

            // A failed check leaves output 0 empty.
            Assert.Empty(Gh.Out(c, 0));
            Assert.Equal(new[] { error }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
        }

        /// <summary>
        /// The obsolete component takes section types and step sizes as separate inputs.
        /// </summary>
        [Fact]
        public void ObsoleteGenerateLevelCodeGroupsSectionsAndChecksTypesAndStepFormats()
        {
            // Arguments: sections, section type 1, LLU steps 2, step size "4", nothing for the
            // fifth input, the typology and the codes.
            var c = Gh.Solve<GhGenerateLevelCode_Obsolete>(new object[] { new GH_HBlock(Section("H1", 12)) }, new object[] { 1 }, new object[] { 2 }, new object[] { "4" },
                null, new object[] { 50, 50, 0, 0, 0 }, Codes);
            // With one section, output 0 and output 2 hold the same code.
            Assert.Equal(new object[] { "Regular_4:1CL_0101,1LLU_0200,1CR_0101,0MD_0001,0MD_0001" }, Gh.Out(c, 0));
            Assert.Equal(new object[] { "Regular_4:1CL_0101,1LLU_0200,1CR_0101,0MD_0001,0MD_0001" }, Gh.Out(c, 2));
            // The achieved typology comes back as one comma-separated string.
            Assert.Equal(new object[] { "50,50,0,0,0" }, Gh.Out(c, 1));

            // Type 2 is Corner, which rejects a plain "4" step size.
            var corner = Gh.Solve<GhGenerateLevelCode_Obsolete>(new object[] { new GH_HBlock(Section("H1", 12)) }, new object[] { 2 }, new object[] { 2 }, new object[] { "4" },
                null, new object[] { 50, 50, 0, 0, 0 }, Codes);
            Assert.Equal(new[] { "Неправильный формат шага 4 для типа Corner" }, Gh.Messages(corner, GH_RuntimeMessageLevel.Error));
            // Only types 1 to 4 are accepted.
            var unknown = Gh.Solve<GhGenerateLevelCode_Obsolete>(new object[] { new GH_HBlock(Section("H1", 12)) }, new object[] { 7 }, new object[] { 2 }, new object[] { "4" },
                null, new object[] { 50, 50, 0, 0, 0 }, Codes);
            Assert.Equal(new[] { "Тип секции может быть только 1, 2, 3 или 4" }, Gh.Messages(unknown, GH_RuntimeMessageLevel.Error));

            // Without LLU steps a section of up to 18 floors takes 2.
            var noLlu = Gh.Solve<GhGenerateLevelCode_Obsolete>(new object[] { new GH_HBlock(Section("H1", 12)) }, new object[] { 1 }, null, new object[] { "4" },
                null, new object[] { 50, 50, 0, 0, 0 }, Codes);
            // Leaving LLU steps empty gives the same code as asking for 2 explicitly.
            Assert.Equal(Gh.Out(c, 0), Gh.Out(noLlu, 0));

            // Fast: three sections a group. Four alike at 30% studios: two of three with studios, then the fourth alone.
            var four = Gh.Solve<GhGenerateLevelCode_Obsolete>(Enumerable.Range(1, 4).Select(i => (object)new GH_HBlock(Section("H" + i, 12))).ToArray(), new object[] { 1 }, new object[] { 2 },
                Enumerable.Repeat((object)"4", 4).ToArray(), null, new object[] { 30, 70, 0, 0, 0 }, Codes);
            // The shares reported are those reached, 40/60, not the 30/70 requested.
            Assert.Equal(new object[] { "40,60,0,0,0" }, Gh.Out(four, 1));

            // A 5-step section has no layout of these codes; the others are counted with their own floors and steps.
            HBlock five = Section("H0", 14), nine = Section("H1", 12), one = Section("H2", 12);
            // No layout of these codes fits a five-step section, so it is left out of the result.
            five.Size = "5";
            // This section counts with 2 floors rather than the 10 the others have.
            one.TotalFloors = 2;
            var skipped = Gh.Solve<GhGenerateLevelCode_Obsolete>(new object[] { new GH_HBlock(five), new GH_HBlock(nine), new GH_HBlock(one) }, new object[] { 1 }, new object[] { 2 },
                new object[] { "5", "4", "4" }, null, new object[] { 6, 94, 0, 0, 0 }, Codes);
            // The achieved typology here equals the requested 6/94.
            Assert.Equal(new object[] { "6,94,0,0,0" }, Gh.Out(skipped, 1));
            // Only the two four-step sections get codes.
            Assert.Equal(2, Gh.Out(skipped, 2).Count);
            Assert.All(Gh.Out(skipped, 2), l => Assert.StartsWith("Regular_4:", (string)l));
        }

        /// <summary>
        /// Checks that GhLevelGenerator picks flats by the level code's ids and places them and the
        /// LLU at the code's anchors.
        /// </summary>
        [Fact]
        public void LevelGeneratorPlacesTheFlatsAtTheLevelCodeAnchors()
        {
            // Steps B(3300,3600): the L-shaped flat takes both, the LLU starts after them.
            var placed = new List<PlacedAptContainer>
            {
                new PlacedAptContainer(new AptContainer("3K_BL_2002_L(6000,2000)_B(3300,3600)_(BL1,BL1,BL1,0)_1")) { Origin = new ContainerOrigin(0, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left) },
                new PlacedAptContainer(new AptContainer("0K_LLU_1001_L(6000)_B(3000)_(BL1)_1")) { Origin = new ContainerOrigin(2, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left) },
            };
            // The cell layout for a three-step Regular section is built from the same placed
            // containers.
            var levelCode = new LevelCode { PlacedAptContainers = placed, CellLayout = new CellLayout(placed, HBlockType.Regular, "3") };
            // Each flat reuses its container's id so the generator can match it to the code.
            var flats = placed.Select(p => (object)new GH_Apartment(new Apartment { Id = p.AptContainer.Id, AptGeometry = new AptGeometry(p.AptContainer) })).ToArray();
            var llu = new GH_LLU(new LLU("L", Plane.WorldXY, ConstructTests.Rect(3000, 6000)));

            // A pool out of the code's order with one flat more: the code picks its flats, the LLU input stands at the LLU.
            var layout = Gh.Out1<FloorLayout>(Gh.Solve<GhLevelGenerator>(levelCode, flats.Reverse().Concat(flats).ToArray(), llu), 0);

            // Only the flat container becomes an apartment; the LLU code is filled by the LLU
            // input.
            var flat = Assert.Single(layout.Apartments);
            Assert.Equal((placed[0].AptContainer.Id, Point3d.Origin), (flat.Id, flat.Plane.Origin));
            Assert.Equal("L", layout.LLU.Id);
            // The LLU is placed after the flat's bottom steps, at 3300 + 3600 = 6900.
            Assert.Equal(new Point3d(6900, 0, 0), layout.LLU.Plane.Origin);

            // Without the flat whose id the code names, the output is empty and a message names
            // the missing code.
            var noFlat = Gh.Solve<GhLevelGenerator>(levelCode, new[] { flats[1] }, llu);
            Assert.Empty(Gh.Out(noFlat, 0));
            Assert.Equal(new[] { "Нет подходящей квартиры для кода: " + placed[0].AptContainer.Id }, Gh.Messages(noFlat));
        }
    }
}
