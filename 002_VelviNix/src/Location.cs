/*
 * Holds a city's coordinates and derives from the latitude the required insolation minutes and the
 * sun vectors, setting the minutes before the sun vectors are calculated. A null city name throws.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace VelviNix {
    public partial class Location {
        public double           Lattitude  { get; }
        public double           Longitude  { get; }
        public string           CityName   { get; set; }
        public List<Vector3d> SunVectors { get; }
        public int              RequiredMinutes { get; private set; }
        public int              RequiredMinutesReduced { get; private set; }

        public Location(string cityName, double lattitude, double longitude) {
            CityName = cityName ?? throw new ArgumentNullException(nameof(cityName));
            Lattitude = lattitude;
            Longitude = longitude;
            CalculateMinutesRequired();
            SunVectors = CalulateSunVectors();
        }

        /// <summary>
        /// Latitude above 58 gives 150 and 120 minutes, below 48 gives 90 and 90, and anything in
        /// between, including exactly 48 or 58, gives 120 and 90; for example, 55.7 gives 120 and
        /// 90.
        /// </summary>
        private void CalculateMinutesRequired() {
            if (Lattitude > 58) {
                RequiredMinutes = 150;
                RequiredMinutesReduced = 120;
            }
            else if (Lattitude < 48) {
                RequiredMinutes = 90;
                RequiredMinutesReduced = 90;
            }
            else {
                RequiredMinutes = 120;
                RequiredMinutesReduced = 90;
            }
        }
    }
}
