using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Класс предоставляет возможность вычислять векторы
    /// попадания солнечных лучей в заданной широте.
    /// Множество векторов представляет собой разбиение
    /// инсоляционного конуса по одному вектору на каждую минуту
    /// светлого времени суток.
    /// Углы склонения и радиус инсоляционого конуса
    /// представлены статическими переменными класса для удобства.
    /// </summary>
    public class SunVectorsGenerator
    {
        /// <summary>
        /// Широта объекта
        /// </summary>
        public double Latitude { get; }
        
        /// <summary>
        /// Holds one vector per daylight minute from the last Calculate call; stays null until one
        /// of the Calculate methods runs.
        /// </summary>
        public List<Vector3d> SunVectors { get; private set; }

        /// <summary>
        /// Latitudes strictly above 48 degrees use the April/August declinations, and 48 itself or
        /// below uses February/October.
        /// </summary>
        private static double centralZoneLowerBoundLatitude = 48;
        private static double declination22April = 12.41;
        private static double declination22August = 11.57;
        private static double declination22February = -10.33;
        private static double declination22October = -11.24;


        /// <summary>
        /// Every sun point lies on a sphere of this radius around the origin, so vector lengths and
        /// the horizon threshold scale with it.
        /// </summary>
        private static double insolationConeRadius = 200000;

        /// <summary>
        /// Конструктор класса. Запоминает широту объекта;
        /// векторы вычисляются отдельными методами.
        /// </summary>
        /// <param name="latitude">Широта, заданная в градусах</param>
        public SunVectorsGenerator(double latitude)
        {
            Latitude = latitude;
        }

        /// <summary>
        /// Получить строку в формате "часы ч минуты мин" из расчитанной длины светлого времени суток
        /// </summary>
        public string GetDaytimeLength()
        {
            // Throws if neither Calculate method has run, because SunVectors is still null.
            if (!SunVectors.Any())
            {
                return string.Empty;
            }

            // размерность длины периода составляет 1 минуту. 
            // Таким образом, число векторов обозначает кол-во минут,
            // в течение которых солнечный диск находится над горизонтом.
            int minutesLength = SunVectors.Count();
            // Each vector stands for one minute, so 545 vectors give "9ч 5мин".
            int hours = minutesLength / 60;
            int minutes = minutesLength % 60;
            return $"{hours}ч {minutes}мин";
        }

        /// <summary>
        /// Вычислить векторы для склонения 22 апреля или 22 февраля с учётом широты объекта
        /// </summary>
        public void CalculateSunVectorsAprilFebruary()
        {
            // Выбор угла склонения в зависимости от широты объекта
            double declinationRad = PickDeclinationInRadiansAprilFebruary(Latitude);
            SunVectors = CalculateSunVectors(Latitude, declinationRad);
        }

        /// <summary>
        /// Same as the April/February variant, but with the August/October declinations picked by
        /// latitude.
        /// </summary>
        public void CalculateSunVectorsAugustOctober()
        {
            // Выбор угла склонения в зависимости от широты объекта
            double declinationRad = PickDeclinationInRadiansAugustOctober(Latitude);
            SunVectors = CalculateSunVectors(Latitude, declinationRad);
        }

        /// <summary>
        /// Выбор угла склонения: 22 апреля для широт севернее центральной зоны,
        /// иначе 22 февраля
        /// </summary>
        /// <param name="latitude">Широта объекта</param>
        private static double PickDeclinationInRadiansAprilFebruary(double latitude)
        {
            if (latitude > centralZoneLowerBoundLatitude)
            {
                return declination22April.ToRadians();
            }

            return declination22February.ToRadians();
        }

        /// <summary>
        /// Picks 22 August above the central-zone bound and 22 October otherwise, and returns
        /// radians.
        /// </summary>
        private static double PickDeclinationInRadiansAugustOctober(double latitude)
        {
            if (latitude > centralZoneLowerBoundLatitude)
            {
                return declination22August.ToRadians();
            }

            return declination22October.ToRadians();
        }

        /// <summary>
        /// Основной метод. Вычисляет векторы в ходе следующих операций последовательно:
        /// 1) Рассчитываются плоскости равноденствия и инсоляционного периода;
        /// 2) Создаётся окружность в плоскости инсоляционного периода; радиус окружности
        /// вычисляется в зависимости от угла склонения;
        /// 3) Окружность делится на 1440 точек, представляющих минуты суток;
        /// 4) Точки светлого времени суток выбираются из полученных ранее точек;
        /// 5) Выбранные точки преобразуются в векторы от начала координат.
        /// </summary>
        private static List<Vector3d> CalculateSunVectors(double latitude, double declinationRad)
        {
            Plane equinoxPlane = CalculateEquinoxPlane(latitude);
            Plane settlementPeriodPlane = CalculateSettlementPeriodPlane(equinoxPlane, declinationRad);
            // This is the absolute circle radius in model units, not a ratio.
            double periodCircleRadius = AdjustConeRadiusByDeclination(declinationRad);

            // выбираем только точки, находящиеся в светлое время суток
            List<Point3d> minutesInDayPoints = DivideByMinutes(new Circle(settlementPeriodPlane, periodCircleRadius));
            // Filtering must run on all 1440 points, so the daylight count comes out in whole
            // minutes.
            List<Point3d> dayTimePoints = GetPointsInDaytime(minutesInDayPoints);

            // строим векторы от начала координат к выбранным точкам
            Plane worldXY = Plane.WorldXY;
            Point3d center = worldXY.Origin;
            List<Vector3d> result = new List<Vector3d>();
            foreach (Point3d vectorEndPoint in dayTimePoints)
            {
                Vector3d sunVector = vectorEndPoint - center;
                result.Add(sunVector);
            }

            return result;
        }

        /// <summary>
        /// Метод составляет плоскость равноденствия,
        /// поворачивая мировую плоскость XY вокруг оси X в зависимости от широты
        /// </summary>
        private static Plane CalculateEquinoxPlane(double latitude)
        {
            Plane worldXY = Plane.WorldXY;
            Plane worldYZ = Plane.WorldYZ;

            Vector3d rotationVector = worldYZ.Normal;
            // Формула для перевода угла широты в плоскость Rhino: угол_широты + 1/2 * число Pi
            double angularProjectionOfLatitude = latitude.ToRadians() - (-Math.PI / 2);
            // Rotate works on a copy of Plane.WorldXY, because Plane is a struct, and the rotation
            // is about the YZ plane normal, which is the world X axis.
            bool isRotationDone = worldXY.Rotate(angularProjectionOfLatitude, rotationVector);
            if (isRotationDone == false)
            {
                throw new Exception("Equinox plane calculation has been failed");
            }

            return worldXY;
        }

        /// <summary>
        /// Данный метод изменяет радиус инсоляционного конуса в зависимости от угла склонения.
        /// </summary>
        private static double AdjustConeRadiusByDeclination(double declinationRad)
        {
            // Отношение радиуса окружности периода инсоляции к радиусу инсоляционного конуса.
            double settlementLengthRatio = Math.Sin(Math.PI / 2 - declinationRad);
            return insolationConeRadius * settlementLengthRatio;
        }

        /// <summary>
        /// Метод сдвигает плоскость равноденствия вдоль её нормали на расстояние,
        /// соответствующее углу склонения, и меняет её ориентацию.
        /// Таким образом, плоскость равноденствия переходит в 
        /// плоскость периода инсоляции
        /// </summary>
        private static Plane CalculateSettlementPeriodPlane(Plane equinoxPlane, double declinationRad)
        {
            // The daily sun circle sits sin(declination) * R away from the equinox plane; for
            // 12.41 degrees that is about 42,980 units.
            double offsetInModelUnits = insolationConeRadius * Math.Sin(declinationRad);
            Vector3d eqPlaneVerticalVector = equinoxPlane.ZAxis;
            eqPlaneVerticalVector.Unitize();
            // The minus sign together with the flip below sets which side of the equinox plane
            // positive declinations land on; changing either one mirrors the season.
            Vector3d properMovementVector = eqPlaneVerticalVector * -offsetInModelUnits;
            if (!equinoxPlane.Translate(properMovementVector))
            {
                throw new Exception("Equinox plane offset for settlement period plane calculation has been failed");
            }

            return FlipPlaneAndReverseXY(equinoxPlane);
        }

        /// <summary>
        /// Метод переворачивает плоскость и меняет направление её осей X и Y
        /// на противоположные
        /// </summary>
        private static Plane FlipPlaneAndReverseXY(Plane plane)
        {
            // Plane is a struct, so the caller's plane is not changed by Flip.
            Plane result = plane.Clone();
            result.Flip();

            Point3d origin = result.Origin;
            // Negating both axes turns the plane's parametrisation by half a circle, which moves
            // where t = 0 (minute zero) falls on the circle.
            Vector3d xVector = -result.XAxis;
            Vector3d yVector = -result.YAxis;

            // Two negated axes keep the handedness, so this plane's normal matches the flipped
            // normal.
            return new Plane(origin, xVector, yVector);
        }

        /// <summary>
        /// Метод делит окружность инсоляционного конуса
        /// на минуты суток и возвращает
        /// точки в виде списка
        /// </summary>
        private static List<Point3d> DivideByMinutes(Circle insolationConeCircle)
        {
            // кол-во инсоляционных координат
            int insolationCoordQuantity = 1440;
            // расчёт интервала для построения координат
            // (-) задаёт направление обхода окружности
            double divisor = -(360.0 / insolationCoordQuantity).ToRadians();
            List<Point3d> result = new List<Point3d>();
            for (int i = 0; i < insolationCoordQuantity; i++)
            {
                // расчёт соответствующего интервала для текущей точки
                double t = i * divisor;
                Point3d minutePeriodPoint = insolationConeCircle.PointAt(t);
                result.Add(minutePeriodPoint);
            }

            return result;
        }

        /// <summary>
        /// Метод отбирает точки тех минут, в которые солнечный диск находится над горизонтом
        /// </summary>
        private static List<Point3d> GetPointsInDaytime(List<Point3d> minutesInDayPoints)
        {
            double sunriseHeight = AdjustConeRadiusBySunDiscCentreHeight();

            var dayTimePoints = new List<Point3d>();
            foreach (Point3d point3d in minutesInDayPoints)
            {
                // Strict comparison means a point exactly at the sunrise height counts as night.
                if (point3d.Z > sunriseHeight)
                {
                    dayTimePoints.Add(point3d);
                }
            }

            return dayTimePoints;
        }

        /// <summary>
        /// Метод вычисляет высоту центра солнечного диска относительно плоскости горизонта
        /// в момент восхода/захода, которая служит границей
        /// светлого времени суток
        /// </summary>
        private static double AdjustConeRadiusBySunDiscCentreHeight()
        {
            // Угол центра солнечного диска относительно горизонта при восходе/заходе: -0.83 градуса.
            return Math.Sin((-0.83).ToRadians()) * insolationConeRadius;
        }
    }
}
