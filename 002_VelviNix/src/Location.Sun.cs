using System.Collections.Generic;
using Rhino.Geometry;
using VelviNix.Kvartirografiya;

namespace VelviNix {
    public partial class Location {
        /// <summary>
        /// One vector per daylight minute for the latitude, from the April or February
        /// declination, as the sun vectors component computes them.
        /// </summary>
        private List<Vector3d> CalulateSunVectors() {
            var sunVectorsGenerator = new SunVectorsGenerator(Lattitude);
            sunVectorsGenerator.CalculateSunVectorsAprilFebruary();
            return sunVectorsGenerator.SunVectors;
        }
    }
}
