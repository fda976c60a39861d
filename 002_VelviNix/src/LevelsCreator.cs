/*
 * Builds a FloorLayout from apartment geometries and a level code by moving each geometry from its
 * own plane onto a plane at the matching anchor point from the code. The constructor checks its
 * inputs and the code first; on any failure FloorLayout stays null and ErrorMessage explains why.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using VelviNix.Kvartirografiya;

namespace VelviNix {
    public class LevelsCreator {

        public FloorLayout FloorLayout { get; }

        public string ErrorMessage { get;  internal set; }

        public LevelsCreator(List<AptGeometry> flats, LevelCode levelCode) {
            ErrorMessage = "Что-то пошло не так..";
            // Null or empty flats, or a null code, leave the generic message in ErrorMessage.
            if (flats == null || !flats.Any()) return;
            if (levelCode == null) return;
            if (!ValidateCode(levelCode, flats)) return;
            levelCode.GetFullCode();
            var flatBasePoints = levelCode.GetAptAnchorPoints();
            FloorLayout = CreateLevels(flatBasePoints, flats);
         }

        private static FloorLayout CreateLevels(List<Point3d> flatBasePoints, List<AptGeometry> flatCombination) {
            LLU llu = null;
            var apts = new List<Apartment>();
            // Anchor points are matched to flats by index, so the point list must hold at least as
            // many entries as flatCombination. Entries coded LLU become the layout's LLU; if there
            // are several, the last one wins, and if there are none the LLU is null.
            for (var i = 0; i < flatCombination.Count; i++) {
                var flatgeom = flatCombination[i];
                var basePlane = new Plane(flatBasePoints[i], Vector3d.ZAxis);
                if (flatgeom.AptCode == ApartmentLocation.LLU) {
                    var lluGeom = new LLU(flatgeom.Id,flatgeom.Plane, flatgeom.Boundary);
                    var transformation = Transform.PlaneToPlane(flatgeom.Plane, basePlane);
                    llu = lluGeom.Transform(transformation);
                } else {
                    var transformation = Transform.PlaneToPlane(flatgeom.Plane, basePlane);
                    var apartment = new Apartment
                    {
                    AptGeometry = flatgeom,
                    Id = flatgeom.Id,
                    Plane = flatgeom.Plane
                    };
                    apartment = apartment.Transform(transformation);
                    apts.Add(apartment);
                }
            }
            // The layout's id and plane are fixed values and are not taken from the inputs.
            return new FloorLayout("Temp Level Id", Plane.WorldXY, apts, llu);
        }

        /// <summary>
        /// Validate all code entries are in the flats geometry list
        /// </summary>
        private bool ValidateCode(LevelCode levelCode, List<AptGeometry> flats)
        {
            // Every placed container, apart from those at LLU locations, needs at least one flat
            // with the same AptCode. The first container without a match stops the check and puts
            // its code into ErrorMessage.
            foreach (var code in levelCode.PlacedAptContainers)
            {
                if (code.AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.LLU)
                    continue;
                if (!flats.Any(f => f.AptCode == code.AptContainer.CellsContainer.ApartmentLocation))
                {
                    ErrorMessage = $"Нет подходящей квартиры для кода: {code}";
                    return false;
                }
            }
            return true;
        }
    }
}
