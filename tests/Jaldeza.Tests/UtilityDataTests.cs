using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DbConnector;
using DbConnector.Elements;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using Jaldeza.Kvart;
using Jaldeza.Utility;
using Rhino;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    // Level codes read the apartments' module codes from MongoDB (CL_1101 is stored by MongoFixture).
    [Collection(MongoFixture.Name)]
    public class UtilityLevelCodeTests
    {
        // 10500 x 6000 mm, three steps long.
        static HBlock Section(Dictionary<string, string> properties) =>
            new HBlock("H1", Plane.WorldXY, new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(0, 6000, 0), new Point3d(10500, 6000, 0), new Point3d(10500, 0, 0), new Point3d(0, 0, 0) }).ToNurbsCurve(), 2)
            {
                HBlockType = HBlockType.Regular, Size = "3", Properties = properties,
                Levels = new List<Level> { new Level("1", Plane.WorldXY, 3000), new Level("2", new Plane(new Point3d(0, 0, 3000), Vector3d.ZAxis), 3000) },
            };

        [Fact]
        public void CreateLevelGivesEveryLevelTheCodesLayout()
        {
            var code = new StringToLevelCodeGH();
            var create = new GhCreateLevel_Component();
            var flats = new[] { "2K_CL_1101_L(6000)_B(3300,3600)_(BL1,BL1)_0", "2K_CR_0111_R(6000)_B(3600,3900)_(BR1,BR1)_0" };
            Gh.Set(code, "Regular_3:" + string.Join(";", flats));
            var input = Section(null);
            Gh.Set(create, null, new GH_HBlock(input));
            create.Params.Input[0].AddSource(code.Params.Output[0]);
            var doc = new GH_Document();
            doc.AddObject(code, false);
            doc.AddObject(create, false);
            doc.NewSolution(true);

            var hb = Gh.Out1<HBlock>(create, 0);
            var layout = hb.Levels[0].FloorLayout;
            Assert.Same(layout, hb.Levels[1].FloorLayout);
            Assert.Equal(flats, layout.Apartments.Select(a => a.Id));
            Assert.Equal(Point3d.Origin, layout.Apartments[0].Plane.Origin);
            Assert.All(input.Levels, l => Assert.Null(l.FloorLayout)); // the input block is copied, not changed
        }

        [Theory]
        [InlineData("S_1_6000_5800", 6000, 5800, 0)]
        [InlineData(null, 6520, 6520, 1)]
        public void LevelCodeOptionsFillTheSectionWithSteps(string idSection, double first, double last, int warnings)
        {
            var properties = new Dictionary<string, string>();
            if (idSection != null) properties["idSection"] = idSection;

            var c = Gh.Solve<GhLevelCodeOptionsGenerator>(new GH_HBlock(Section(properties)), "Regular_3:CL_1101", new AptConfiguration());

            // Steps of 3300..4200 filling 10500 in three: 3300+3300+3900 and 3300+3600+3600 in every order;
            // the two-step flat takes the first two. Vertical: above corridor, 2230, below corridor.
            var options = Gh.Out(c, 0).Cast<LevelCode>().Select(lc => lc.PlacedAptContainers.Single().AptContainer).ToList();
            Assert.Equal(new[] { "3300,3300", "3300,3600", "3300,3900", "3600,3300", "3600,3600", "3900,3300" }, options.Select(o => string.Join(",", o.HorizontalSteps)));
            Assert.All(options, o => Assert.Equal(new[] { first, 2230, last }, o.VerticalSteps));
            Assert.Equal(warnings, Gh.Messages(c).Count);

            // A section turned and moved on the site has the same sides, to within rounding.
            var turned = Section(properties);
            var plane = Plane.WorldXY;
            plane.Rotate(0.3, Vector3d.ZAxis);
            plane.Origin = new Point3d(12345.6, 78901.2, 0);
            turned.Boundary.Transform(Transform.PlaneToPlane(Plane.WorldXY, plane));
            Assert.Equal(options.Count, Gh.Out(Gh.Solve<GhLevelCodeOptionsGenerator>(new GH_HBlock(turned), "Regular_3:CL_1101", new AptConfiguration()), 0).Count);
        }
    }

    // DataBase is all static: these belong to the DbConnector tests' collection.
    [Collection("DataBase")]
    public class UtilityFacadeDbTests : IDisposable
    {
        readonly DirectoryInfo _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jaldeza-facade-" + Guid.NewGuid().ToString("N")));
        readonly string _models;
        readonly string _db;

        // Library: a door, a window and W1, whose model W1_900_1500.3dm is there already.
        public UtilityFacadeDbTests()
        {
            _models = _dir.CreateSubdirectory("3dm").FullName;
            File.WriteAllText(Path.Combine(_models, "W1_900_1500.3dm"), "");
            _db = Path.Combine(_dir.FullName, "facade.db");
            DataBase.InitializeDataBase(new FileInfo(_db));
            Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Door", 900, 2100), new("W1", 900, 1500), new("Window", 1200, 1500) }));
        }

        public void Dispose() => _dir.Delete(true);

        [Fact]
        public void FacadeDatabaseListsEachElementToModelOnce()
        {
            var c = Gh.Solve<GhFacadeDatabase>(_db, _models, true);

            Assert.Equal(new[] { "Door", "Window" }, Gh.Out(c, 0));
            Assert.Equal(new[] { "900", "1200" }, Gh.Out(c, 1));
            Assert.Equal(new[] { "2100", "1500" }, Gh.Out(c, 2));
            Assert.All(DataBase.Collection, e => Assert.True(e.IsCreated)); // W1 too, though it is not listed

            DataBase.MarkAsNotCreated(DataBase.Collection);
            c.ExpireSolution(true);
            Assert.Empty(Gh.Out(c, 0));

            Gh.Set(c, null, null, false);
            c.ExpireSolution(true);
            Assert.All(c.Params.Output, p => Assert.Equal(0, p.VolatileData.DataCount));
            Assert.All(DataBase.Collection, e => Assert.False(e.IsCreated));
        }

        string Command(string name, int width, int height) =>
            $"-GrasshopperPlayer \"make.gh\" \"{name}\" Enter {width} Enter {height} Enter \"families\" Enter \"{_models}\" Enter";

        static string[] Scripts()
        {
            lock (RhinoApp.RecordedScripts) return RhinoApp.RecordedScripts.ToArray();
        }

        [Fact]
        public void FacadeDatabaseListenerRunsPlayerForNewElements()
        {
            lock (RhinoApp.RecordedScripts) RhinoApp.RecordedScripts.Clear();
            Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Bad\"Name", 1, 1) }));
            Thread.Sleep(500); // this change is not listened to
            var c = Gh.Solve<GhFacadeDatabaseListener>(_db, "families", _models, "make.gh", true);
            // A change solves the listener again on the watcher's thread, through DataBase's one connection:
            // wait until its output stops changing.
            Func<string> output = () => { try { return string.Join(",", Gh.Out(c, 0)); } catch (Exception) { return null; } };
            Action settle = () =>
            {
                for (int i = 0; i < 10; i++)
                {
                    var before = output();
                    Thread.Sleep(1500);
                    if (output() == before) return;
                }
            };
            try
            {
                settle();
                Assert.Equal(new[] { Command("Door", 900, 2100), Command("Window", 1200, 1500) }, Scripts());
                // W1 has its model; a name with a quote cannot go into the command.
                Assert.Equal(new[] { true, false, true, false }, DataBase.Collection.Select(e => e.IsCreated));

                // A row added by another program changes the file: the listener solves again by itself,
                // and once more for its own marking, which finds nothing new.
                Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Gate", 3000, 2400) }));
                Assert.True(SpinWait.SpinUntil(() => Scripts().Length == 3, TimeSpan.FromSeconds(10)));
                settle();
                Assert.Equal(Command("Gate", 3000, 2400), Scripts().Last());
                Assert.Equal("False", output());

                Gh.Set(c, null, null, null, null, false);
                c.ExpireSolution(true);
                Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Fence", 2000, 1200) }));
                Thread.Sleep(1500);
                Assert.DoesNotContain(Command("Fence", 2000, 1200), Scripts());

                // Deleted from its document it hears no changes; added back it listens again; in a
                // closed document it hears none.
                var doc = new GH_Document();
                Gh.Set(c, null, null, null, null, true);
                doc.AddObject(c, true);
                settle();
                doc.RemoveObject(c, false);
                Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Gate2", 1000, 2000) }));
                Thread.Sleep(1500);
                Assert.DoesNotContain(Command("Gate2", 1000, 2000), Scripts());
                doc.AddObject(c, true);
                settle();
                doc.Context = GH_DocumentContext.Close;
                Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Gate3", 1000, 2000) }));
                Thread.Sleep(1500);
                Assert.Equal(new[] { Command("Fence", 2000, 1200), Command("Gate2", 1000, 2000) }, Scripts().Skip(3));
            }
            finally
            {
                Gh.Set(c, null, null, null, null, false);
                c.ExpireSolution(true);
                settle(); // before the folder goes
            }
        }
    }
}
