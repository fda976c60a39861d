using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    public class VelviNixTests
    {
        // L-shaped outline in mm: 18000 x 6000 plus a 6000 x 6000 wing, 144 m², perimeter 60000.
        // It starts at a corner that does not see the whole outline, so a fan would not fill it.
        static List<Point3d> LShape() => new List<Point3d>
        {
            new Point3d(18000, 0, 0), new Point3d(0, 0, 0), new Point3d(0, 12000, 0), new Point3d(6000, 12000, 0),
            new Point3d(6000, 6000, 0), new Point3d(18000, 6000, 0), new Point3d(18000, 0, 0)
        };

        static HBlock LBlock() => new HBlock("H1", Plane.WorldXY, new Polyline(LShape()).ToNurbsCurve(), 2);

        // Three cells on steps B(3300,3600) x L(6000,2000), the top-right cell left empty.
        const string LFlat = "3K_BL_2002_L(6000,2000)_B(3300,3600)_(BL1,BL1,BL1,0)_1";

        [Fact]
        public void HBlockFloorAreaIsOutlineAreaInSquareMetres()
        {
            Assert.Equal(144, LBlock().FloorArea, 6);
        }

        [Fact]
        public void AptGeometryUnitesCellsIntoOneOutlineFromOrigin()
        {
            Polyline outline;
            Assert.True(new AptGeometry(new AptContainer(LFlat)).Boundary.TryGetPolyline(out outline));
            Assert.Equal(new Point3d(0, 0, 0), outline[0]);
            Assert.Equal(outline[0], outline[outline.Count - 1]);
            var expected = new[] { (0, 0), (6900, 0), (6900, 6000), (3300, 6000), (3300, 8000), (0, 8000) };
            Assert.Equal(expected.OrderBy(p => p), outline.Distinct().Select(p => ((int)p.X, (int)p.Y)).OrderBy(p => p));
        }

        [Fact]
        public void LevelsCreatorPlacesApartmentsAtLevelCodeAnchorPoints()
        {
            var placed = new List<PlacedAptContainer>
            {
                new PlacedAptContainer(new AptContainer(LFlat)) { Origin = new ContainerOrigin(0, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left) },
                new PlacedAptContainer(new AptContainer("1K_BL_1001_L(6000)_B(3900)_(BL1)_1")) { Origin = new ContainerOrigin(2, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left) },
            };
            var levelCode = new LevelCode { PlacedAptContainers = placed, CellLayout = new CellLayout(placed, HBlockType.Regular, "3") };

            var layout = new LevelsCreator(placed.Select(p => new AptGeometry(p.AptContainer)).ToList(), levelCode).FloorLayout;

            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(6900, 0, 0) }, layout.Apartments.Select(a => a.Plane.Origin));
            Assert.Equal(placed.Select(p => p.AptContainer.Id), layout.Apartments.Select(a => a.Id));
            Assert.Equal(Plane.WorldXY.Origin, layout.Apartments[1].AptGeometry.Plane.Origin);
        }

        [Fact]
        public void TepCalculatorFacadeAreaUsesOuterOffsetOfEachLevel()
        {
            var block = LBlock();
            block.Properties = new Dictionary<string, string>();
            block.Levels = new List<Level>
            {
                new Level("1", Plane.WorldXY, 3000, 1, null, null, LevelType.Residential),
                new Level("2", Plane.WorldXY, 3000, 2, null, null, LevelType.Residential),
            };
            var settings = new Dictionary<string, string>
            {
                { "Residential", "1" }, { "Жилищная обесп-ть (кв.м/чел)", "30" }, { "Кол-во детей в ДОО (мест/тыс.чел)", "60" },
                { "Кол-во детей в ОО (мест/тыс.чел)", "100" }, { "Обесп-ть поликлинками (пос/тыс.чел)", "20" }, { "Средняя площадь квартиры (кв.м)", "48" },
            };

            var tep = new TepCalculator(new List<HBlock> { block }, settings);

            // 60000 mm of outline times 3000 mm, twice.
            Assert.Equal(360, tep.Properties["Площадь фасадов"], 6);
        }

        [Fact]
        public void LocationSunVectorsFollowLatitude()
        {
            var vectors = new Location("Москва", 55.75, 37.62).SunVectors;
            // About 14 h 40 min from sunrise to sunset on 22 April at this latitude; at noon the sun
            // stands 90 - 55.75 + 12.41 degrees high.
            Assert.InRange(vectors.Count, 870, 895);
            Assert.Equal(46.66, vectors.Max(v => System.Math.Asin(v.Z / v.Length)) * 180 / System.Math.PI, 1);
        }

        [Fact]
        public void MeshingServiceFillsConcaveOutlineInItsOwnPlane()
        {
            var toWall = Transform.PlaneToPlane(Plane.WorldXY, new Plane(new Point3d(0, 5000, 0), new Vector3d(1, 0, 0), new Vector3d(0, 0, 1)));
            var outline = new Polyline(LShape());
            outline.Transform(toWall);

            var mesh = MeshingService.CreateMeshFromClosedPolyline(outline, 0.01);

            var area = mesh.Faces.Sum(f => Vector3d.CrossProduct(mesh.Vertices[f.B] - mesh.Vertices[f.A], mesh.Vertices[f.C] - mesh.Vertices[f.A]).Length / 2);
            Assert.Equal(144e6, area, 0);
            Assert.Equal(4, mesh.Faces.Count());
            Assert.All(mesh.Faces, f => Assert.Equal(5000, mesh.Vertices[f.A].Y, 3));
        }
    }

    // The simple level code reads the apartments' default module codes from MongoDB (CL_1101 is
    // stored by MongoFixture).
    [Collection(MongoFixture.Name)]
    public class LevelCodesCombinatorTests
    {
        [Fact]
        public void RegularOptionsAreStepCombinationsFillingTheLongSide()
        {
            var outline = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(0, 6000, 0), new Point3d(10500, 6000, 0), new Point3d(10500, 0, 0), new Point3d(0, 0, 0) });
            var hblock = new HBlock("H1", Plane.WorldXY, outline.ToNurbsCurve(), 9) { HBlockType = HBlockType.Regular, Size = "3" };

            var options = new LevelCodesCombinator(new List<double> { 3300, 3600 }, 6000, 2000, 6000).FindCombinations(hblock, "Regular_3:CL_1101");

            // 3 x 3300 and 3 x 3600 miss 10500, so only the three places of the one 3300 step are left;
            // the flat spans the first two of them.
            Assert.Equal(new[] { "3300,3600", "3600,3300", "3600,3600" },
                options.Select(o => string.Join(",", o.PlacedAptContainers.Single().AptContainer.HorizontalSteps)));
        }
    }
}
