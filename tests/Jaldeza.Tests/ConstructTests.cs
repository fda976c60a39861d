/*
 * Builds each Construct component from its inputs, solves it, and checks the domain object on
 * output 0 and the runtime messages left behind. For some goo types it also checks the curves
 * their preview draws and their clipping box. The static helpers Rect, Open, Errors, Drawn and Goo
 * are shared by the facts; Rect is internal, so the rest of the test assembly can use it too. The
 * two theories at the end drive many components through SolveWith, which fills inputs by name, so
 * those components must name their inputs "Id", "Plane", "Boundary" and so on for each check to
 * reach the branch it targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Jaldeza.Construct;
using Jaldeza.Goo;
using Rhino.Display;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Facades;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    /// <summary>The Construct components that only wrap their inputs into a domain object.</summary>
    public class ConstructTests
    {
        /// <summary>
        /// A closed axis-aligned rectangle with a corner at the origin, built from five points
        /// whose last repeats the first; its length is 2·(x + y), so Rect(6000, 3000) gives the
        /// 18000 that the AptGeometry fact checks.
        /// </summary>
        internal static Curve Rect(double x, double y) =>
            new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(x, 0, 0), new Point3d(x, y, 0), new Point3d(0, y, 0), new Point3d(0, 0, 0) }).ToNurbsCurve();

        /// <summary>
        /// Two segments, 6000 then 3000 long, that never return to the start, so the curve is open
        /// and 9000 long; the open-boundary theory relies on it not closing, and the wall fact
        /// relies on its length.
        /// </summary>
        static readonly Curve Open = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(6000, 0, 0), new Point3d(6000, 3000, 0) }).ToNurbsCurve();

        /// <summary>
        /// Keeps only the Error-level messages of a solved component; the HBlock fact compares
        /// these with one expected text.
        /// </summary>
        static IList<string> Errors(GH_Component c) => Gh.Messages(c, GH_RuntimeMessageLevel.Error);

        /// <summary>The curves the host's preview of the component (or of one goo) draws.</summary>
        static List<Curve> Drawn(GH_Component c, IGH_PreviewData goo = null)
        {
            // Each call gets a fresh pipeline, so its recorded calls hold only the draw made here
            // and nothing from an earlier preview.
            var pipeline = new DisplayPipeline();
            // With no goo given, the component's own preview is drawn; with one, only that goo's
            // wires are drawn, which lets the Level fact check a goo after it has been
            // transformed.
            if (goo == null) c.DrawViewportWires(new GH_PreviewArgs(pipeline, System.Drawing.Color.Black));
            else goo.DrawViewportWires(new GH_PreviewWireArgs(pipeline, System.Drawing.Color.Black));
            // Keeps only DrawCurve calls and takes each call's first argument as the curve; other
            // drawing calls are ignored, so Assert.Single on the result counts curves alone.
            return pipeline.RecordedCalls.Where(call => call.Item1 == "DrawCurve").Select(call => (Curve)call.Item2[0]).ToList();
        }

        /// <summary>
        /// Takes the first item of output 0 across all branches and casts it to the goo type; the
        /// cast throws if the output holds another type, and First throws if the output is empty.
        /// </summary>
        static T Goo<T>(GH_Component c) => (T)c.Params.Output[0].VolatileData.AllData(true).First();

        [Fact]
        public void ApartmentCarriesIdPlaneGeometryAndProperties()
        {
            // Inputs in order: id, a plane at (1, 2, 3), a wrapped geometry holding a 6000×3000
            // rectangle, and a wrapped one-pair property set.
            var c = Gh.Solve<GhConstructApartment>("A1", Gh.At(1, 2, 3), new GH_AptGeometry(new AptGeometry("G1", Plane.WorldXY, Rect(6000, 3000))), new GH_Properties(Gh.Props("k", "v")));

            var apt = Gh.Out1<Apartment>(c, 0);
            Assert.Equal("A1", apt.Id);
            Assert.Equal(new Point3d(1, 2, 3), apt.Plane.Origin);
            Assert.Equal("G1", apt.AptGeometry.Id);
            Assert.Equal("v", apt.Properties["k"]);
            // The clipping box covers the geometry as drawn, mapped onto the apartment plane.
            Assert.Equal(Assert.Single(Drawn(c)).GetBoundingBox(false).GetCorners(), Goo<GH_Apartment>(c).ClippingBox.GetCorners());
            // With only id and plane given, the test expects the apartment to keep geometry and
            // properties as null, not as empty objects.
            var bare = Gh.Out1<Apartment>(Gh.Solve<GhConstructApartment>("A2", Gh.At(0, 0, 0)), 0);
            Assert.Null(bare.AptGeometry);
            Assert.Null(bare.Properties);
        }

        [Fact]
        public void AptGeometryParsesTheLocationCodeSkipsNullWindowsAndDefaultsToEuro()
        {
            // Inputs: id, plane, the 6000×3000 rectangle, code "CLU", rooms 2.0, a door point, a
            // window list ending in null, null rooms and area 18.0; the Euro input is left unset,
            // and the test expects it to come out true.
            var c = Gh.Solve<GhConstructAptGeometry>("G", Gh.At(0, 0, 0), Rect(6000, 3000), "CLU", 2.0, new Point3d(100, 0, 0),
                new object[] { new GH_Window(new Window(Plane.WorldXY)), null }, null, 18.0);

            var g = Gh.Out1<AptGeometry>(c, 0);
            Assert.Equal(ApartmentLocation.CLU, g.AptCode);
            Assert.Equal(2, g.RoomsCount);
            Assert.Equal(new Point3d(100, 0, 0), g.Door);
            // The null window item is dropped, which leaves the one real window.
            Assert.Single(g.Windows);
            Assert.Empty(g.Rooms);
            Assert.Equal(18, g.Area);
            Assert.True(g.Euro);
            // The boundary keeps the rectangle's length, 2·(6000 + 3000) = 18000, compared to six
            // decimal places.
            Assert.Equal(18000, g.Boundary.GetLength(), 6);
        }

        [Fact]
        public void CourtyardAndElementDropNullItems()
        {
            // The element list holds E1 followed by a null; the courtyard is expected to keep only
            // E1.
            var yard = Gh.Out1<Courtyard>(Gh.Solve<GhConstructCourtyard>("C", Gh.At(0, 0, 0), Rect(6000, 3000),
                new object[] { new GH_Element(new Element("E1", Plane.WorldXY)), null }), 0);
            Assert.Equal("C", yard.Id);
            Assert.Equal("E1", Assert.Single(yard.Elements).Id);

            // The element gets a boundary list of one 10×10 rectangle plus a null, the open curve
            // as inner curve, and a robotext list ending in null; each null is expected to be
            // dropped.
            var element = Gh.Out1<Element>(Gh.Solve<GhConstructElement>("E", Gh.At(0, 0, 5), new object[] { Rect(10, 10), null },
                new object[] { Open }, new object[] { new GH_Robotext(new Robotext()), null }), 0);
            Assert.Equal(new Point3d(0, 0, 5), element.Plane.Origin);
            // One boundary is left, 4·10 = 40 long.
            Assert.Equal(40, Assert.Single(element.Boundary).GetLength(), 6);
            // Assert.Same expects the very instance that was passed in, not a copy of it.
            Assert.Same(Open, Assert.Single(element.InnerCurves));
            Assert.Single(element.Robotexts);
        }

        [Fact]
        public void FacadeIsBuiltFromIdAndPlane()
        {
            // Only id and plane are given; the plane origin (0, 7, 0) must come back unchanged.
            var facade = Gh.Out1<Facade>(Gh.Solve<GhConstructFacade>("F", Gh.At(0, 7, 0)), 0);
            Assert.Equal("F", facade.Id);
            Assert.Equal(new Point3d(0, 7, 0), facade.Plane.Origin);
        }

        [Fact]
        public void FacadePatternReversesRowsSplitsParapetsAndNeedsAnExactSide()
        {
            // Two row strings and two parapet strings, with the side given by its exact enum name
            // "Regular2".
            var c = Gh.Solve<GhConstructFacadePattern>("T1", new object[] { "1;A;B", "2:-1;C(0:0.5);D*" }, new object[] { "A;P1", "Q" }, "Regular2");

            var pattern = Gh.Out1<FacadePattern>(c, 0);
            Assert.Equal("T1", pattern.FacadeType);
            Assert.Equal(Side.Regular2, pattern.Side);
            // The expected strings show the rows in reverse input order: "1;A;B" prints as "1:1
            // A,B", a lone leading number repeated after the colon, while "2:-1;…" keeps its
            // "2:-1" and its module texts.
            Assert.Equal(new[] { "2:-1 C(0:0.5),D*", "1:1 A,B" }, pattern.Rows.Select(r => r.ToString()));
            // "A;P1" pairs bottom module A with parapet P1, while a lone "Q" is expected to serve
            // as both bottom module and parapet.
            Assert.Equal(new[] { "A>P1", "Q>Q" }, pattern.Parapets.Select(p => p.BottomModuleName + ">" + p.ParapetModulName));
            // An empty row in the data gives a row without modules, and the pattern still copies.
            var withEmptyRow = new FacadePattern("T1", Side.Regular2, new List<List<string>> { new List<string>(), new List<string> { "1", "A" } });
            // The copy constructor keeps the empty row, which prints as "0:0 " with a trailing
            // space, ahead of "1:1 A".
            Assert.Equal(new[] { "0:0 ", "1:1 A" }, new FacadePattern(withEmptyRow).Rows.Select(r => r.ToString()));
            Assert.False(new GH_FacadePattern().Duplicate().IsValid); // an empty wrapper copies as empty

            // Lower-case "regular2" does not match the enum name exactly.
            var wrongCase = Gh.Solve<GhConstructFacadePattern>("T1", new object[] { "1;A" }, null, "regular2");
            Assert.Empty(Gh.Out(wrongCase, 0));
            // A Blank level means no runtime message was raised, so this rejection produces no
            // output and no message.
            Assert.Equal(GH_RuntimeMessageLevel.Blank, wrongCase.RuntimeMessageLevel);
        }

        [Fact]
        public void FloorLayoutReadsItsOptionalInputsByName()
        {
            // Inputs in order: id, a plane at height 3000, a 20000×12000 boundary, a level code,
            // apartments ending in null, an LLU, corridor distance 6000, corridor width 1800,
            // walls, properties and elements.
            var c = Gh.Solve<GhConstructFloorLayout>("FL", Gh.At(0, 0, 3000), Rect(20000, 12000), "Regular_8:x",
                new object[] { new GH_Apartment(new Apartment { Id = "A1", Plane = Plane.WorldXY }), null }, new GH_LLU(new LLU("L", Plane.WorldXY, Rect(3000, 3000))),
                6000.0, 1800.0, new object[] { new GH_Wall(new Wall("W", Plane.WorldXY, Open, 3000)) }, new GH_Properties(Gh.Props("k", "v")), new object[] { new GH_Element(new Element("E", Plane.WorldXY)) });

            var layout = Gh.Out1<FloorLayout>(c, 0);
            Assert.Equal("Regular_8:x", layout.LevelCode);
            // The null apartment item is dropped, which leaves A1 alone.
            Assert.Equal("A1", Assert.Single(layout.Apartments).Id);
            Assert.Equal("L", layout.LLU.Id);
            Assert.Equal(6000, layout.CorridorDistance);
            Assert.Equal(1800, layout.CorridorWidth);
            Assert.Equal("W", Assert.Single(layout.Walls).Id);
            Assert.Equal("v", layout.Properties["k"]);
            Assert.Equal("E", Assert.Single(layout.Elements).Id);
        }

        [Fact]
        public void HBlockTakesItsPartsAndRejectsAnUnknownType()
        {
            // Inputs: id, plane, boundary, one level, one window, 9 floors, size "8", steps width
            // 2400, type 4, one facade, null elements and properties; the test expects type 4 to
            // become CornerTower.
            var c = Gh.Solve<GhConstructHBlock>("H", Gh.At(0, 0, 0), Rect(20000, 12000), new object[] { new GH_Level(new Level("L1", Plane.WorldXY, 3000)) },
                new object[] { new GH_Window(new Window(Plane.WorldXY)) }, 9, "8", 2400.0, 4, new object[] { new GH_Facade(new Facade("F", Plane.WorldXY)) }, null, new GH_Properties(Gh.Props("k", "v")));

            var hb = Gh.Out1<HBlock>(c, 0);
            Assert.Equal(9, hb.TotalFloors);
            Assert.Equal("L1", Assert.Single(hb.Levels).Id);
            Assert.Single(hb.Windows);
            Assert.Equal("8", hb.Size);
            Assert.Equal(2400, hb.StepsWidth);
            Assert.Equal(HBlockType.CornerTower, hb.HBlockType);
            Assert.Equal("F", Assert.Single(hb.Facades).Id);
            // A null elements input gives an empty list, not null.
            Assert.Empty(hb.Elements);
            Assert.Equal("v", hb.Properties["k"]);

            // Type 5, with every other optional input null.
            var unknown = Gh.Solve<GhConstructHBlock>("H", Gh.At(0, 0, 0), Rect(20000, 12000), null, null, null, null, null, 5);
            Assert.Empty(Gh.Out(unknown, 0));
            // The error names 0 to 4 as the allowed types, so 5 is refused and output 0 stays
            // empty.
            Assert.Equal(new[] { "Тип HBlock может быть только 0, 1, 2, 3 или 4" }, Errors(unknown));

            // Without levels the floors stack from the first floor up: 5500 + 3300 + parapet 1700, as high as the box.
            // (The preview moves one outline up floor by floor, so the last one drawn is at the top.)
            var heights = new Dictionary<string, string> { { "FirstFloorHeight", "5500" }, { "TypicalFloorHeight", "3300" }, { "ParapetHeight", "1700" } };
            // Only the floor count 2 and a property set with the three heights are given, with no
            // levels.
            var plain = Gh.Solve<GhConstructHBlock>("H", Gh.At(0, 0, 0), Rect(20000, 12000), null, null, 2, null, null, null, null, null, new GH_Properties(heights));
            // 5500 + 3300 + 1700 = 10500, so the last curve drawn starts at the top of the stack.
            Assert.Equal(10500, Drawn(plain).Last().PointAtStart.Z);
            // Corner 6 of a box from GetCorners is its maximum corner, so its Z is the box top,
            // equal to the stacked height.
            Assert.Equal(10500, Goo<GH_HBlock>(plain).ClippingBox.GetCorners()[6].Z);
            // An HBlock with only an id has no boundary; the test expects the same corners as
            // BoundingBox.Unset.
            Assert.Equal(BoundingBox.Unset.GetCorners(), new GH_HBlock(new HBlock { Id = "H" }).ClippingBox.GetCorners()); // no boundary, no box
        }

        [Fact]
        public void LevelTakesItsPartsAndChecksHeightAndType()
        {
            // Inputs: id, a plane at height 3000, height 3300, floor number 2.0, a layout, type 2
            // and properties; the test expects type 2 to become Retail.
            var c = Gh.Solve<GhConstructLevel>("L2", Gh.At(0, 0, 3000), 3300.0, 2.0, new GH_FloorLayout(new FloorLayout("FL", Plane.WorldXY, new List<Apartment>(), null)), 2, new GH_Properties(Gh.Props("k", "v")));

            var level = Gh.Out1<Level>(c, 0);
            Assert.Equal(3300, level.Height);
            Assert.Equal(2, level.FloorNumber);
            Assert.Equal("FL", level.FloorLayout.Id);
            Assert.Equal(LevelType.Retail, level.LvlType);
            Assert.Equal("v", level.Properties["k"]);
            // With only id, plane and height given, the type is expected to default to
            // Residential.
            Assert.Equal(LevelType.Residential, Gh.Out1<Level>(Gh.Solve<GhConstructLevel>("L", Gh.At(0, 0, 0), 3000.0), 0).LvlType);

            // Moved by the host, the layout is drawn once on the moved level plane, inside the clipping box.
            var laidOut = Gh.Solve<GhConstructLevel>("L2", Gh.At(0, 0, 3000), 3300.0, null, new GH_FloorLayout(new FloorLayout("FL", Plane.WorldXY, Rect(6000, 3000))));
            // The goo is moved 1000 up and cast back to GH_Level; the moved copy is what gets
            // drawn and boxed below.
            var moved = (GH_Level)Goo<GH_Level>(laidOut).Transform(Transform.Translation(new Vector3d(0, 0, 1000)));
            var outline = Assert.Single(Drawn(laidOut, moved)).GetBoundingBox(false).GetCorners();
            // The 6000×3000 outline lies on the level plane at Z 3000; after the 1000 move its
            // maximum corner is (6000, 3000, 4000).
            Assert.Equal(new Point3d(6000, 3000, 4000), outline[6]);
            // The moved goo's clipping box must match the drawn outline corner for corner.
            Assert.Equal(outline, moved.ClippingBox.GetCorners());

            // A height of 0 is expected to raise exactly this one message.
            var flat = Gh.Solve<GhConstructLevel>("L", Gh.At(0, 0, 0), 0.0);
            Assert.Equal(new[] { "Высота этажа должна быть больше 0" }, Gh.Messages(flat));
            // Type 12 is one past the 0 to 11 range named in the message.
            var unknown = Gh.Solve<GhConstructLevel>("L", Gh.At(0, 0, 0), 3000.0, null, null, 12);
            Assert.Empty(Gh.Out(unknown, 0));
            // Only the start of the single message is compared.
            Assert.StartsWith("Тип уровня может быть в пределах от 0 до 11", Assert.Single(Gh.Messages(unknown)));
        }

        [Fact]
        public void LluIsBuiltFromIdPlaneAndClosedBoundary()
        {
            // The 3000×6000 rectangle gives a boundary of 2·(3000 + 6000) = 18000.
            var llu = Gh.Out1<LLU>(Gh.Solve<GhConstructLLU>("LL", Gh.At(0, 0, 0), Rect(3000, 6000)), 0);
            Assert.Equal("LL", llu.Id);
            Assert.Equal(18000, llu.Boundary.GetLength(), 6);
        }

        [Fact]
        public void PropertiesPairKeysWithValuesSkippingEmptyKeys()
        {
            // Keys "a", "", "a", "b" with values "1", "x", "2", "3": the empty key and its "x" are
            // skipped with one message, and the second "a" overwrites the first, so the expected
            // result is a→2, b→3.
            var c = Gh.Solve<GhConstructProperties>(new object[] { "a", "", "a", "b" }, new object[] { "1", "x", "2", "3" });

            Assert.Equal(new Dictionary<string, string> { { "a", "2" }, { "b", "3" } }, Gh.Out1<Dictionary<string, string>>(c, 0));
            Assert.Equal(new[] { "Key is null or empty" }, Gh.Messages(c));

            // Two keys with one value: the counts differ, so there is no output, only one message.
            var uneven = Gh.Solve<GhConstructProperties>(new object[] { "a", "b" }, new object[] { "1" });
            Assert.Empty(Gh.Out(uneven, 0));
            Assert.Equal(new[] { "Количество ключей и значений должно совпадать" }, Gh.Messages(uneven));
        }

        [Fact]
        public void SiteAndUBlockNeedAtLeastOneBlock()
        {
            // One 9-floor HBlock is shared by the UBlock that goes into the site and by the UBlock
            // built below.
            var hb = new HBlock("H", Plane.WorldXY, Rect(20000, 12000), 9);
            // The site takes an empty id "" and keeps it; the null UBlock item is dropped.
            var site = Gh.Out1<Site>(Gh.Solve<GhConstructSite>("", new object[] { new GH_UBlock(new UBlock("U", Plane.WorldXY, new List<HBlock> { hb })), null },
                new object[] { new GH_Element(new Element("E", Plane.WorldXY)) }, new GH_Properties(Gh.Props("k", "v"))), 0);
            Assert.Equal("", site.Id);
            Assert.Equal("U", Assert.Single(site.UBlocks).Id);
            Assert.Single(site.Elements);
            Assert.Equal("v", site.Properties["k"]);

            // The HBlocks list ends in null, elements are null and properties are given; the test
            // expects one HBlock and an empty element list.
            var uBlock = Gh.Out1<UBlock>(Gh.Solve<GhConstructUBlock>("U", Gh.At(0, 0, 0), new object[] { new GH_HBlock(hb), null }, null, new GH_Properties(Gh.Props("k", "v"))), 0);
            Assert.Equal("H", Assert.Single(uBlock.HBlocks).Id);
            Assert.Empty(uBlock.Elements);
            Assert.Equal("v", uBlock.Properties["k"]);

            // A UBlock built with null HBlocks still prints a section count of 0.
            Assert.Equal("Секций: 0", new GH_UBlock(new UBlock("U", Plane.WorldXY, null)).ToString());
            // The site summary counts one UBlock and zero elements.
            Assert.Equal("Кварталов: 1, элементов: 0", new GH_Site(new Site("S", new List<UBlock> { uBlock })).ToString());

            // An HBlocks list holding only nulls leaves nothing once the nulls are dropped; the
            // test expects no output and no runtime message.
            var noHBlocks = Gh.Solve<GhConstructUBlock>("U", Gh.At(0, 0, 0), new object[] { null, null });
            Assert.Empty(Gh.Out(noHBlocks, 0));
            Assert.Equal(GH_RuntimeMessageLevel.Blank, noHBlocks.RuntimeMessageLevel);
        }

        [Fact]
        public void WallKeepsBaseCurveAndHeight()
        {
            // The open 9000 curve is accepted as base curve and kept with its full length.
            var wall = Gh.Out1<Wall>(Gh.Solve<GhConstructWall>("W", Gh.At(0, 0, 0), Open, 2800.0), 0);
            Assert.Equal(2800, wall.Height);
            Assert.Equal(9000, wall.BaseCurve.GetLength(), 6);
        }

        [Fact]
        public void WindowDefaultsToSunlitLivingWindowAndChecksInsolationRange()
        {
            // Plane at (1, 0, 0), insolation 1, type 1 and living false are expected to give
            // Maybe, Balcony and false.
            var given = Gh.Out1<Window>(Gh.Solve<GhConstructWindow>(Gh.At(1, 0, 0), 1, 1, false), 0);
            Assert.Equal(new Point3d(1, 0, 0), given.Plane.Origin);
            Assert.Equal((InsolationCheck.Maybe, WindowType.Balcony, false), (given.Insol, given.WinType, given.Living));
            // With only a plane given, the defaults are OK, Window and living true.
            var defaults = Gh.Out1<Window>(Gh.Solve<GhConstructWindow>(Gh.At(0, 0, 0)), 0);
            Assert.Equal((InsolationCheck.OK, WindowType.Window, true), (defaults.Insol, defaults.WinType, defaults.Living));

            // Insolation 3 lies outside 0 to 2, so there is no output and one message.
            var outOfRange = Gh.Solve<GhConstructWindow>(Gh.At(0, 0, 0), 3);
            Assert.Empty(Gh.Out(outOfRange, 0));
            Assert.Equal(new[] { "Isnolation может быть только 0, 1 или 2" }, Gh.Messages(outOfRange));
        }

        /// <summary>Sets every input a component requires (by name), with the id, plane and boundary given.</summary>
        static GH_Component SolveWith(Type type, string id, Plane plane, Curve boundary)
        {
            // Values are keyed by input name. Only names the component has are set; other keys are
            // ignored and inputs not listed stay unset. The extra keys fill the other required
            // inputs some components have, so that only the id, plane or boundary decides the
            // result.
            var values = new Dictionary<string, object>
            {
                { "Id", id }, { "Plane", plane }, { "Boundary", boundary }, { "Apartment code", "CL" }, { "Rooms count", 2.0 }, { "Height", 3000.0 },
                { "HBlocks", new GH_HBlock(new HBlock("H", Plane.WorldXY, Rect(20000, 12000), 9)) },
            };
            // The type must have a public parameterless constructor, as every type in the theories
            // does.
            var c = (GH_Component)Activator.CreateInstance(type);
            foreach (var input in c.Params.Input)
                if (values.TryGetValue(input.Name, out var value))
                    input.SetPersistentData(value);
            // ComputeData solves the component on its own, outside any document.
            c.ComputeData();
            return c;
        }

        [Theory]
        [InlineData(typeof(GhConstructApartment), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructAptGeometry), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructCourtyard), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructElement), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructFacade), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructFloorLayout), GH_RuntimeMessageLevel.Warning)]
        [InlineData(typeof(GhConstructHBlock), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructLevel), GH_RuntimeMessageLevel.Warning)]
        [InlineData(typeof(GhConstructLLU), GH_RuntimeMessageLevel.Warning)]
        [InlineData(typeof(GhConstructUBlock), GH_RuntimeMessageLevel.Error)]
        [InlineData(typeof(GhConstructWall), GH_RuntimeMessageLevel.Warning)]
        public void EmptyIdOrInvalidPlaneStopsTheSolve(Type type, GH_RuntimeMessageLevel level)
        {
            // As a baseline, valid values give exactly one item, so the empty outputs below come
            // from the single input that changes.
            var ok = SolveWith(type, "X", Gh.At(0, 0, 0), Rect(6000, 3000));
            Assert.Single(Gh.Out(ok, 0));

            var noId = SolveWith(type, "", Gh.At(0, 0, 0), Rect(6000, 3000));
            Assert.Empty(Gh.Out(noId, 0));
            // The expected message level differs per component, as listed in each InlineData line.
            Assert.Equal(new[] { "ID is null or empty" }, Gh.Messages(noId, level));

            // Plane.Unset is not a valid plane, so this run must stop with "Invalid plane".
            var noPlane = SolveWith(type, "X", Plane.Unset, Rect(6000, 3000));
            Assert.Empty(Gh.Out(noPlane, 0));
            Assert.Equal(new[] { "Invalid plane" }, Gh.Messages(noPlane, level));
        }

        [Theory]
        [InlineData(typeof(GhConstructAptGeometry), GH_RuntimeMessageLevel.Error, "Незамкнутый контур")]
        [InlineData(typeof(GhConstructCourtyard), GH_RuntimeMessageLevel.Error, "Контур двора не замкнут")]
        [InlineData(typeof(GhConstructFloorLayout), GH_RuntimeMessageLevel.Warning, "Контур не замкнут")]
        [InlineData(typeof(GhConstructHBlock), GH_RuntimeMessageLevel.Error, "Контур не замкнут")]
        [InlineData(typeof(GhConstructLLU), GH_RuntimeMessageLevel.Warning, "Незамкнутый контур")]
        public void OpenBoundaryStopsTheSolve(Type type, GH_RuntimeMessageLevel level, string message)
        {
            // Id and plane are valid; only the boundary is the open curve.
            var c = SolveWith(type, "X", Gh.At(0, 0, 0), Open);

            Assert.Empty(Gh.Out(c, 0));
            // Each component reports the open outline in its own words, compared at the level
            // given for it.
            Assert.Equal(new[] { message }, Gh.Messages(c, level));
        }
    }
}
