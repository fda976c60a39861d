using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Utility;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Facades;
using Xunit;

namespace Jaldeza.Tests
{
    public class UtilityTests
    {
        // The WPF sign-in window cannot load under Mono, so Start = true ends where the window would open.
        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 1)]
        public void AuthorizationStartsSignInOnlyWhenAsked(bool start, int errors)
        {
            var c = Gh.Solve<Authorization>(start);
            Assert.Equal(errors, Gh.Messages(c, GH_RuntimeMessageLevel.Error).Count(m => m.Contains("PresentationFramework")));
        }

        // A window at the origin facing -Y; sun vectors at azimuth a from that normal.
        static readonly Plane Window = new Plane(Point3d.Origin, new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));

        // A wall at x = 1000 hiding every sun vector from the +X side.
        static Mesh Wall()
        {
            var m = new Mesh();
            m.Vertices.AddVertices(new[] { new Point3d(1000, 0, 0), new Point3d(1000, -1e6, 0), new Point3d(1000, -1e6, 1e6), new Point3d(1000, 0, 1e6) });
            m.Faces.AddFaces(new[] { new MeshFace(0, 1, 2), new MeshFace(0, 2, 3) });
            return m;
        }

        // One vector per character: c clear sun (a = -30°), # behind the wall (a = 30°), o outside the window's angle (a = -95°).
        static List<Vector3d> Sun(string pattern) => pattern.Select(ch =>
        {
            double a = (ch == 'c' ? -30 : ch == '#' ? 30 : -95) * Math.PI / 180;
            return new Vector3d(Math.Sin(a), -Math.Cos(a), 0.5);
        }).ToList();

        [Fact]
        public void InsolationWithoutTokenWarnsOnceAndGivesNothing()
        {
            Assert.Null(Jaldeza.FormsWPF.Authenticate.FindLocalToken());
            var c = Gh.Solve<GhInsolation>(Sun("cccccccccccc").Cast<object>().ToArray(), 10, 55.0, Wall(), new object[] { Window, Window }, 1.5, 0.25);
            Assert.Equal(2, c.RunCount);
            Assert.Equal(new[] { "пользователь не авторизован" }, Gh.Messages(c));
            Assert.All(c.Params.Output, p => Assert.Equal(0, p.VolatileData.DataCount));
        }

        // Behind the token check: fast mode as GhInsolation runs it (10 minutes a vector, window 1.5 m wide, 0.25 m deep).
        [Theory]
        [InlineData("occccccccccccc", 55, InsolationCheck.OK)]      // 120 min in one run
        [InlineData("ccccccccc", 55, InsolationCheck.Maybe)]        // 90 min: reduced
        [InlineData("ccccccccc", 60, InsolationCheck.False)]        // north of 58° the reduced need is 120
        [InlineData("ccccccc#ccccccc", 40, InsolationCheck.OK)]     // two runs over an hour, 140 >= 90 + 30
        [InlineData("ccccccc#ccccccc", 55, InsolationCheck.Maybe)]  // 140 < 120 + 30, but >= 90 + 30
        [InlineData("cccccc#cccccc", 40, InsolationCheck.OK)]       // runs of exactly an hour, 120 >= 90 + 30
        public void InsolationFastModeRules(string sun, double latitude, InsolationCheck expected)
        {
            var insol = new Insolation(Sun(sun), 10, latitude, Wall());
            Assert.Equal(expected, insol.CheckPlane(Window, Insolation.CalculateCancelAngle(1.5, 0.25)));
        }

        [Fact]
        public void InsolationDetailedModeGivesRunsAndTotals()
        {
            var insol = new Insolation(Sun("occccccc#ccccccco#cc"), 10, 55, Wall());
            var res = insol.CalculateInsolationTime(Window, Insolation.CalculateCancelAngle(1.5, 0.25));
            Assert.Equal(new[] { 1, 9, 18 }, res.InsolationStartIndex);
            Assert.Equal(new[] { 7, 15, 19 }, res.InsolationEndIndex); // the last run ends with the vectors
            Assert.Equal(160, res.TotalMinutes);
            Assert.Equal("01111111011111110011", string.Concat(res.VectorResults.Select(b => b ? 1 : 0)));
            Assert.Equal(InsolationCheck.OK, res.Result); // runs of 70, 70, 20: none reaches 120, but 160 >= 120 + 30
            Assert.True(res.PartialInsolatioin);
        }

        // Section windows at x = 0 (OK), 3000 (Maybe), 6000 (False); an apartment window takes the nearest one.
        static HBlock InsolBlock(double rooms, string near)
        {
            var apt = new AptGeometry { Plane = Plane.WorldXY, RoomsCount = rooms, Windows = near.Select(n => new VelviNix.Window(new Plane(new Point3d("OMF".IndexOf(n) * 3000 + 100, 0, 0), Vector3d.ZAxis))).ToList() };
            var layout = new FloorLayout("F", Plane.WorldXY, new List<Apartment> { new Apartment { Id = "A1", Plane = Plane.WorldXY, AptGeometry = apt } }, null);
            return new HBlock("S1", Plane.WorldXY, Gh.Rect(Plane.WorldXY, 9000, 6000), 9)
            {
                Windows = new[] { InsolationCheck.OK, InsolationCheck.Maybe, InsolationCheck.False }
                    .Select((s, i) => new VelviNix.Window(new Plane(new Point3d(i * 3000, 0, 0), Vector3d.ZAxis)) { Insol = s }).ToList(),
                Levels = new List<Level> { new Level("1", Plane.WorldXY, 3000, 1, null, layout, LevelType.Residential) },
            };
        }

        [Theory]
        [InlineData(1, "O", true)]    // one window needed, one full
        [InlineData(1, "M", false)]   // one room has no reduced allowance
        [InlineData(2, "MM", true)]   // reduced: two windows
        [InlineData(2, "MF", false)]
        public void HBlockInsolationCountsNearestSectionWindows(double rooms, string near, bool expected)
        {
            var c = Gh.Solve<GhHBlockInsolation>(new Goo.GH_HBlock(InsolBlock(rooms, near)));
            Assert.Equal(expected, Gh.Out1<bool>(c, 0));
        }

        [Theory]
        [InlineData("windows", "Секция S1 не содержит окон.")]
        [InlineData("levels", "Секция S1 не содержит жилых этажей.")]
        [InlineData("apartments", "Секция S1 не содержит квартир на этаже.")]
        public void HBlockInsolationNamesWhatIsMissing(string missing, string error)
        {
            var hb = InsolBlock(2, "MM");
            if (missing == "windows") hb.Windows.Clear();
            if (missing == "levels") hb.Levels[0].LvlType = LevelType.Office;
            if (missing == "apartments") hb.Levels[0].FloorLayout.Apartments.Clear();
            var c = Gh.Solve<GhHBlockInsolation>(new Goo.GH_HBlock(hb));
            Assert.Equal(new[] { error }, Gh.Messages(c, GH_RuntimeMessageLevel.Error));
            Assert.Empty(Gh.Out(c, 0));
        }

        [Fact]
        public void GetMeshesExtrudesEachSectionByItsHeight()
        {
            var tall = new HBlock("A", Plane.WorldXY, Gh.Rect(Plane.WorldXY, 18000, 12000), 9);
            var low = new HBlock("B", Plane.WorldXY, Gh.Rect(new Plane(new Point3d(30000, 0, 0), Vector3d.ZAxis), 6000, 6000), 2)
            {
                Levels = new List<Level> { new Level("1", Plane.WorldXY, 3500), new Level("2", Plane.WorldXY, 3000) }
            };
            var c = Gh.Solve<GhGetMeshesMethod>((object)new object[] { new Goo.GH_HBlock(tall), new Goo.GH_HBlock(low) });
            var meshes = Gh.Out(c, 0).Cast<Mesh>().ToList();
            // 9 floors without levels: 4000 + 8 x 3000 + 1200; with levels: their sum.
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(18000, 12000, 29200) }, meshes[0].GetBoundingBox(true).GetCorners().Where((p, i) => i % 6 == 0));
            Assert.Equal(new[] { new Point3d(30000, 0, 0), new Point3d(36000, 6000, 6500) }, meshes[1].GetBoundingBox(true).GetCorners().Where((p, i) => i % 6 == 0));
            Assert.All(meshes, m => Assert.Equal(12, m.Faces.Count())); // 4 walls of 2 triangles, floor and roof of 2
        }

        // The neighbour's mesh comes from GetMeshesFromHBlocks, as in a definition.
        [Fact]
        public void RemoveBlocksCollisionDropsBlocksFacingTheNeighbour()
        {
            var facade = new Plane(new Point3d(0, 0, 1000), new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
            var layout = new FacadeLayoutRhino(null, facade, null)
            {
                RhinoBlocks = new[] { 1000f, 5050f, 5200f, 8000f }.Select(x => new RhinoBlock(new FacadeBlock { Name = "W", Location = new PointF(x, 0) }, "W_" + x, facade)).ToList()
            };
            var neighbour = new HBlock("N", Plane.WorldXY, Gh.Rect(new Plane(new Point3d(-1000, -8000, 0), Vector3d.ZAxis), 6000, 6000), 2);
            var meshes = new GhGetMeshesMethod();
            var remove = new GhRemoveBlocksCollision();
            Gh.Set(meshes, (object)new object[] { new Goo.GH_HBlock(neighbour) });
            Gh.Set(remove, Gh.Internal("GH_FacadeLayoutRhino", layout));
            remove.Params.Input[1].AddSource(meshes.Params.Output[0]);
            var doc = new GH_Document();
            doc.AddObject(meshes, false);
            doc.AddObject(remove, false);
            doc.NewSolution(true);

            // Each block is tested 5000 behind its plane: (x, -5000, 1000). The neighbour spans x -1000..5000,
            // and a point within 100 of it counts as inside.
            Assert.Equal(new[] { "W_5200", "W_8000" }, Gh.Out1<FacadeLayoutRhino>(remove, 0).RhinoBlocks.Select(b => b.BlockFullName));
            Assert.Equal(4, layout.RhinoBlocks.Count);
        }
    }
}
