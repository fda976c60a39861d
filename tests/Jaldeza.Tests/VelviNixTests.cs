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
            Assert.All(outline, p => Assert.Equal(5000, p.Y, 3)); // the caller's outline stays where it was
        }
    }
}
