/*
 * Solves Deconstruct components and checks each output index against the source object. It solves
 * Edit components and checks which inputs replace fields and which are ignored: an empty id, zero
 * numbers, open curves, an invalid plane, out-of-range codes, empty wrappers and null list items.
 * Many Edit facts end by asserting the source object is unchanged, which shows each edit works on
 * a copy. One theory feeds every component an empty wrapper, and one fact wires Edit Wall into
 * Deconstruct Wall inside a GH_Document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Jaldeza.Deconstruct;
using Jaldeza.Edit;
using Jaldeza.Goo;
using Rhino.Display;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    /// <summary>Deconstruct and Edit components, solved through the host stand-in.</summary>
    public class DeconstructEditTests
    {
        /// <summary>
        /// A closed rectangle with its corner at (x, y), width w and height h, from five points
        /// whose last repeats the first; its length is 2·(w + h), so Rect(0, 0, 100, 100) is 400.
        /// </summary>
        static Curve Rect(double x, double y, double w, double h) => new Polyline(new[]
        {
            new Point3d(x, y, 0), new Point3d(x + w, y, 0), new Point3d(x + w, y + h, 0), new Point3d(x, y + h, 0), new Point3d(x, y, 0)
        }).ToNurbsCurve();

        /// <summary>
        /// Each call makes a new open 6000-long line, so the inputs of different components never
        /// share one instance.
        /// </summary>
        static Curve Open() => new LineCurve(new Point3d(0, 0, 0), new Point3d(6000, 0, 0));
        /// <summary>
        /// An element with the given id and one 100×100 boundary, used where only the id is
        /// checked.
        /// </summary>
        static Element El(string id) => new Element(id, Gh.At(0, 0)) { Boundary = new List<Curve> { Rect(0, 0, 100, 100) } };
        /// <summary>
        /// Casts every item on output i to T and maps it to its id string, in output order.
        /// </summary>
        static List<string> Ids<T>(GH_Component c, int i, Func<T, string> id) => Gh.Out(c, i).Cast<T>().Select(id).ToList();

        /// <summary>
        /// Creates the component through its parameterless constructor, sets the inputs, then
        /// solves it outside any document.
        /// </summary>
        static GH_Component Run(Type type, params object[] inputs)
        {
            var c = (GH_Component)Activator.CreateInstance(type);
            Gh.Set(c, inputs);
            c.ComputeData();
            return c;
        }

        // An empty wrapper in the required input: each component stops with its own message and sets nothing.
        [Theory]
        [InlineData(typeof(GhDeconstructApartment), typeof(GH_Apartment), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructAptGeometry), typeof(GH_AptGeometry), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructCourtyard), typeof(GH_Courtyard), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructElement), typeof(GH_Element), GH_RuntimeMessageLevel.Error, "Null in input")]
        [InlineData(typeof(GhDeconstructFacade), typeof(GH_Facade), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructFloorLayout), typeof(GH_FloorLayout), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructHBlock), typeof(GH_HBlock), GH_RuntimeMessageLevel.Error, "Null in input")]
        [InlineData(typeof(GhDeconstructLevel), typeof(GH_Level), GH_RuntimeMessageLevel.Error, "Nulls in input")]
        [InlineData(typeof(GhDeconstructLLU), typeof(GH_LLU), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructProperties), typeof(GH_Properties), GH_RuntimeMessageLevel.Warning, "Invalid properties in input")]
        [InlineData(typeof(GhDeconstructRobotext), typeof(GH_Robotext), GH_RuntimeMessageLevel.Error, "Null in input")]
        [InlineData(typeof(GhDeconstructSite), typeof(GH_Site), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructUBlock), typeof(GH_UBlock), GH_RuntimeMessageLevel.Warning, "Null in input")]
        [InlineData(typeof(GhDeconstructWall), typeof(GH_Wall), GH_RuntimeMessageLevel.Error, "Null in input")]
        [InlineData(typeof(GhDeconstructWindow), typeof(GH_Window), GH_RuntimeMessageLevel.Error, "Null in input")]
        [InlineData(typeof(GhEditApartment), typeof(GH_Apartment), GH_RuntimeMessageLevel.Error, "Null in A input")]
        [InlineData(typeof(GhEditAptGeometry), typeof(GH_AptGeometry), GH_RuntimeMessageLevel.Error, "Null in AG input")]
        [InlineData(typeof(GHEditCourtyard), typeof(GH_Courtyard), GH_RuntimeMessageLevel.Error, "Null in C input")]
        [InlineData(typeof(GhEditElement), typeof(GH_Element), GH_RuntimeMessageLevel.Warning, "Null in E input")]
        [InlineData(typeof(GhEditFloorLayout), typeof(GH_FloorLayout), GH_RuntimeMessageLevel.Error, "Null in FL input")]
        [InlineData(typeof(GhEditHBlock), typeof(GH_HBlock), GH_RuntimeMessageLevel.Error, "Null in HB input")]
        [InlineData(typeof(GhEditLevel), typeof(GH_Level), GH_RuntimeMessageLevel.Error, "Null in L input")]
        [InlineData(typeof(GhEditRobotext), typeof(GH_Robotext), GH_RuntimeMessageLevel.Error, "Null in input")]
        [InlineData(typeof(GhEditSite), typeof(GH_Site), GH_RuntimeMessageLevel.Error, "Null in U input")]
        [InlineData(typeof(GhEditUBlock), typeof(GH_UBlock), GH_RuntimeMessageLevel.Error, "Null in U input")]
        [InlineData(typeof(GhEditWall), typeof(GH_Wall), GH_RuntimeMessageLevel.Error, "Null in W input")]
        [InlineData(typeof(GhEditWindow), typeof(GH_Window), GH_RuntimeMessageLevel.Error, null)]
        public void EmptyInputStopsWithItsMessage(Type component, Type goo, GH_RuntimeMessageLevel level, string message)
        {
            // The goo's parameterless constructor gives a wrapper with no value in it.
            var c = Run(component, Activator.CreateInstance(goo));
            // A null message means no message is expected at that level, as with Edit Window.
            Assert.Equal(message == null ? new string[0] : new[] { message }, Gh.Messages(c, level));
            // Every output must hold zero items, so the component stops before setting any of
            // them.
            Assert.All(c.Params.Output, p => Assert.Equal(0, p.VolatileData.DataCount));

            // The host still copies, prints, boxes and previews the empty wrapper.
            var empty = (IGH_Goo)Activator.CreateInstance(goo);
            // The return values are discarded; these calls pass as long as none of them throws.
            empty.Duplicate();
            empty.ToString();
            if (empty is IGH_GeometricGoo geometric)
            {
                // Geometric goo report an unset box both as is and under a translation.
                Assert.Equal(BoundingBox.Unset.GetCorners(), geometric.Boundingbox.GetCorners());
                Assert.Equal(BoundingBox.Unset.GetCorners(), geometric.GetBoundingBox(Transform.Translation(new Vector3d(1, 0, 0))).GetCorners());
            }
            (empty as IGH_PreviewData)?.DrawViewportWires(new GH_PreviewWireArgs(new DisplayPipeline(), System.Drawing.Color.Black));
        }

        [Fact]
        public void DeconstructApartmentGivesIdPlaneGeometryAndProperties()
        {
            var geometry = new AptGeometry("G1", Plane.WorldXY, Rect(0, 0, 6000, 9000));
            // The apartment's plane sits at (6000, 0) and its properties hold one pair.
            var c = Gh.Solve<GhDeconstructApartment>(new GH_Apartment(new Apartment
                { Id = "A1", Plane = Gh.At(6000, 0), AptGeometry = geometry, Properties = Gh.Props("Тип", "2К") }));

            Assert.Equal("A1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(6000, 0, 0), Gh.Out1<Plane>(c, 1).Origin);
            // Assert.Same shows the geometry is passed out as the same instance, not a copy.
            Assert.Same(geometry, Gh.Out1<AptGeometry>(c, 2));
            // The dictionaries are compared by their content.
            Assert.Equal(Gh.Props("Тип", "2К"), Gh.Out1<Dictionary<string, string>>(c, 3));
        }

        [Fact]
        public void DeconstructAptGeometryGivesEveryPart()
        {
            var boundary = Rect(0, 0, 6000, 9000);
            // Every field is set, including two windows and one room, so that each of the ten
            // outputs can be checked.
            var c = Gh.Solve<GhDeconstructAptGeometry>(new GH_AptGeometry(new AptGeometry("G1", Gh.At(0, 100), boundary)
            {
                AptCode = ApartmentLocation.CLD, RoomsCount = 2, Door = new Point3d(3000, 0, 0), Area = 54.5, Euro = true,
                Windows = new List<Window> { new Window(Gh.At(1000, 9000)), new Window(Gh.At(4000, 9000)) },
                Rooms = new List<Element> { El("R1") }
            }));

            Assert.Equal("G1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(0, 100, 0), Gh.Out1<Plane>(c, 1).Origin);
            Assert.Same(boundary, Gh.Out1<Curve>(c, 2));
            // The location enum comes out as its name.
            Assert.Equal("CLD", Gh.Out1<string>(c, 3));
            // The rooms count comes out as a double.
            Assert.Equal(2.0, Gh.Out1<double>(c, 4));
            Assert.Equal(new Point3d(3000, 0, 0), Gh.Out1<Point3d>(c, 5));
            // The windows keep their input order, told apart by the X of their plane origins.
            Assert.Equal(new[] { 1000.0, 4000.0 }, Gh.Out(c, 6).Cast<Window>().Select(w => w.Plane.Origin.X));
            Assert.Equal(new[] { "R1" }, Ids<Element>(c, 7, e => e.Id));
            Assert.Equal(54.5, Gh.Out1<double>(c, 8));
            Assert.True(Gh.Out1<bool>(c, 9));
        }

        [Fact]
        public void DeconstructCourtyardGivesIdPlaneBoundaryAndElements()
        {
            var boundary = Rect(0, 0, 40000, 30000);
            var c = Gh.Solve<GhDeconstructCourtyard>(new GH_Courtyard(new Courtyard("C1", Gh.At(10, 20), boundary)
                { Elements = new List<Element> { El("E1"), El("E2") } }));

            Assert.Equal("C1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(10, 20, 0), Gh.Out1<Plane>(c, 1).Origin);
            Assert.Same(boundary, Gh.Out1<Curve>(c, 2));
            Assert.Equal(new[] { "E1", "E2" }, Ids<Element>(c, 3, e => e.Id));
        }

        [Fact]
        public void DeconstructElementGivesCurvesAndTexts()
        {
            var element = El("E1");
            element.InnerCurves = new List<Curve> { Rect(10, 10, 20, 20), Rect(50, 50, 20, 20) };
            // A robotext with id T1 and text "Двор"; the other arguments are null, 0 or false.
            element.Robotexts = new List<Robotext> { new Robotext("T1", "Двор", Gh.At(5, 5), null, 0, false, false, false, null, null, 0) };
            var c = Gh.Solve<GhDeconstructElement>(new GH_Element(element));

            Assert.Equal("E1", Gh.Out1<string>(c, 0));
            Assert.Equal(Plane.WorldXY.Origin, Gh.Out1<Plane>(c, 1).Origin);
            // The boundary and inner curve lists are compared item by item, in order.
            Assert.Equal(element.Boundary, Gh.Out(c, 2).Cast<Curve>());
            Assert.Equal(element.InnerCurves, Gh.Out(c, 3).Cast<Curve>());
            // Each robotext is identified by the plain text of its text object.
            Assert.Equal(new[] { "Двор" }, Ids<Robotext>(c, 4, r => r.TextObject.PlainText));
        }

        [Fact]
        public void DeconstructFacadeGivesIdAndPlane()
        {
            var c = Gh.Solve<GhDeconstructFacade>(new GH_Facade(new Facade("F1", Gh.At(0, 18000))));

            Assert.Equal("F1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(0, 18000, 0), Gh.Out1<Plane>(c, 1).Origin);
        }

        [Fact]
        public void DeconstructFloorLayoutGivesEveryPart()
        {
            var llu = new LLU("LLU1", Gh.At(9000, 0), Rect(9000, 0, 3000, 6000));
            var layout = new FloorLayout("FL1", Gh.At(0, 0), Rect(0, 0, 24000, 18000), "1-2",
                new List<Apartment> { new Apartment { Id = "A1" }, new Apartment { Id = "A2" } }, llu, 6000, 1800,
                new List<Wall> { new Wall("W1", Plane.WorldXY, Open(), 3000) }, Gh.Props("Этаж", "1"), new List<Element> { El("E1") });
            // The layout sets every constructor argument, so that each of the eleven outputs holds
            // a value.
            var c = Gh.Solve<GhDeconstructFloorLayout>(new GH_FloorLayout(layout));

            Assert.Equal("FL1", Gh.Out1<string>(c, 0));
            // Output 1, the plane, is not checked here.
            Assert.Same(layout.Boundary, Gh.Out1<Curve>(c, 2));
            Assert.Equal("1-2", Gh.Out1<string>(c, 3));
            Assert.Equal(new[] { "A1", "A2" }, Ids<Apartment>(c, 4, a => a.Id));
            Assert.Same(llu, Gh.Out1<LLU>(c, 5));
            Assert.Equal(6000.0, Gh.Out1<double>(c, 6));
            Assert.Equal(1800.0, Gh.Out1<double>(c, 7));
            Assert.Equal(new[] { "W1" }, Ids<Wall>(c, 8, w => w.Id));
            Assert.Equal(Gh.Props("Этаж", "1"), Gh.Out1<Dictionary<string, string>>(c, 9));
            // The last output, index 10, holds the elements.
            Assert.Equal(new[] { "E1" }, Ids<Element>(c, 10, e => e.Id));
        }

        [Fact]
        public void DeconstructHBlockGivesEveryPart()
        {
            var hBlock = new HBlock("H1", Gh.At(500, 0), Rect(0, 0, 24000, 18000), 9)
            {
                Size = "8", StepsWidth = 3000, HBlockType = HBlockType.Corner, Properties = Gh.Props("Очередь", "1"),
                Levels = new List<Level> { new Level("L1", Plane.WorldXY, 3000) },
                Windows = new List<Window> { new Window(Gh.At(1000, 0)) },
                Facades = new List<Facade> { new Facade("F1", Plane.WorldXY) }, Elements = new List<Element> { El("E1") }
            };
            // The HBlock fills every property, so that each of the twelve outputs can be checked.
            var c = Gh.Solve<GhDeconstructHBlock>(new GH_HBlock(hBlock));

            Assert.Equal("H1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(500, 0, 0), Gh.Out1<Plane>(c, 1).Origin);
            Assert.Same(hBlock.Boundary, Gh.Out1<Curve>(c, 2));
            Assert.Equal(new[] { "L1" }, Ids<Level>(c, 3, l => l.Id));
            Assert.Single(Gh.Out(c, 4).Cast<Window>());
            Assert.Equal(9, Gh.Out1<int>(c, 5));
            Assert.Equal("8", Gh.Out1<string>(c, 6));
            Assert.Equal(3000.0, Gh.Out1<double>(c, 7));
            // HBlockType.Corner comes out as the number 2.0; the Edit HBlock fact maps input 2
            // back to Corner.
            Assert.Equal(2.0, Gh.Out1<double>(c, 8));
            Assert.Equal(new[] { "F1" }, Ids<Facade>(c, 9, f => f.Id));
            Assert.Equal(new[] { "E1" }, Ids<Element>(c, 10, e => e.Id));
            Assert.Equal(Gh.Props("Очередь", "1"), Gh.Out1<Dictionary<string, string>>(c, 11));
        }

        [Fact]
        public void DeconstructLevelGivesLayoutTypeAndProperties()
        {
            var layout = new FloorLayout("FL1", Plane.WorldXY, Rect(0, 0, 24000, 18000));
            // Constructor arguments: id, plane, height 3300, floor 3, properties, layout and type
            // School.
            var c = Gh.Solve<GhDeconstructLevel>(new GH_Level(new Level("L3", Gh.At(0, 0), 3300, 3, Gh.Props("h", "3300"), layout, LevelType.School)));

            Assert.Equal("L3", Gh.Out1<string>(c, 0));
            // Output 1, the plane, is not checked; height and floor number both come out as
            // doubles.
            Assert.Equal(3300.0, Gh.Out1<double>(c, 2));
            Assert.Equal(3.0, Gh.Out1<double>(c, 3));
            Assert.Same(layout, Gh.Out1<FloorLayout>(c, 4));
            // School comes out as 7; the Edit Level fact maps input 7 back to School.
            Assert.Equal(7, Gh.Out1<int>(c, 5));
            Assert.Equal(Gh.Props("h", "3300"), Gh.Out1<Dictionary<string, string>>(c, 6));
        }

        [Fact]
        public void DeconstructLLUGivesIdPlaneAndBoundary()
        {
            var boundary = Rect(9000, 0, 3000, 6000);
            var c = Gh.Solve<GhDeconstructLLU>(new GH_LLU(new LLU("LLU1", Gh.At(9000, 0), boundary)));

            Assert.Equal("LLU1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(9000, 0, 0), Gh.Out1<Plane>(c, 1).Origin);
            Assert.Same(boundary, Gh.Out1<Curve>(c, 2));
        }

        [Fact]
        public void DeconstructPropertiesGivesKeysAndValuesInStep()
        {
            // The dictionary holds a→1 and b→2.
            var c = Gh.Solve<GhDeconstructProperties>(new GH_Properties(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }));

            // Keys and values come out in the same order, so index k of both outputs forms one
            // pair.
            Assert.Equal(new object[] { "a", "b" }, Gh.Out(c, 0));
            Assert.Equal(new object[] { "1", "2" }, Gh.Out(c, 1));
        }

        [Fact]
        public void DeconstructRobotextGivesTextSettingsAndStyleName()
        {
            Gh.NewDoc();
            // A robotext that sets a style name, scale 2, three flags, both alignments and text
            // height 250.
            var c = Gh.Solve<GhDeconstructRobotext>(new GH_Robotext(
                new Robotext("R1", "Кв. 12", Gh.At(5, 5), "Default", 2, true, false, true, "Center", "Middle", 250)));

            Assert.Equal("R1", Gh.Out1<string>(c, 0));
            Assert.Equal("Кв. 12", Gh.Out1<string>(c, 1));
            Assert.Equal(new Point3d(5, 5, 0), Gh.Out1<Plane>(c, 2).Origin);
            Assert.Equal("Default", Gh.Out1<string>(c, 3));
            Assert.Equal(2.0, Gh.Out1<double>(c, 4));
            // Outputs 5 to 7 repeat the three flags, true, false, true, in argument order.
            Assert.Equal(new object[] { true, false, true }, new[] { 5, 6, 7 }.Select(i => Gh.Out1<object>(c, i)));
            Assert.Equal("Center", Gh.Out1<string>(c, 8));
            Assert.Equal("Middle", Gh.Out1<string>(c, 9));
            Assert.Equal(250.0, Gh.Out1<double>(c, 10));
            // The line length is the longest line's, so a text wrapped at 5 gives 5.
            Assert.Equal(6, Gh.Out1<int>(c, 11));
            // "aa bb\ncc\n" has lines of 5 and 2 characters, so 5 is expected.
            Assert.Equal(5, Gh.Out1<int>(Gh.Solve<GhDeconstructRobotext>(new GH_Robotext(new Robotext { TextObject = new TextEntity { PlainText = "aa bb\ncc\n" } })), 11));
        }

        [Fact]
        public void DeconstructSiteGivesBlocksElementsAndProperties()
        {
            // A UBlock built with null HBlocks is still output as one item with id U1.
            var c = Gh.Solve<GhDeconstructSite>(new GH_Site(new Site("S1", new List<UBlock> { new UBlock("U1", Plane.WorldXY, null) })
                { Elements = new List<Element> { El("E1") }, Properties = Gh.Props("Район", "7") }));

            Assert.Equal("S1", Gh.Out1<string>(c, 0));
            Assert.Equal(new[] { "U1" }, Ids<UBlock>(c, 1, u => u.Id));
            Assert.Equal(new[] { "E1" }, Ids<Element>(c, 2, e => e.Id));
            Assert.Equal(Gh.Props("Район", "7"), Gh.Out1<Dictionary<string, string>>(c, 3));
        }

        [Fact]
        public void DeconstructUBlockGivesSectionsElementsAndProperties()
        {
            // Two sections, of 9 and 12 floors, in this order.
            var hBlocks = new List<HBlock> { new HBlock("H1", Plane.WorldXY, Rect(0, 0, 10, 10), 9), new HBlock("H2", Plane.WorldXY, Rect(0, 0, 10, 10), 12) };
            var c = Gh.Solve<GhDeconstructUBlock>(new GH_UBlock(new UBlock("U1", Gh.At(100, 200), hBlocks)
                { Elements = new List<Element> { El("E1") }, Properties = Gh.Props("Квартал", "3") }));

            Assert.Equal("U1", Gh.Out1<string>(c, 0));
            Assert.Equal(new Point3d(100, 200, 0), Gh.Out1<Plane>(c, 1).Origin);
            Assert.Equal(new[] { "H1", "H2" }, Ids<HBlock>(c, 2, h => h.Id));
            Assert.Equal(new[] { "E1" }, Ids<Element>(c, 3, e => e.Id));
            Assert.Equal(Gh.Props("Квартал", "3"), Gh.Out1<Dictionary<string, string>>(c, 4));
        }

        [Fact]
        public void DeconstructWindowGivesInsolationTypeAndLivingAsNumbers()
        {
            var c = Gh.Solve<GhDeconstructWindow>(new GH_Window(new Window(Gh.At(1000, 0))
                { Insol = InsolationCheck.Maybe, WinType = WindowType.Balcony, Living = false }));

            Assert.Equal(new Point3d(1000, 0, 0), Gh.Out1<Plane>(c, 0).Origin);
            // Maybe comes out as 1 and Balcony as 1, the same codes that Construct Window turns
            // back into these values.
            Assert.Equal(1, Gh.Out1<int>(c, 1));
            Assert.Equal(1, Gh.Out1<int>(c, 2));
            Assert.False(Gh.Out1<bool>(c, 3));
        }

        // Edit Wall wired into Deconstruct Wall in a document, as a user chains them.
        [Fact]
        public void EditedWallReadsBackThroughDeconstructWall()
        {
            // The source wall has a closed 6000×200 rectangle and height 3000.
            var source = new Wall("W1", Gh.At(0, 0), Rect(0, 0, 6000, 200), 3000);
            var edit = new GhEditWall();
            var deconstruct = new GhDeconstructWall();
            // The base curve may be open; a height of 0 counts as not given.
            Gh.Set(edit, new GH_Wall(source), "W2", null, Open(), 0.0);
            // Edit's output 0 feeds Deconstruct's input 0, so Deconstruct reads the edited wall
            // through the wire, not from set data.
            deconstruct.Params.Input[0].AddSource(edit.Params.Output[0]);
            var doc = new GH_Document();
            // Both objects must be in the same document for the solution to run them in source
            // order.
            doc.AddObject(edit, false);
            doc.AddObject(deconstruct, false);
            // The argument true expires every object before solving, so both components run.
            doc.NewSolution(true);

            Assert.Equal("W2", Gh.Out1<string>(deconstruct, 0));
            Assert.Equal(Plane.WorldXY.Origin, Gh.Out1<Plane>(deconstruct, 1).Origin);
            // The open 6000 line replaces the 12400-long rectangle.
            Assert.Equal(6000, Gh.Out1<Curve>(deconstruct, 2).GetLength(), 6);
            // The height of 0 is not taken, so the source height 3000 is kept.
            Assert.Equal(3000.0, Gh.Out1<double>(deconstruct, 3));
            // The source keeps W1, so the edit worked on a copy.
            Assert.Equal("W1", source.Id);
        }

        [Fact]
        public void EditApartmentReplacesGivenPartsOfACopy()
        {
            var source = new Apartment { Id = "A1", Plane = Plane.WorldXY, AptGeometry = new AptGeometry("G1", Plane.WorldXY, Rect(0, 0, 1, 1)), Properties = Gh.Props("a", "1") };
            var geometry = new AptGeometry("G2", Plane.WorldXY, Rect(0, 0, 2, 2));
            // An empty id keeps the old one; an empty properties wrapper is not valid and is ignored.
            var result = Gh.Out1<Apartment>(Gh.Solve<GhEditApartment>(new GH_Apartment(source), "", Gh.At(3000, 0), new GH_AptGeometry(geometry), new GH_Properties()), 0);

            // The empty id keeps A1.
            Assert.Equal("A1", result.Id);
            Assert.Equal(new Point3d(3000, 0, 0), result.Plane.Origin);
            Assert.Same(geometry, result.AptGeometry);
            // The properties are still the source's a→1.
            Assert.Equal(Gh.Props("a", "1"), result.Properties);
            // The source's plane is unchanged, so the new plane went onto a copy.
            Assert.Equal(Plane.WorldXY, source.Plane);
        }

        [Fact]
        public void EditAptGeometrySetsGivenValues()
        {
            var source = new AptGeometry("G1", Plane.WorldXY, Rect(0, 0, 6000, 9000)) { AptCode = ApartmentLocation.CL, RoomsCount = 1, Area = 40, Euro = true };
            var boundary = Rect(0, 0, 7000, 9000);
            var room = El("R1");
            // A null item in a list is dropped.
            var result = Gh.Out1<AptGeometry>(Gh.Solve<GhEditAptGeometry>(new GH_AptGeometry(source), "G2", null, boundary, "MD", 3.0,
                new Point3d(3500, 0, 0), new object[] { new GH_Window(new Window(Gh.At(1, 1))), null }, new object[] { new GH_Element(room) }, 72.5, false), 0);

            // Every input but the plane is given.
            Assert.Equal("G2", result.Id);
            Assert.Same(boundary, result.Boundary);
            Assert.Equal(ApartmentLocation.MD, result.AptCode);
            // The rooms count 3.0 is stored as given.
            Assert.Equal(3.0, result.RoomsCount);
            Assert.Equal(new Point3d(3500, 0, 0), result.Door);
            Assert.Single(result.Windows);
            // The room element is passed through as the same instance.
            Assert.Same(room, result.Rooms.Single());
            Assert.Equal(72.5, result.Area);
            Assert.False(result.Euro);
            // The source keeps CL, so the new code went onto a copy.
            Assert.Equal(ApartmentLocation.CL, source.AptCode);
        }

        [Fact]
        public void EditAptGeometryKeepsOutlineForOpenCurveAndAreaForZero()
        {
            var source = new AptGeometry("G1", Plane.WorldXY, Rect(0, 0, 6000, 9000)) { Area = 40 };
            // Only an open curve and area 0.0 are given; the test expects both to be ignored.
            var result = Gh.Out1<AptGeometry>(Gh.Solve<GhEditAptGeometry>(new GH_AptGeometry(source), null, null, Open(), null, null, null, null, null, 0.0), 0);

            Assert.True(result.Boundary.IsClosed);
            // Area 0 keeps the source's 40.
            Assert.Equal(40, result.Area);
        }

        [Fact]
        public void EditCourtyardReplacesClosedBoundaryAndElements()
        {
            var source = new Courtyard("C1", Plane.WorldXY, Rect(0, 0, 100, 100)) { Elements = new List<Element> { El("E1") } };
            var boundary = Rect(0, 0, 200, 100);
            // Id, plane, a 200×100 boundary and one element replace the source's values.
            var result = Gh.Out1<Courtyard>(Gh.Solve<GHEditCourtyard>(new GH_Courtyard(source), "C2", Gh.At(5, 5), boundary, new object[] { new GH_Element(El("E2")) }), 0);

            Assert.Equal("C2", result.Id);
            Assert.Equal(new Point3d(5, 5, 0), result.Plane.Origin);
            Assert.Same(boundary, result.Boundary);
            // The element list is replaced as a whole; E1 is not kept.
            Assert.Equal(new[] { "E2" }, result.Elements.Select(e => e.Id));
        }

        [Fact]
        public void EditCourtyardKeepsBoundaryForOpenCurve()
        {
            var source = new Courtyard("C1", Plane.WorldXY, Rect(0, 0, 100, 100));
            // Only an open curve is given.
            var result = Gh.Out1<Courtyard>(Gh.Solve<GHEditCourtyard>(new GH_Courtyard(source), null, null, Open()), 0);

            // The open curve is ignored, so the source's 100×100 outline, 400 long, is kept.
            Assert.Equal(400, result.Boundary.GetLength(), 6);
        }

        [Fact]
        public void EditElementReplacesCurvesAndTexts()
        {
            var inner = Rect(10, 10, 5, 5);
            var text = new Robotext("T1", "Вход", Plane.WorldXY, null, 0, false, false, false, null, null, 0);
            // The empty id keeps E1; two 50×50 boundaries, one inner curve and one text are given.
            var result = Gh.Out1<Element>(Gh.Solve<GhEditElement>(new GH_Element(El("E1")), "", Gh.At(1, 2),
                new object[] { Rect(0, 0, 50, 50), Rect(60, 0, 50, 50) }, new object[] { inner }, new object[] { new GH_Robotext(text) }), 0);

            Assert.Equal("E1", result.Id);
            Assert.Equal(new Point3d(1, 2, 0), result.Plane.Origin);
            // Each boundary is 2·(50 + 50) = 200; rounding to six places removes floating noise
            // from the curve lengths.
            Assert.Equal(new[] { 200.0, 200.0 }, result.Boundary.Select(b => Math.Round(b.GetLength(), 6)));
            Assert.Same(inner, result.InnerCurves.Single());
            Assert.Same(text, result.Robotexts.Single());
        }

        [Fact]
        public void EditFloorLayoutReplacesListsAndKeepsCorridorForZero()
        {
            var source = new FloorLayout("FL1", Plane.WorldXY, Rect(0, 0, 24000, 18000), "1-2",
                new List<Apartment> { new Apartment { Id = "A1" }, new Apartment { Id = "A2" } }, null, 6000, 1800, null, null, null);
            var llu = new LLU("LLU1", Plane.WorldXY, Rect(0, 0, 3000, 6000));
            // The open boundary is ignored, the apartments list ends in null, the corridor
            // distance is 0 and the width is 2000.
            var result = Gh.Out1<FloorLayout>(Gh.Solve<GhEditFloorLayout>(new GH_FloorLayout(source), null, null, Open(), "3-1",
                new object[] { new GH_Apartment(new Apartment { Id = "A3" }), null }, new GH_LLU(llu), 0.0, 2000.0,
                new object[] { new GH_Wall(new Wall("W1", Plane.WorldXY, Open(), 3000)) }, new GH_Properties(Gh.Props("k", "v")), new object[] { new GH_Element(El("E1")) }), 0);

            Assert.Equal("FL1", result.Id);
            // The open curve leaves the source's closed boundary in place.
            Assert.True(result.Boundary.IsClosed);
            Assert.Equal("3-1", result.LevelCode);
            Assert.Equal(new[] { "A3" }, result.Apartments.Select(a => a.Id));
            Assert.Same(llu, result.LLU);
            // A distance of 0 keeps the source's 6000.
            Assert.Equal(6000, result.CorridorDistance);
            Assert.Equal(2000, result.CorridorWidth);
            Assert.Equal("W1", result.Walls.Single().Id);
            Assert.Equal(Gh.Props("k", "v"), result.Properties);
            Assert.Equal("E1", result.Elements.Single().Id);
            // The source still holds its two apartments.
            Assert.Equal(2, source.Apartments.Count);
        }

        [Fact]
        public void EditHBlockSetsGivenValuesAndKeepsFloorsForZero()
        {
            var source = new HBlock("H1", Plane.WorldXY, Rect(0, 0, 24000, 18000), 9) { Size = "8", StepsWidth = 3000, HBlockType = HBlockType.Regular };
            // The open curve keeps the boundary, 0 floors keeps 9, and type 2 is expected to
            // become Corner.
            var result = Gh.Out1<HBlock>(Gh.Solve<GhEditHBlock>(new GH_HBlock(source), "H2", Gh.At(0, 100), Open(),
                new object[] { new GH_Level(new Level("L1", Plane.WorldXY, 3000)) }, new object[] { new GH_Window(new Window(Gh.At(0, 0))) },
                0, "6", 3300.0, 2, new object[] { new GH_Facade(new Facade("F1", Plane.WorldXY)) }, new object[] { new GH_Element(El("E1")) },
                new GH_Properties(Gh.Props("k", "v"))), 0);

            Assert.Equal("H2", result.Id);
            Assert.Equal(new Point3d(0, 100, 0), result.Plane.Origin);
            // The boundary is the same instance as the source's.
            Assert.Same(source.Boundary, result.Boundary);
            Assert.Equal("L1", result.Levels.Single().Id);
            Assert.Single(result.Windows);
            Assert.Equal(9, result.TotalFloors);
            Assert.Equal("6", result.Size);
            Assert.Equal(3300, result.StepsWidth);
            Assert.Equal(HBlockType.Corner, result.HBlockType);
            Assert.Equal("F1", result.Facades.Single().Id);
            Assert.Equal("E1", result.Elements.Single().Id);
            Assert.Equal(Gh.Props("k", "v"), result.Properties);
            Assert.Equal("H1", source.Id);
        }

        [Fact]
        public void EditLevelSetsTypeAndKeepsFloorNumberForZero()
        {
            var layout = new FloorLayout("FL2", Plane.WorldXY, Rect(0, 0, 1, 1));
            var source = new Level("L1", Plane.WorldXY, 3000, 1, null, null, LevelType.Residential);
            // Floor number 0.0 is expected to keep 1, and type 7 to become School.
            var result = Gh.Out1<Level>(Gh.Solve<GhEditLevel>(new GH_Level(source), "L2", Gh.At(0, 3000), 3300.0, 0.0,
                new GH_FloorLayout(layout), 7, new GH_Properties(Gh.Props("k", "v"))), 0);

            Assert.Equal("L2", result.Id);
            Assert.Equal(new Point3d(0, 3000, 0), result.Plane.Origin);
            Assert.Equal(3300, result.Height);
            Assert.Equal(1, result.FloorNumber);
            Assert.Same(layout, result.FloorLayout);
            Assert.Equal(LevelType.School, result.LvlType);
            Assert.Equal(Gh.Props("k", "v"), result.Properties);
        }

        [Fact]
        public void EditLevelRefusesTypeOutsideTheEnum()
        {
            // Type 12 lies past the 0 to 11 range.
            var c = Gh.Solve<GhEditLevel>(new GH_Level(new Level("L1", Plane.WorldXY, 3000)), "L2", null, null, null, null, 12);

            // Only the start of the single message is compared.
            Assert.StartsWith("Тип уровня может быть в пределах от 0 до 11: 0 - жилье", Gh.Messages(c).Single());
            Assert.Empty(Gh.Out(c, 0));
        }

        [Fact]
        public void EditPropertiesReplacesAndAddsKeys()
        {
            var source = new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" };
            // Keys b and c with values 20 and 30: b is replaced, c is added and a is kept.
            var result = Gh.Out1<Dictionary<string, string>>(Gh.Solve<GhEditProperties>(new GH_Properties(source), new object[] { "b", "c" }, new object[] { "20", "30" }), 0);

            Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "20", ["c"] = "30" }, result);
            // The source dictionary is unchanged, so the edit worked on a copy.
            Assert.Equal("2", source["b"]);
        }

        [Fact]
        public void EditPropertiesRefusesKeysWithoutValues()
        {
            // Two keys with one value.
            var c = Gh.Solve<GhEditProperties>(new GH_Properties(Gh.Props("a", "1")), new object[] { "a", "b" }, new object[] { "1" });

            // The error text starts with the "Solution exception:" prefix ahead of the message.
            Assert.Equal(new[] { "Solution exception:Количество ключей и значений должно совпадать" }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
            Assert.Empty(Gh.Out(c, 0));
        }

        [Fact]
        public void EditRobotextKeepsUnconnectedFieldsAndWrapsNewText()
        {
            Gh.NewDoc();
            var source = new Robotext("R1", "Кв. 12", Gh.At(5, 5), "Default", 2, true, false, false, "Center", "Middle", 250);
            // Most inputs are null and keep the source's values; the new text, one flag set to
            // true, vertical alignment "Top" and line length 10 are given.
            var c = Gh.Solve<GhEditRobotext>(new GH_Robotext(source), null, "Новый текст длинный", null, null,
                null, null, true, null, null, "Top", null, 10);
            var text = Gh.Out1<Robotext>(c, 0).TextObject;

            Assert.Equal("R1", Gh.Out1<Robotext>(c, 0).Id);
            // With length 10, the words of 5, 5 and 7 characters go on separate lines, since any
            // two joined with a space exceed 10 (5 + 1 + 5 = 11); each line ends in "\n".
            Assert.Equal("Новый\nтекст\nдлинный\n", text.PlainText);
            Assert.Equal(new Point3d(5, 5, 0), text.Plane.Origin);
            Assert.Equal(2, text.DimensionScale);
            Assert.Equal(250, text.TextHeight);
            Assert.True(text.IsAllItalic() && text.IsAllBold());
            Assert.Equal(TextHorizontalAlignment.Center, text.TextHorizontalAlignment);
            Assert.Equal(TextVerticalAlignment.Top, text.TextVerticalAlignment);
            // The source text is unchanged.
            Assert.Equal("Кв. 12", source.TextObject.PlainText);
        }

        [Fact]
        public void EditSiteReplacesOnlyTheGivenId()
        {
            var source = new Site("S1", new List<UBlock> { new UBlock("U1", Plane.WorldXY, null) });
            // Only the id is given.
            var result = Gh.Out1<Site>(Gh.Solve<GhEditSite>(new GH_Site(source), "S2"), 0);

            Assert.Equal("S2", result.Id);
            // The source's UBlock list is kept.
            Assert.Equal("U1", result.UBlocks.Single().Id);
        }

        [Fact]
        public void EditSiteReplacesBlocksElementsAndProperties()
        {
            var source = new Site("S1", new List<UBlock> { new UBlock("U1", Plane.WorldXY, null) }) { Properties = Gh.Props("a", "1") };
            // A null id keeps S1, the UBlock list ends in null, and one element and new properties
            // are given.
            var result = Gh.Out1<Site>(Gh.Solve<GhEditSite>(new GH_Site(source), null, new object[] { new GH_UBlock(new UBlock("U2", Plane.WorldXY, null)), null },
                new object[] { new GH_Element(El("E1")) }, new GH_Properties(Gh.Props("b", "2"))), 0);

            Assert.Equal("S1", result.Id);
            Assert.Equal(new[] { "U2" }, result.UBlocks.Select(u => u.Id));
            Assert.Equal("E1", result.Elements.Single().Id);
            // The properties are replaced as a whole, so the source's "a" is not kept.
            Assert.Equal(Gh.Props("b", "2"), result.Properties);
        }

        [Fact]
        public void EditUBlockReplacesSectionsAndKeepsPlaneForInvalidPlane()
        {
            var source = new UBlock("U1", Gh.At(1, 1), new List<HBlock> { new HBlock("H1", Plane.WorldXY, Rect(0, 0, 1, 1), 9) });
            // Plane.Unset is not taken; the HBlocks list starts with a null, which is dropped.
            var result = Gh.Out1<UBlock>(Gh.Solve<GhEditUBlock>(new GH_UBlock(source), "U2", Plane.Unset,
                new object[] { null, new GH_HBlock(new HBlock("H2", Plane.WorldXY, Rect(0, 0, 1, 1), 5)) }, new object[] { new GH_Element(El("E1")) },
                new GH_Properties(Gh.Props("k", "v"))), 0);

            Assert.Equal("U2", result.Id);
            // The source plane at (1, 1) is kept.
            Assert.Equal(new Point3d(1, 1, 0), result.Plane.Origin);
            Assert.Equal(new[] { "H2" }, result.HBlocks.Select(h => h.Id));
            Assert.Equal("E1", result.Elements.Single().Id);
            Assert.Equal(Gh.Props("k", "v"), result.Properties);
            // The source still holds H1.
            Assert.Equal("H1", source.HBlocks.Single().Id);
        }

        [Fact]
        public void EditWindowSetsTypeAndLivingAndKeepsInsolationOutOfRange()
        {
            var source = new Window(Gh.At(0, 0)) { Insol = InsolationCheck.OK, Living = true };
            // Insolation 5 is out of range and is ignored; type 1 becomes Balcony and living
            // becomes false.
            var result = Gh.Out1<Window>(Gh.Solve<GhEditWindow>(new GH_Window(source), Gh.At(2, 0), 5, 1, false), 0);

            Assert.Equal(new Point3d(2, 0, 0), result.Plane.Origin);
            Assert.Equal(InsolationCheck.OK, result.Insol);
            Assert.Equal(WindowType.Balcony, result.WinType);
            Assert.False(result.Living);
            // The source keeps living true, so the edit worked on a copy.
            Assert.True(source.Living);
        }

        [Fact]
        public void EditWindowSetsInsolationInRange()
        {
            // Only insolation 1 is given after the goo; it maps to Maybe.
            var result = Gh.Out1<Window>(Gh.Solve<GhEditWindow>(new GH_Window(new Window(Gh.At(0, 0))), null, 1), 0);

            Assert.Equal(InsolationCheck.Maybe, result.Insol);
        }

        // The first commit holds no logic that updates module codes: the component answers an empty HBlock.
        [Fact]
        public void UpdateModuleCodesAnswersANewHBlock()
        {
            var c = Gh.Solve<GhUpdateModuleCodes>(new GH_HBlock(new HBlock("H1", Plane.WorldXY, Rect(0, 0, 1, 1), 9)), new object[] { new ModuleLayout() });

            // The output is read as object and IsType checks that it is exactly an HBlock.
            var result = Assert.IsType<HBlock>(Gh.Out1<object>(c, 0));
            // The HBlock has no id, so it is not the source H1.
            Assert.Null(result.Id);
        }
    }
}
