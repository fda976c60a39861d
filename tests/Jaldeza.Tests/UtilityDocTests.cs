/*
 * Runs the Grasshopper components that read or change the active Rhino document: importing blocks
 * from .3dm libraries, listing which library holds each block name, swapping section outlines for
 * blocks, and following selection through document events. Libraries are written with Rhino3dm,
 * which is reached through the R3dm alias because its namespaces match RhinoCommon's. They go into
 * a temporary folder that Dispose deletes. Results are read from component outputs and messages,
 * and from the document's objects, layers and instance definitions.
 */
extern alias R3dm;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using Jaldeza.Utility;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using VelviNix;
using Xunit;
using R3 = R3dm::Rhino;

namespace Jaldeza.Tests
{
    /// <summary>Components that work on the active document: each test starts a new one.</summary>
    public class UtilityDocTests : IDisposable
    {
        readonly RhinoDoc _doc = Gh.NewDoc();
        /// <summary>
        /// A folder unique to this test instance, so each test writes its libraries apart from the
        /// others.
        /// </summary>
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jaldeza-blocks-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>A block library written with Rhino3dm: each block is a 1000 x 2000 triangle on layer "Walls".</summary>
        string Library(string name, params string[] blocks)
        {
            var path = Path.Combine(_dir, name);
            using (var file = new R3.FileIO.File3dm())
            {
                int layer = file.AllLayers.AddLayer("Walls", Color.Red);
                // Four points with the last equal to the first make a closed triangle; its third
                // vertex is (1000, 2000, 0).
                var points = new[] { new R3.Geometry.Point3d(0, 0, 0), new R3.Geometry.Point3d(1000, 0, 0), new R3.Geometry.Point3d(1000, 2000, 0), new R3.Geometry.Point3d(0, 0, 0) };
                // Each named block gets the same triangle as its only member, with attributes that
                // put it on Walls.
                foreach (var block in blocks)
                    file.AllInstanceDefinitions.Add(block, "", R3.Geometry.Point3d.Origin, new R3.Geometry.GeometryBase[] { new R3.Geometry.PolylineCurve(points) },
                        new[] { new R3.DocObjects.ObjectAttributes { LayerIndex = layer } });
                // Write returns false on failure, so a library that could not be written stops the
                // test here.
                Assert.True(file.Write(path, 0));
            }
            return path;
        }

        static Point3d Moved(Point3d p, Transform xform)
        {
            // Point3d is a struct, so Transform changes only this copy, which is then returned,
            // and the caller's point stays as it was.
            p.Transform(xform);
            return p;
        }

        [Fact]
        public void ImportBlocksPlacesBlockFromLibraryOnLayer()
        {
            var lib = Library("doors.3dm", "Window", "Door");
            // The plane's X axis points along world Y and its Y axis along world -X, so a block
            // point (x, y) lands at (5000 - y, x).
            var plane = new Plane(new Point3d(5000, 0, 0), new Vector3d(0, 1, 0), new Vector3d(-1, 0, 0));

            var c = Gh.Solve<GhImportBlocks>(new object[] { lib }, "Door", plane, "Facade::Doors", true);

            Assert.Equal("Добавлен блок Door", Gh.Out1<string>(c, 0));
            var placed = Assert.IsType<InstanceObject>(_doc.Objects.Single());
            Assert.Equal("Door", placed.InstanceDefinition.Name);
            // The import creates the nested layer Facade::Doors in the document and puts the
            // instance on it.
            Assert.Equal("Facade::Doors", _doc.Layers.FindIndex(placed.Attributes.LayerIndex).FullPath);
            // Block point (1000, 0, 0) lands at (5000 - 0, 1000, 0), the origin moved 1000 along
            // the plane's X axis.
            Assert.Equal(new Point3d(5000, 1000, 0), Moved(new Point3d(1000, 0, 0), placed.InstanceXform));
            var member = placed.InstanceDefinition.GetObjects().Single();
            Assert.Equal("Walls", _doc.Layers.FindIndex(member.Attributes.LayerIndex).FullPath);
            // Parameter 2 on a polyline curve is its third vertex, so the member kept the
            // library's coordinates.
            Assert.Equal(new Point3d(1000, 2000, 0), ((Curve)member.Geometry).PointAt(2));

            // Now the document has it: the library is not read again.
            File.Delete(lib);
            // The library file is gone, so this second import can succeed only from the definition
            // already in the document.
            c = Gh.Solve<GhImportBlocks>(new object[] { lib }, "Door", Plane.WorldXY, "Facade::Doors", true);
            Assert.Equal("Добавлен блок Door", Gh.Out1<string>(c, 0));
            // There are two instances but only one definition, so the existing Door definition was
            // reused.
            Assert.Equal(2, _doc.Objects.Count());
            Assert.Single(_doc.InstanceDefinitions.GetList(true));

            // Objects on a sublayer keep its path: it goes under the document's own "Walls".
            var gates = Path.Combine(_dir, "gates.3dm");
            using (var file = new R3.FileIO.File3dm())
            {
                // Walls is added first so that Brick can be made its child through the id of
                // Walls.
                var walls = file.AllLayers.FindIndex(file.AllLayers.AddLayer("Walls", Color.Red)).Id;
                var brick = new R3.DocObjects.ObjectAttributes { LayerIndex = file.AllLayers.AddLayer("Brick", Color.Blue, walls) };
                var posts = new R3.Geometry.GeometryBase[] { new R3.Geometry.LineCurve(new R3.Geometry.Point3d(0, 0, 0), new R3.Geometry.Point3d(0, 2000, 0)), new R3.Geometry.LineCurve(new R3.Geometry.Point3d(3000, 0, 0), new R3.Geometry.Point3d(3000, 2000, 0)) };
                file.AllInstanceDefinitions.Add("Gate", "", R3.Geometry.Point3d.Origin, posts, new[] { brick, brick });
                Assert.True(file.Write(gates, 0));
            }
            // The Gate's members sit on Walls::Brick in the library; the import keeps that nesting
            // and Brick's blue colour.
            c = Gh.Solve<GhImportBlocks>(new object[] { gates }, "Gate", Plane.WorldXY, "Facade::Doors", true);
            Assert.Equal("Добавлен блок Gate", Gh.Out1<string>(c, 0));
            var gate = _doc.InstanceDefinitions.Find("Gate").GetObjects();
            Assert.Equal(new[] { "Walls::Brick", "Walls::Brick" }, gate.Select(o => _doc.Layers.FindIndex(o.Attributes.LayerIndex)?.FullPath));
            Assert.Equal(Color.Blue.ToArgb(), _doc.Layers.FindIndex(gate[0].Attributes.LayerIndex).Color.ToArgb());
        }

        [Theory]
        [InlineData("Gate", true, "Блок Gate не найден")]
        [InlineData("Door", false, null)]
        public void ImportBlocksAddsNothingUnlessFoundAndBaked(string block, bool bake, string message)
        {
            // Each case has one reason to add nothing: Gate is not in a library that holds only
            // Door, and Door is found but bake is false, which also gives no message.
            var c = Gh.Solve<GhImportBlocks>(new object[] { Library("doors.3dm", "Door") }, block, Plane.WorldXY, "Doors", bake);
            Assert.Equal(message, Gh.Out1<string>(c, 0));
            Assert.Empty(_doc.Objects);
            Assert.Empty(_doc.InstanceDefinitions.GetList(true));
        }

        [Fact]
        public void ReadBlockLibsMapsBlockNamesToTheirLibrary()
        {
            var a = Library("a.3dm", "Door", "Window");
            var b = Library("b.3dm", "Gate");
            var missing = Path.Combine(_dir, "c.3dm");

            // The cast makes the whole array a single input value instead of the params array of
            // arguments.
            var c = Gh.Solve<ReadBlockLibs>((object)new object[] { a, missing, b });

            var map = Gh.Out1<Dictionary<string, string>>(c, 0);
            // The missing file adds no names; Door and Window come from a and Gate from b.
            Assert.Equal(new[] { "Door", "Gate", "Window" }, map.Keys.OrderBy(k => k));
            Assert.Equal(new[] { a, b, a }, map.OrderBy(p => p.Key).Select(p => p.Value));
            // The missing path gives one message naming it, and the other two files are still
            // read.
            Assert.Equal(new[] { "Не найден файл " + missing }, Gh.Messages(c));
            Assert.Empty(_doc.InstanceDefinitions.GetList(true)); // libraries are read in their own documents

            // One name in two libraries: the first library keeps it.
            c = Gh.Solve<ReadBlockLibs>((object)new object[] { a, Library("a2.3dm", "Door") });
            // Door is in both a and a2; the map keeps a, and the clash raises no error.
            Assert.Equal(a, Gh.Out1<Dictionary<string, string>>(c, 0)["Door"]);
            Assert.Empty(Gh.Messages(c, GH_RuntimeMessageLevel.Error));
        }

        [Theory]
        [InlineData("5", 1000)]
        [InlineData("5R", -1000)] // mirrored across the section's X axis
        public void ReplaceCurvesWithBlocksSwapsOutlineForBlock(string size, double x)
        {
            // This plane is turned like the one in the import test, and its origin is far from the
            // world origin, so the block must follow the section's plane.
            var plane = new Plane(new Point3d(100000, 50000, 0), new Vector3d(0, 1, 0), new Vector3d(-1, 0, 0));
            // The definition named H1,2 is a 20000 x 12000 rectangle placed at the world origin.
            Assert.True(_doc.InstanceDefinitions.Add("H1,2", "", "", "", Point3d.Origin, new[] { Gh.Rect(Plane.WorldXY, 20000, 12000) }, null) >= 0);
            var outlines = new ObjectAttributes { LayerIndex = _doc.Layers.Add("Outlines", Color.Red) };
            // Two outlines of the same size go on the Outlines layer: one at the section's plane,
            // the other at the world origin.
            var outline = _doc.Objects.AddCurve(Gh.Rect(plane, 20000, 12000), outlines);
            var other = _doc.Objects.AddCurve(Gh.Rect(Plane.WorldXY, 20000, 12000), outlines);
            var hb = new HBlock("S", plane, Gh.Rect(plane, 20000, 12000), 5) { Size = size, Properties = new Dictionary<string, string> { { "idSection", "S_5" } } };
            var candidates = new object[]
            {
                new GH_HBlock(new HBlock("H9", Plane.WorldXY, Gh.Rect(Plane.WorldXY, 10000, 10000), 5)),  // 40000 long: too far from 64000
                new GH_HBlock(new HBlock("H1.2", Plane.WorldXY, Gh.Rect(Plane.WorldXY, 20200, 12000), 5)), // 64400: within 500
            };

            // Of the candidates only H1.2 is within 500 of the section's length, and the block
            // placed is the definition H1,2, as asserted below.
            Gh.Solve<GhReplaceCurvesWithBlocks>(new GH_HBlock(hb), candidates, "Outlines", "Blocks", true);

            var block = Assert.IsType<InstanceObject>(_doc.Objects.Single(o => o.Id != other));
            // The outline at the section's plane is deleted while the other is left, which is why
            // the single remaining object is found by excluding it.
            Assert.Null(_doc.Objects.FindId(outline));
            Assert.Equal("H1,2", block.InstanceDefinition.Name);
            Assert.Equal("Blocks", _doc.Layers.FindIndex(block.Attributes.LayerIndex).Name);
            // The section's idSection property is copied onto the block as a user string.
            Assert.Equal("S_5", block.Attributes.GetUserString("idSection"));
            // For size 5 the block point (1000, 1000) lands at plane.PointAt(1000, 1000); for 5R
            // its x is negated, giving plane.PointAt(-1000, 1000).
            Assert.Equal(plane.PointAt(x, 1000), Moved(new Point3d(1000, 1000, 0), block.InstanceXform));
        }

        [Fact]
        public void SelectionListenerResolvesOnDocumentEvents()
        {
            // Only curve should be reported: it is a curve on Sections, while elsewhere is on the
            // default layer and mesh is not a curve.
            var sections = new ObjectAttributes { LayerIndex = _doc.Layers.Add("Sections", Color.Black) };
            var curve = _doc.Objects.AddCurve(Gh.Rect(Plane.WorldXY, 10, 10), sections);
            var elsewhere = _doc.Objects.AddCurve(Gh.Rect(Plane.WorldXY, 10, 10), null);
            var mesh = _doc.Objects.AddMesh(Util.GetMeshes(new[] { new HBlock("H", Plane.WorldXY, Gh.Rect(Plane.WorldXY, 10, 10), 1) }).Single(), sections);
            var listener = new SelectionListener_Component();
            Gh.Set(listener, "Sections", "Curve", true);
            var gh = new GH_Document();
            gh.AddObject(listener, false);
            gh.NewSolution(true);
            Func<IEnumerable<object>> output = () => Gh.Out(listener, 0);
            // The output is the selected object's id as text.
            var selected = new[] { curve.ToString() };
            try
            {
                Assert.Empty(output());
                _doc.Objects.Select(new[] { curve, elsewhere, mesh }); // only the curve on the layer passes
                Assert.Equal(selected, output());
                _doc.Objects.UnselectAll();
                Assert.Empty(output());

                // While objects move, selection is not followed; idle listens again.
                _doc.Objects.Transform(curve, Transform.Translation(new Vector3d(5, 0, 0)), true);
                _doc.Objects.Select(new[] { curve });
                Assert.Empty(output());
                RhinoApp.RaiseIdle();
                // Deselecting and selecting again makes a fresh selection event now that Idle has
                // passed.
                _doc.Objects.Select(new[] { curve }, false);
                _doc.Objects.Select(new[] { curve });
                Assert.Equal(selected, output());

                // Undo and delete re-read the selection when idle.
                Command.RaiseUndoRedo(true, false);
                _doc.Objects.UnselectAll();
                Assert.Equal(selected, output());
                RhinoApp.RaiseIdle();
                Assert.Empty(output());

                _doc.Objects.Select(new[] { curve });
                // Deleting the selected curve leaves the old output in place until Idle re-reads
                // the selection.
                _doc.Objects.Delete(curve, true);
                Assert.Equal(selected, output());
                RhinoApp.RaiseIdle();
                Assert.Empty(output());
            }
            finally
            {
                // Runs even when an assertion fails, so the listener is always switched off before
                // the test ends.
                Gh.Set(listener, null, null, false); // the document's events are static
                gh.NewSolution(false);
            }
        }

        [Fact]
        public void SelectionListenerWarnsOfUnknownLayersAndTypes()
        {
            // An unknown layer and an unknown type name each add a message, the layer's first,
            // even with the switch set to false.
            var c = Gh.Solve<SelectionListener_Component>("Nowhere", "Curves", false);
            Assert.Equal(new[] { "Слой Nowhere не найден!", "Типа Curves не существует!" }, Gh.Messages(c));
        }
    }
}
