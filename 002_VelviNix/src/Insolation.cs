using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace VelviNix {
    public class Insolation {
        public List<Vector3d> SunVectors { get; }
        public int MinutesPerVector { get; }
        public double Lattitude { get; }
        public int RequiredMinutes { get; }
        public int RequiredMinutesReduced { get; }
        public Mesh Surroundings { get; set; }

        public Insolation(List<Vector3d> sunVectors, int minutesPerVector, double lattitude, Mesh surroundings) {
            // Empty vectors or a non-positive step leave the object unset, and later calls then
            // fail on null SunVectors.
            if (sunVectors == null || !sunVectors.Any()) return;
            if (minutesPerVector <= 0) return;

            SunVectors = sunVectors;
            MinutesPerVector = minutesPerVector;
            Lattitude = lattitude;
            Surroundings = surroundings;

            // Required minutes by latitude: above 58 gives 150 and 120 reduced, below 48 gives 90
            // and 90, otherwise 120 and 90. Boundaries 58 and 48 fall into the middle band.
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

        /// <summary>
        /// Walks the sun vectors in order, treating each one as MinutesPerVector minutes of sun.
        /// </summary>
        public InsolationCheck CheckPlane(Plane plane, double cancelAngle) {
            var totalCounter = 0;
            var timeCounter = 0;
            var partialInsolationCheck = false;
            var reducedTimeAchieved = false;

            for (var i = 0; i < SunVectors.Count; i++) {
                //свет не падает на окно
                if (GetMinHorizontalAngle(SunVectors[i], plane.ZAxis) > cancelAngle / 2) {
                    // Sun outside the window angle breaks the continuous run but not the total in
                    // totalCounter.
                    timeCounter = 0;
                    continue;
                }

                //если луч не пересекает объект, то луч проходит к плоскости
                if (Intersection.MeshRay(Surroundings, new Ray3d(plane.Origin, SunVectors[i])) < 0) {
                    //гипотетически фиксируем ячейку как "инсолируемую" на рассматриваемом интервале
                    totalCounter += MinutesPerVector;
                    // Example: with 10-minute vectors and 120 required, 12 clear vectors in a row
                    // return OK.
                    timeCounter += MinutesPerVector;

                    //если нашли хотя бы часовой интервал не пересекающий объект - условие "часовой инсеолированности" выполняется
                    if (timeCounter >= 60) partialInsolationCheck = true;

                    //1 == OK - достаточно одного окна инсолированного по условию "непрерывной" инсоляции
                    if (timeCounter >= RequiredMinutes) return InsolationCheck.OK;

                    //1 == OK - второе условие ("непрерывного инсолируемого" интервала с перерывом) и условие "часовой" инсоляции выполняется"
                    if (partialInsolationCheck && totalCounter >= RequiredMinutes + 30) return InsolationCheck.OK;

                    //2 == Maybe - достаточно одно окно, на котором выполняется условие  "редуцированной непрерывной"  инсоляции
                    if (timeCounter >= RequiredMinutesReduced) reducedTimeAchieved = true;
                }
                //если луч пересекает объект, обнуляется счетчик непрерывной инсоляции
                else
                    timeCounter = 0;
            }

            //случай - 2 == Maybe
            if (reducedTimeAchieved)
                return InsolationCheck.Maybe;
            //второе условие редуцированной инсоляции выполняется
            if (partialInsolationCheck && totalCounter >= RequiredMinutesReduced + 30)
                return InsolationCheck.Maybe;
            //случай 0 == False
            return InsolationCheck.False;
        }

        /// <summary>
        /// Same rules as CheckPlane, but also records runs, totals and per-vector hits. Every start
        /// index gets a matching end index.
        /// </summary>
        public InsolationResult CalculateInsolationTime(Plane plane, double cancelAngle) {
            var sunTimesResult = new InsolationResult{VectorResults = new bool[SunVectors.Count], InsolationEndIndex = new List<int>(), InsolationStartIndex = new List<int>()};
            var runLengths = new List<int>();

            var timeCounter = 0;
            for (var i = 0; i < SunVectors.Count; i++) {
                //свет не падает на окно
                if (GetMinHorizontalAngle(SunVectors[i], plane.ZAxis) > cancelAngle / 2) {

                    if (timeCounter != 0) {
                        runLengths.Add(timeCounter);
                        sunTimesResult.InsolationEndIndex.Add(i - 1);
                    }
                    timeCounter = 0;
                }
                //если луч не пересекает объект, то луч проходит к плоскости
                else if (Intersection.MeshRay(Surroundings, new Ray3d(plane.Origin, SunVectors[i])) < 0) {
                    sunTimesResult.VectorResults[i] =  true;
                    sunTimesResult.TotalMinutes += MinutesPerVector;
                    if (timeCounter == 0)
                        sunTimesResult.InsolationStartIndex.Add(i);
                    timeCounter += MinutesPerVector;
                }
                //если луч пересекает объект, обнуляется счетчик непрерывной инсоляции
                else {

                    if (timeCounter != 0) {
                        runLengths.Add(timeCounter);
                        sunTimesResult.InsolationEndIndex.Add(i - 1);
                    }
                    timeCounter = 0;
                }
            }

            if (timeCounter != 0) {
                runLengths.Add(timeCounter);
                // A run still open after the last vector is closed at the final index.
                sunTimesResult.InsolationEndIndex.Add(SunVectors.Count - 1);
            }
            if (runLengths.Any(s => s >= RequiredMinutes)) {
                sunTimesResult.Result = InsolationCheck.OK;
                return sunTimesResult;
            }

            // A run of exactly 60 counts, as in CheckPlane.
            if (runLengths.Any(s => s >= 60) && sunTimesResult.TotalMinutes >= RequiredMinutes + 30) {
                sunTimesResult.Result = InsolationCheck.OK;
                sunTimesResult.PartialInsolatioin = true;
                return sunTimesResult;
            }

            if (runLengths.Any(s => s >= RequiredMinutesReduced)) {
                sunTimesResult.Result = InsolationCheck.Maybe;
                return sunTimesResult;
            }

            if (runLengths.Any(s => s >= 60) && sunTimesResult.TotalMinutes >= RequiredMinutesReduced + 30) {
                sunTimesResult.Result = InsolationCheck.Maybe;
                sunTimesResult.PartialInsolatioin = true;
                return sunTimesResult;
            }

            sunTimesResult.Result = InsolationCheck.False;

            // False with more than one run is still flagged as partial.
            if (runLengths.Count > 1)
                sunTimesResult.PartialInsolatioin = true;
            return sunTimesResult;
        }

        /// <summary>Определение наименьшего угла между векторами</summary>
        private static double GetMinHorizontalAngle(Vector3d vector1, Vector3d vector2) {
            // The signed angle in the XY plane is folded into 0..π, so left and right deviations
            // compare equally.
            var angleChanged   = Vector3d.VectorAngle(vector1, vector2, Plane.WorldXY);
            if (angleChanged > Math.PI)
                angleChanged = Math.PI * 2 - angleChanged;

            return angleChanged;
        }

        /// <summary>Расчет угла отмены для окна</summary>
        /// <param name="windowWidth">Ширина окна в метрах</param>
        /// <param name="windowNiche">Ниша в метрах</param>
        /// <returns>Угол в радианах для проекции</returns>
        public static double CalculateCancelAngle(double windowWidth, double windowNiche) {
            // Example: niche 0.25 m and width 1.5 m give (π/2 − atan(1/6))·2 ≈ 2.81 rad. A zero
            // width gives π·0, which is 0.
            return (Math.PI / 2 - Math.Atan(windowNiche / windowWidth)) * 2;
        }

        /// <summary>Расчет меша для проекции теней</summary>
        public Polyline HblockShadow(HBlock hblock) {
            if (hblock == null || hblock.Boundary == null)
                throw new ArgumentNullException();

            if (hblock.Height == 0)
                throw new ArgumentException("Высота секции = 0");

            var corners = Util.GetCurveCorners(hblock.Boundary);
            // Uses the first vector, the last, and the extremes in X and Y, instead of every
            // vector, to bound the shadow.
            var maxSouthProject = SunVectors.OrderBy(v  => v.Y).First();
            var minEastProject = SunVectors.OrderBy(v  => v.X).First();
            var minNorthProject = SunVectors.OrderByDescending(v  => v.X).First();
            //Делаем другую сетку на основе проекций крайних вектроров и начального
            var projSunvectors = new List<Vector3d>(5) {SunVectors[0], minEastProject, maxSouthProject, minNorthProject, SunVectors.Last()};
            var allPoints = new List<Point3d>();
            foreach (var corner in corners) {
                var topCorner = corner;
                topCorner.Transform(Transform.Translation(new Vector3d(0,0,hblock.Height)));
                foreach (var projSunvector in projSunvectors) {
                    var projpoint = topCorner;
                    projpoint.Transform(Transform.ProjectAlong(hblock.Plane, projSunvector));
                    allPoints.Add(projpoint);
                }
            }
            var bb = new BoundingBox(allPoints);
            // Returns the axis-aligned bounding rectangle of the projected roof corners, closed by
            // repeating its first point.
            var shadow = new Polyline(bb.GetCorners().Take(4));
            shadow.Add(shadow[0]);
            return shadow;
        }

        /// <summary>Количество инсолированных окон в комнате</summary>
        /// <param name="roomsCount">Количество комнат</param>
        public static int NumberOfInsolatedWindows(double roomsCount) {
            // Example: 3 rooms gives 1 window, 4 rooms gives 2.
            return roomsCount < 4 ? 1 : 2;
        }

        /// <summary>Количество инсолированных окон в комнате при условии редуцированной инсоляции</summary>
        public static int? NumberOfInsolatedWindowsReduced(double roomsCount) {
            // Fewer than 2 rooms means there is no reduced rule, so it returns null.
            if (roomsCount < 2)
                return null;
            return roomsCount < 4 ? 2 : 3;
        }
    }
}
