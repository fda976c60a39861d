/*
 * Turns an HBlock's closed boundary curve into a block type, a reference plane, a size label,
 * window planes and floor levels, all written back onto the same HBlock.
 * GenerateTypePlaneSizeAndWindows reverses a counterclockwise boundary, classifies it by segment
 * count and angles if its type is Undefined, finds or takes the plane, moves the seam onto the
 * plane origin, then sets the size and places windows segment by segment. Each step reads fields
 * set by the earlier ones, so the order matters: the plane needs the type, and size and windows
 * index segments from the corrected seam. GenerateLevels merges user-string and configuration
 * properties before building levels from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using VelviNix.HBlockConfigurator;

namespace VelviNix
{
    public static class HBlockConstructUtilities
    {
        /// <summary>
        /// Moves the seam to the boundary point nearest the plane origin. Every origin
        /// FindHblockPlane produces is a segment endpoint, so segment 0 then starts at the origin
        /// corner. For Corner and CornerTower, finds the segment whose midpoint has the smallest
        /// plane-space Y. If that midpoint lies at negative plane X, the curve is reversed. The
        /// start stays at the seam, but the walking direction and orientation flip, and
        /// GenerateWindows reads that orientation.
        /// </summary>
        public static void CorrectBoundaryStart(HBlock hblock)
        {
            double boundaryT;
            hblock.Boundary.ClosestPoint(hblock.Plane.Origin, out boundaryT);
            hblock.Boundary.ChangeClosedCurveSeam(boundaryT);
            
            if (hblock.HBlockType == HBlockType.Corner || hblock.HBlockType == HBlockType.CornerTower)
            {
                Curve[] segments = hblock.Boundary.DuplicateSegments();
                // Starting Y at double.MaxValue lets the first midpoint always replace it.
                Point3d lowestPoint = new Point3d(0, double.MaxValue, 0);
                foreach (Curve c in segments)
                {
                    Point3d mid = c.PointAtNormalizedLength(0.5);
                    Point3d relativeMid;
                    // Coordinates are measured along the plane's axes, so "lowest" means smallest
                    // plane Y, not world Y.
                    hblock.Plane.RemapToPlaneSpace(mid, out relativeMid);
                    if (lowestPoint.Y > relativeMid.Y)
                    {
                        lowestPoint = relativeMid;
                    }
                }
                if (lowestPoint.X < 0)
                    hblock.Boundary.Reverse();
            }
        }
     
        /// <summary>
        /// Works on a copy reparameterized to 0..1, leaving the input curve untouched. It collects
        /// every G2 discontinuity parameter, chooses the one whose point is closest to origin, and
        /// makes it the new seam. First() requires at least one discontinuity.
        /// </summary>
        private static Curve ChangeCurveStart(Curve polycurve, Point3d origin)
        {
            Curve updatedCurve = polycurve.DuplicateCurve();
            List<double> pointsParam = new List<double>();
            double t= 0;
            updatedCurve.Domain = new Interval(0, 1);
            // The call in the condition only tests for another discontinuity; the call in the body
            // moves t forward to it.
            while (updatedCurve.GetNextDiscontinuity(Continuity.G2_locus_continuous, t, 1, out double normalizedParam) && t<1)
            {
                updatedCurve.GetNextDiscontinuity(Continuity.G2_locus_continuous, t, 1, out t);
                pointsParam.Add(t);
            }

            double startPoint = pointsParam.OrderBy(p => { return updatedCurve.PointAt(p).DistanceTo(origin); }).First();
            updatedCurve.ChangeClosedCurveSeam(startPoint);
            return updatedCurve;
        }

        /// <summary>
        /// Counts segment lengths in steps, rounding to one decimal before flooring so near-whole
        /// counts round up. With step 3000, a 17900 side gives 5.967, then 6.0, then 6, while 17700
        /// gives 5.9, then 5. Width comes from the last segment (ending at the seam) and length
        /// from the first. Undefined has no case and keeps its previous Size.
        /// </summary>
        private static void FindHblockSize(HBlock hblock, double stepSize)
        {
            var type = hblock.HBlockType;
            var segments = hblock.Boundary.DuplicateSegments();
            double width = Math.Round( segments[segments.Length - 1].GetLength() / stepSize, 1);
            double length = Math.Round(segments[0].GetLength() / stepSize, 1);
            length = Math.Floor(length);
            width = Math.Floor(width);
            switch (type)
            {
                case HBlockType.Tower:
                    hblock.Size = (width.ToString() + "x" + (length.ToString() + "T"));
                    break;
                case HBlockType.Regular:
                case HBlockType.CornerTower:
                    hblock.Size = width.ToString();
                    break;
                case HBlockType.Corner:
                    Point3d widthMidWorld = segments.Last().PointAtNormalizedLength(0.5);
                    Point3d widthMidInPlane;
                    hblock.Plane.RemapToPlaneSpace(widthMidWorld, out widthMidInPlane);
                    // A midpoint exactly on the plane's Y axis (X == 0) counts as "R".
                    string side = widthMidInPlane.X > 0 ? "L" : "R";
                    hblock.Size = length.ToString() + "x" + width.ToString() + side;
                    break;
            }
        }

        /// <summary>
        /// Existing properties come first, then user strings, then configuration. GroupBy keeps the
        /// first value per key, so that order is also the precedence. Example: config TotalFloors
        /// "5" and a user string "9" gives 9 unless the HBlock already had one. TotalFloors must
        /// come from one of the three and parse as an integer, or Convert throws.
        /// </summary>
        internal static void AddPropertiesFromCurve(HBlock hblock, NameValueCollection userStrings, HBlockConfigurator.HBlockConfiguration hblockConfig)
        {
            Dictionary<string, string> curveProperties = new Dictionary<string, string>();
            
            if (userStrings != null)
                curveProperties = userStrings.AllKeys.ToDictionary(k => k, k => userStrings[k]);
            Dictionary<string, string> configProperties = hblockConfig.HBlockConfig[hblock.HBlockType].Properties;
            if (hblock.Properties == null)
                hblock.Properties = new Dictionary<string, string>();
            hblock.Properties = hblock.Properties
                .Concat(curveProperties)
                .Concat(configProperties)
                .GroupBy(d => d.Key)
                .ToDictionary(d => d.Key, d => d.First().Value);
            hblock.TotalFloors = Convert.ToInt32(hblock.Properties["TotalFloors"]);
        }

        /// <summary>
        /// Same pipeline as the two-argument overload, except the caller may supply the plane
        /// (blockPlane true) and the size label (non-empty hblockSize). A preset type is kept as
        /// is, so GenerateWindows relies on the boundary having four segments for Regular and
        /// Tower, or six for Corner.
        /// </summary>
        public static void GenerateTypePlaneSizeAndWindows(HBlock hblock, double stepSize, Plane pl, bool blockPlane, string hblockSize)
        {
            
            hblock.StepsWidth = stepSize;
            // flip boundary curve if necessary 
            if (hblock.Boundary.ClosedCurveOrientation() == CurveOrientation.CounterClockwise)
            {
                hblock.Boundary.Reverse();
            }

            // Find type
            if (hblock.HBlockType == HBlockType.Undefined)
            {
                FindHblockType(hblock, stepSize);
            }

            // Find plane location and orientation - clock-wise orientation needed for this step
            if (!blockPlane)
                FindHblockPlane(hblock);
            else
                hblock.Plane = pl;
            // Must run after the plane is known, because it seams at the plane origin, and before
            // size and windows, which read segments by index from the seam.
            CorrectBoundaryStart(hblock);


            //Find size by boundary curve length
            if (String.IsNullOrEmpty(hblockSize))
                FindHblockSize(hblock, stepSize);
            else
                hblock.Size = hblockSize;

            //Generate windows for different types
            GenerateWindows(hblock, stepSize);
        }

        /// <summary>
        /// Derives everything from the boundary: type (if Undefined), plane and size, then windows.
        /// </summary>
        public static void GenerateTypePlaneSizeAndWindows(HBlock hblock, double stepSize)
        {
            hblock.StepsWidth = stepSize;
            // flip boundary curve if necessary 
            if (hblock.Boundary.ClosedCurveOrientation() == CurveOrientation.CounterClockwise)
            {
                hblock.Boundary.Reverse();
            }

            // Find type
            if (hblock.HBlockType == HBlockType.Undefined)
            {
                FindHblockType(hblock, stepSize);
            }

            // Find plane location and orientation - clock-wise orientation needed for this step
            FindHblockPlane(hblock);
            CorrectBoundaryStart(hblock);
            

            //Find size by boundary curve length
            
            FindHblockSize(hblock, stepSize);

            //Generate windows for different types
            GenerateWindows(hblock, stepSize);
        }
        /// <summary>
        /// Properties are merged first because CreateLevels reads TotalFloors and the level-type
        /// keys from hblock.Properties.
        /// </summary>
        public static void GenerateLevels(HBlock hblock, NameValueCollection userStrings, HBlockConfigurator.HBlockConfiguration hblockConfig)
        {
            AddPropertiesFromCurve(hblock, userStrings, hblockConfig);
            CreateLevels(hblock, hblockConfig);
        }
        /// <summary>
        /// Builds levels from explicit heights with no property lookups. With first 4500, typical
        /// 3000, TotalFloors 4 and technical 2000, floors 2 to 4 sit at Z 4500, 7500 and 10500, and
        /// floor 5 (technical) at 13500. These Z values are absolute; only the plane origin's X and
        /// Y are kept. TotalFloors of 1 or less gives no typical floors.
        /// </summary>
        public static void GenerateSimpleLevels(HBlock hblock, double firstFloorHeight, double typicalFloorHeight, double technicalFloorHeight)
        {
            List<Level> hblockLevels = new List<Level>();
            Level level1 = new Level("firstFloor", hblock.Plane, firstFloorHeight);
            level1.FloorNumber = 1;
            hblockLevels.Add(level1);
            var typicalFloorsNum = hblock.TotalFloors - 1;
            for (int i = 0; i < typicalFloorsNum; i++)
            {
                double levelHeight = firstFloorHeight + typicalFloorHeight * i;
                var lvlPlane = new Plane(new Point3d(hblock.Plane.OriginX, hblock.Plane.OriginY, levelHeight), hblock.Plane.XAxis, hblock.Plane.YAxis);
                Level lvl = new Level("secondFloor", lvlPlane, typicalFloorHeight);
                lvl.FloorNumber = i + 2;
                hblockLevels.Add(lvl);
            }

            // A technical height of zero means no technical floor.
            if (technicalFloorHeight != 0)
            {
                double levelHeight = firstFloorHeight + typicalFloorsNum * typicalFloorHeight;
                var lvlPlane = new Plane(new Point3d(hblock.Plane.OriginX, hblock.Plane.OriginY, levelHeight), hblock.Plane.XAxis, hblock.Plane.YAxis);
                Level lvl = new Level("technicalFloor", lvlPlane, technicalFloorHeight);
                lvl.FloorNumber = typicalFloorsNum + 2;
                hblockLevels.Add(lvl);
            }

            hblock.Levels = hblockLevels;
        }

        /// <summary>
        /// Reads each height from hblock.Properties first and falls back to the configuration for
        /// the block type. A missing TechnicalFloorHeight becomes 0, which suppresses the technical
        /// floor. Floor placement follows the same arithmetic as GenerateSimpleLevels, with level
        /// types taken from the typeFirstfloor and typeSection properties.
        /// </summary>
        private static void CreateLevels(HBlock hblock, HBlockConfiguration hblockConfig)
        {
            //Attempting to get info from Rhino userstrings - should appear first if exists
            
            double level1Height, typicalFloorHeigth;
            if (hblock.Properties != null && hblock.Properties.ContainsKey("TypicalFloorHeight"))
                typicalFloorHeigth = Convert.ToDouble(hblock.Properties["TypicalFloorHeight"]);
            else
                typicalFloorHeigth = Convert.ToDouble(hblockConfig.HBlockConfig[hblock.HBlockType].Properties["TypicalFloorHeight"]);
            if (hblock.Properties != null && hblock.Properties.ContainsKey("FirstFloorHeight"))
                level1Height = Convert.ToDouble(hblock.Properties["FirstFloorHeight"]);
            else
                level1Height = Convert.ToDouble(hblockConfig.HBlockConfig[hblock.HBlockType].Properties["FirstFloorHeight"]);

            double technicalFloorHeigth;
            if (hblock.Properties != null && hblock.Properties.ContainsKey("TechnicalFloorHeight"))
                technicalFloorHeigth = Convert.ToDouble(hblock.Properties["TechnicalFloorHeight"]);
            else if (hblockConfig.HBlockConfig[hblock.HBlockType].Properties.ContainsKey("TechnicalFloorHeight"))
                technicalFloorHeigth = Convert.ToDouble(hblockConfig.HBlockConfig[hblock.HBlockType].Properties["TechnicalFloorHeight"]);
            else
                technicalFloorHeigth = 0;

            var typicalFloorsNum = hblock.TotalFloors - 1;

            List<Level> hblockLevels = new List<Level>();
            //create first level
            Level lvl1 = new Level("temp lvl id", hblock.Plane, level1Height);
            lvl1.FloorNumber = 1;

            LevelType initialType = LevelType.Residential;
            // Properties is dereferenced without a null check here. GenerateLevels always sets it
            // first through AddPropertiesFromCurve.
            if (hblock.Properties.ContainsKey("typeFirstfloor"))
            {
                // Enum.Parse is case-sensitive and throws if the value is not a LevelType name.
                initialType = (LevelType)Enum.Parse(typeof(LevelType), hblock.Properties["typeFirstfloor"]);
            }
            lvl1.LvlType = initialType;
            hblockLevels.Add(lvl1);
            LevelType sectionType = LevelType.Residential;
            if (hblock.Properties.ContainsKey("typeSection"))
            {
                sectionType = (LevelType)Enum.Parse(typeof(LevelType), hblock.Properties["typeSection"]);
            }
            //Create typical floors
            for (int i = 0; i < typicalFloorsNum; i++)
            {
                // i = 0 places floor 2 exactly at the first floor's height, so each typical level
                // starts where the one below ends.
                double levelHeight = level1Height + typicalFloorHeigth * i;
                var lvlPlane = new Plane(new Point3d(hblock.Plane.OriginX, hblock.Plane.OriginY, levelHeight), hblock.Plane.XAxis, hblock.Plane.YAxis);
                Level lvl = new Level("temp lvl id", lvlPlane, typicalFloorHeigth);
                lvl.FloorNumber = i + 2;
                lvl.LvlType = sectionType;
                hblockLevels.Add(lvl);
            }
            //Create technical floor if exists
            if (technicalFloorHeigth != 0)
            {
                double levelHeight = level1Height + typicalFloorsNum * typicalFloorHeigth;
                var lvlPlane = new Plane(new Point3d(hblock.Plane.OriginX, hblock.Plane.OriginY, levelHeight), hblock.Plane.XAxis, hblock.Plane.YAxis);
                Level lvl = new Level("temp lvl id", lvlPlane, technicalFloorHeigth);
                // The technical level is always LevelType.Technical, whatever typeSection says.
                lvl.LvlType = LevelType.Technical;

                lvl.FloorNumber = typicalFloorsNum + 2;
                hblockLevels.Add(lvl);
            }

            hblock.Levels = hblockLevels;
        }

        /// <summary>
        /// Replaces any existing windows. Regular and Tower always face the window planes one way.
        /// For Corner the facing follows orientation, which CorrectBoundaryStart may have reversed.
        /// CornerTower has no case, so its window list stays empty.
        /// </summary>
        private static void GenerateWindows(HBlock hblock, double stepSize)
        {
            var boundary = hblock.Boundary;
            var hblockType = hblock.HBlockType;
            hblock.Windows = new List<Window>();
            bool flip = (hblock.Boundary.ClosedCurveOrientation() == CurveOrientation.Clockwise);
            var segments = boundary.DuplicateSegments();
            // With step 3000 and a last segment of 17900, this gives 6 windows and a true step of
            // about 2983.3. A last segment under 0.95 steps gives 0 windows, and the division
            // below yields positive infinity. In that case Tower sides and Corner LLU sides get no
            // windows, and regular sides get one centred window.
            var substepsNum = Convert.ToInt32(Math.Floor(Math.Round(segments.Last().GetLength() / stepSize, 1))); //Number of windows in width
            var trueStepSize = segments.Last().GetLength() / (substepsNum); //The actual step size so that there will be an seamless fit in the width
            switch (hblockType)
            {
                case HBlockType.Undefined:
                    foreach (Curve c in segments)
                    {
                        hblock.Windows.AddRange(FindUndefinedWindows(c, stepSize));
                    }
                    break;
                case HBlockType.Tower:
                    //Find Butts windows
                    hblock.Windows.AddRange(FindUndefinedWindows(segments[0], trueStepSize));

                    //Find Sides windows
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[1], trueStepSize));

                    //Find Butts windows
                    hblock.Windows.AddRange(FindUndefinedWindows(segments[2],trueStepSize));

                    //Find Sides windows
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[3], trueStepSize));
                    break;

                case HBlockType.Regular:
                    hblock.Windows.AddRange(FindButtWindows(segments[0]));
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[1], trueStepSize));
                    hblock.Windows.AddRange(FindButtWindows(segments[2]));
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[3], trueStepSize));
                    break;

                case HBlockType.Corner:
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[0], trueStepSize, flip, true));
                    hblock.Windows.AddRange(FindButtWindows(segments[1], flip));
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[2],trueStepSize, flip));
                    hblock.Windows.AddRange(FindCornerLluSideWindows(segments[3], trueStepSize, flip));
                    hblock.Windows.AddRange(FindButtWindows(segments[4],flip));
                    hblock.Windows.AddRange(FindRegularSideWindows(segments[5], trueStepSize, flip));
                    

                    break;
            }
            return;
        }
        
        /// <summary>
        /// Places windows one true step apart, measured from the segment's end. The segment is
        /// divided at half steps and, on a straight 0..1 segment, 1 - t mirrors each point about
        /// the midpoint. Keeping even indices leaves points at half a step, one and a half steps
        /// and so on from the end, and reversing restores ascending order. A window is also
        /// prepended at a fixed 600 units from the start.
        /// </summary>
        private static List<Window> FindCornerLluSideWindows(Curve segment, double trueStepSize, bool flip)
        {
            List<Window> hblockWindows = new List<Window>();
            if (segment.GetLength() > trueStepSize)
            {
                segment.Domain = new Interval(0, 1);
                List<double> ts = segment.DivideByLength(trueStepSize/2, false, out Point3d[] p)?.ToList();
                if(ts != null)
                {
                    //Reverse segment:
                    ts = ts.Select(t => 1 - t).ToList();
                    var filteredTs  = ts.Where((pt, index) => index % 2 == 0).ToList();
                    filteredTs.Reverse();
                    Point3d start = segment.PointAt(filteredTs.First());
                    double distToStart = start.DistanceTo(segment.PointAtStart);
                    // If the kept point nearest the start lies closer than half a step, it is
                    // moved out to the average of its distance and half a step. With step 3000 and
                    // 600 from the start, it moves to 1050 on a straight segment.
                    if (Math.Round(distToStart, 2) < Math.Round(trueStepSize / 2, 2))
                    {
                        var t1 = filteredTs.First() * ((trueStepSize / 2 + distToStart) / (2 * distToStart));
                        filteredTs.RemoveAt(0);
                        filteredTs.Insert(0, t1);
                    }

                    var firstWindowParameter = segment.DivideByLength(600, false, out Point3d[] _).First();
                    var updateTs = new List<double> { firstWindowParameter };
                    updateTs.AddRange(filteredTs);

                    hblockWindows = ConstructWindows(segment, updateTs, flip);
                }
            }
            return hblockWindows;
        }
        
        /// <summary>
        /// Centres floor(length / step) windows one step apart. Length 10000 with step 3000 gives
        /// trim 0.1 and step ratio 0.3, so t = 0.2, 0.5 and 0.8. Since the trimmed remainder is
        /// under one step, the loop ends after exactly that many windows.
        /// </summary>
        private static List<Window> FindUndefinedWindows(Curve segment, double stepSize)
        {
            List<Window> result = new List<Window>();
            if (segment.GetLength() > stepSize)
            {
                segment.Domain = new Interval(0, 1);
                var total = Math.Floor(segment.GetLength() / stepSize);
                var trimRatio = 1-(stepSize * total / segment.GetLength());
                var stepRatio = (1-trimRatio) / total;
                List<double> ts = new List<double>();
                double t = trimRatio / 2 + stepRatio / 2;
                while (t < 1)
                {
                    ts.Add(t);
                    t = t + stepRatio;
                }

                result = ConstructWindows(segment, ts, true);
            }
            return result;
        }

        private static List<Window> FindButtWindows(Curve segment)
        {
            return FindButtWindows(segment, true);
        }

        /// <summary>
        /// Dividing into six parts gives five interior points; indices 0 and 4 put two windows at
        /// 1/6 and 5/6 of the length.
        /// </summary>
        private static List<Window> FindButtWindows(Curve segment, bool flip)
        {
            var ts = segment.DivideByCount(6, false, out Point3d[] _)
                .Where((pt, index) => index == 0 || index == 4)
                .ToList();
            return ConstructWindows(segment, ts, flip);
        }

        private static List<Window> FindRegularSideWindows(Curve segment, double trueStepSize)
        {
            return FindRegularSideWindows(segment, trueStepSize, true);
        }

        private static List<Window> FindRegularSideWindows(Curve segment, double trueStepSize, bool flip)
        {
            return FindRegularSideWindows(segment, trueStepSize, flip, false);

        }
        /// <summary>
        /// Window centres sit one step apart, starting half a step from the start, or from the end
        /// when reverse is set. A centre closer than half a step to the far end (or to the start,
        /// when reversed) is dropped. Example: length 10000, step 2800, giving centres 1400, 4200,
        /// 7000 and 9800; 9800 is 200 from the end, so it is removed.
        /// </summary>
        private static List<Window> FindRegularSideWindows(Curve segment, double trueStepSize, bool flip, bool reverse)
        {
            // The segment is normalized to 0..1 so that 0.5 and 1 - t are fractions of the
            // segment.
            segment.Domain = new Interval(0, 1);
            if (segment.GetLength() <= trueStepSize)
            {
                var ts1 = new List<double> { 0.5 };
                return ConstructWindows(segment, ts1, flip);
            }
            var ts = segment.DivideByLength(trueStepSize / 2, false, out Point3d[] _)
                .Where((pt, index) => index % 2 == 0)
                .ToList();
            if (reverse)
            {
                ts = ts.Select(t => 1 - t).ToList();
                ts.Reverse();
            }


            if (reverse)
            {
                var startpt = segment.PointAt(ts[0]);
                if (Math.Round(startpt.DistanceTo(segment.PointAtStart), 2) < Math.Round(trueStepSize / 2, 2))
                {
                    ts.RemoveAt(0);
                }
            }
            else //regular
            {
                if (Math.Round(segment.PointAt(ts.Last()).DistanceTo(segment.PointAtEnd), 2) < Math.Round(trueStepSize/2, 2))
                {
                    ts.RemoveAt(ts.Count - 1);
                }
            }
            return ConstructWindows(segment, ts, flip);
        }

        /// <summary>
        /// Each window plane has its origin on the curve, X along the tangent and Y as world Z, so
        /// its normal is horizontal. Negating the tangent with flip reverses that normal, turning
        /// the window to face the opposite side.
        /// </summary>
        private static List<Window> ConstructWindows(Curve curveSegment, List<double> ts, bool flip)
        {
            List<Point3d> points = ts.Select(t => curveSegment.PointAt(t)).ToList();
            List<Vector3d> vs = ts.Select(t => curveSegment.TangentAt(t)).ToList();
            if (flip)
            {
                vs = vs.Select(v => -v).ToList();
            }

            List<Window> result = new List<Window>();
            for (int i = 0; i < points.Count; i++)
            {
                Plane newPlane = new Plane(points[i], vs[i], Vector3d.ZAxis);
                result.Add(new Window(newPlane));
            }
            return result;
        }
        /// <summary>
        /// Undefined puts the origin at the start of segment 0, with X running back along the last
        /// segment. Regular uses the two longest sides, Tower and CornerTower the two shortest. For
        /// those, the lower one gives the origin at its end, with X pointing toward its start.
        /// Corner takes the longest even-indexed and odd-indexed sides and puts the origin at the
        /// corner between them. Y is always X rotated 90° about world Z.
        /// </summary>
        private static void FindHblockPlane(HBlock hblock)
        {
            var boundary = hblock.Boundary;
            var hblockType = hblock.HBlockType;
            var segments = boundary.DuplicateSegments();
            switch (hblockType)
            {
                case HBlockType.Undefined:
                    var v = segments[segments.Length - 1].PointAtStart - segments[segments.Length - 1].PointAtEnd;
                    var o = v;
                    o.Rotate(Math.PI / 2, Vector3d.ZAxis);
                    hblock.Plane = new Plane(segments[0].PointAtStart, v, o);
                    break;

                case HBlockType.Regular:
                case HBlockType.Tower:
                case HBlockType.CornerTower:
                    List<Curve> longerSegments = new List<Curve>();
                    if (hblockType == HBlockType.Regular)
                        longerSegments = segments.OrderByDescending(c => c.GetLength()).Take(2).ToList();
                    else
                        longerSegments = segments.OrderBy(c => c.GetLength()).Take(2).ToList();

                    var bottomCurve = GetBottomSegment(longerSegments);
                    var xAxis = bottomCurve.PointAtStart - bottomCurve.PointAtEnd;
                    var yAxis = xAxis;
                    yAxis.Rotate(Math.PI / 2, Vector3d.ZAxis);
                    hblock.Plane = new Plane(bottomCurve.PointAtEnd, xAxis, yAxis);
                    break;

                case HBlockType.Corner:
                    FindLongestCurvesInCorners(segments, out Curve evenLongestCurve, out Curve oddLongestCurve);
                    var xAxises = new List<Vector3d>(2);
                    Point3d origin;
                    // Point3d equality is exact, with no tolerance. Either branch collects two
                    // directions pointing away from the shared origin.
                    if (evenLongestCurve.PointAtStart == oddLongestCurve.PointAtEnd)
                    {
                        xAxises.Add(evenLongestCurve.PointAtEnd - evenLongestCurve.PointAtStart);
                        xAxises.Add(oddLongestCurve.PointAtStart - oddLongestCurve.PointAtEnd);
                        origin = evenLongestCurve.PointAtStart;
                    }
                    else
                    {
                        xAxises.Add(oddLongestCurve.PointAtEnd - oddLongestCurve.PointAtStart);
                        xAxises.Add(evenLongestCurve.PointAtStart - evenLongestCurve.PointAtEnd);
                        origin = oddLongestCurve.PointAtStart;
                    }

                    Vector3d xAxisCorner;
                    // A smaller sine means a direction closer to parallel with world Y, in either
                    // sense. The second candidate is used as is in that case; otherwise the first
                    // is used negated.
                    if (Math.Sin(Vector3d.VectorAngle(Vector3d.YAxis, xAxises[1])) < Math.Sin(Vector3d.VectorAngle(Vector3d.YAxis, xAxises[0])))
                        xAxisCorner = xAxises[1];
                    else
                        xAxisCorner = -xAxises[0];
                    var yAxisCorner = xAxisCorner;
                    yAxisCorner.Rotate(Math.PI / 2, Vector3d.ZAxis);
                    hblock.Plane = new Plane(origin, xAxisCorner, yAxisCorner);
                    break;

                default:
                    hblock.Plane = Plane.Unset;
                    break;
            }
        }

        /// <summary>
        /// Needs at least six segments. In an L-shape of right angles, even and odd indices run in
        /// the two alternating directions.
        /// </summary>
        private static void FindLongestCurvesInCorners(Curve[] curveSegments, out Curve evenLongestCurve, out Curve oddLongestCurve)
        {
            
            List<Curve> evenCurves = new List<Curve> { curveSegments[0], curveSegments[2], curveSegments[4] };
            evenLongestCurve = evenCurves.OrderByDescending(c => c.GetLength()).First();

            List<Curve> oddCurves = new List<Curve> { curveSegments[1], curveSegments[3], curveSegments[5] };
            oddLongestCurve = oddCurves.OrderByDescending(c => c.GetLength()).First();
        }

        /// <summary>
        /// Picks whichever of the first two curves has the lower endpoint in world Y; on a tie the
        /// second is returned.
        /// </summary>
        private static Curve GetBottomSegment(List<Curve> curveSegments)
        {
            List<double> lowerEndYs = new List<double>();
            foreach (Curve c in curveSegments)
            {
                if (c.PointAtStart.Y < c.PointAtEnd.Y)
                    lowerEndYs.Add(c.PointAtStart.Y);
                else
                    lowerEndYs.Add(c.PointAtEnd.Y);
            }

            if (lowerEndYs[0] < lowerEndYs[1])
                return curveSegments[0];
            else
                return curveSegments[1];
        }

        /// <summary>
        /// Judges each segment by its chord (end minus start), with angle tolerance from the active
        /// Rhino document. A rectangle is four sides where both opposite pairs are parallel in
        /// either sense and sides 0 and 1 are perpendicular. Its shortest side decides Regular or
        /// Tower. Six segments, each perpendicular to the one before, make a Corner; the
        /// last-to-first angle is not checked. Anything else, including a four-sided non-rectangle,
        /// stays Undefined, and CornerTower is never assigned here.
        /// </summary>
        private static void FindHblockType(HBlock hblock, double stepSize)
        {
            var segments = hblock.Boundary.DuplicateSegments();
            double angleTolerance = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            List<Vector3d> vectors = new List<Vector3d>();
            foreach (var c in segments)
            {
                Vector3d curveVector = c.PointAtEnd - c.PointAtStart;
                vectors.Add(curveVector);
            }


            if (segments.Length == 4)
            {
                if (vectors[0].IsParallelTo(vectors[2], angleTolerance) != 0)
                {
                    if (vectors[1].IsParallelTo(vectors[3], angleTolerance) != 0)
                    {
                        if (vectors[0].IsPerpendicularTo(vectors[1], angleTolerance))
                        {
                            var width = vectors.OrderBy(vector => vector.Length).First().Length;
                            // Tower requires the shortest side to reach both 5 steps and 16000.
                            // With step 3000, any rectangle narrower than 16000 is Regular.
                            if (width < stepSize * 5 || width < 16000)
                                hblock.HBlockType = HBlockType.Regular;
                            else
                                hblock.HBlockType = HBlockType.Tower;
                            return;
                        }
                    }
                }

                hblock.HBlockType = HBlockType.Undefined;
            }
            else if (segments.Length == 6)
            {
                for (int i = 1; i < segments.Length; i++)
                {
                    if (!vectors[i].IsPerpendicularTo(vectors[i - 1], angleTolerance))
                    {
                        hblock.HBlockType = HBlockType.Undefined;
                        return;
                    }
                }

                hblock.HBlockType = HBlockType.Corner;
            }
            else
                hblock.HBlockType = HBlockType.Undefined;

        }

    }




}
