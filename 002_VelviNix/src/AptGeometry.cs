/*
 * Holds an apartment's outline, plane, windows, rooms and door, and can build the outline from a
 * cell grid container. The container constructor turns each cell into a rectangle sized from the
 * container's horizontal and vertical step lists and offset by the summed steps before it. It then
 * unions the rectangles with ClipperTools and rotates the result to start at the origin. Transform
 * works on a copy, so the instance it is called on keeps its position.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using VelviNix.Kvartirografiya;


namespace VelviNix
{
    public class AptGeometry : ProtoElement
    {
        public Curve Boundary { get; set; }
        public ApartmentLocation AptCode { get; set; }
        public double RoomsCount { get; set; }
        public List<Window> Windows { get; set; }
        public Point3d Door { get; set; }
        public List<Element> Rooms { get; set; }
        public double Area { get; set; }
        public AptContainer AptContainer { get; set; }
        public bool Euro { get; set; }

        public AptGeometry() { }
        /// <summary>
        /// Copies another instance: Boundary is duplicated, and windows, rooms and container are
        /// rebuilt through their own constructors, while null lists stay null. A null argument
        /// leaves every property at its default.
        /// </summary>
        public AptGeometry(AptGeometry aptGeometry)
        {
            if (aptGeometry == null)
                return;
            Id = aptGeometry.Id;
            Plane = aptGeometry.Plane;
            Boundary = aptGeometry.Boundary?.DuplicateCurve();
            AptCode = aptGeometry.AptCode;
            RoomsCount = aptGeometry.RoomsCount;
            Windows = aptGeometry.Windows?.Select(e => new Window(e)).ToList();
            Door = aptGeometry.Door;
            Rooms = aptGeometry.Rooms?.Select(e => new Element(e)).ToList();
            Area = aptGeometry.Area;
            if (aptGeometry.AptContainer != null)
                AptContainer = new AptContainer(aptGeometry.AptContainer);
            Euro = aptGeometry.Euro;
        }

        /// <summary>
        /// Returns a transformed copy and leaves the source unchanged.
        /// </summary>
        internal AptGeometry Transform(Transform xform)
        {
            var apt = new AptGeometry(this);
            // Plane and Point3d are structs, so each is read into a local, transformed and
            // assigned back; transforming the property value directly would change only a
            // temporary copy.
            var plane = apt.Plane;
            plane.Transform(xform);
            apt.Plane = plane;
            apt.Boundary?.Transform(xform);

            if (apt.Windows != null && apt.Windows.Any())
                apt.Windows = apt.Windows.Select(win => win.Transform(xform)).ToList();

            if (apt.Rooms != null && apt.Rooms.Any())
                apt.Rooms = apt.Rooms.Select(r => r.Transform(xform)).ToList();

            var door = apt.Door;
            door.Transform(xform);
            apt.Door = door;

            return apt;
        }

        public AptGeometry(string id, Plane plane, Curve boundary)
        {
            // An empty id or a null boundary leaves the new instance with default values instead
            // of throwing.
            if (string.IsNullOrEmpty(id) || boundary == null)
                return;
            Id = id;
            Boundary = boundary;
            Plane = plane;
        }

        public AptGeometry(AptContainer apartmentContainer)
        {
            Id = apartmentContainer.Id;
            AptCode = apartmentContainer.CellsContainer.ApartmentLocation;
            RoomsCount = apartmentContainer.RoomCount;
            Boundary = GetPolylineFromAptContainer(apartmentContainer).ToNurbsCurve();
            Polyline box;
            Boundary.TryGetPolyline(out box);
            Plane = Plane.WorldXY;
            Area = apartmentContainer.Area;
            // Keeps the given container itself, not a new one built from it.
            AptContainer = apartmentContainer;
            Euro = apartmentContainer.Euro;
        }

        private static Polyline GetPolylineFromAptContainer(AptContainer apartmentContainer)
        {
            var cellPolylines = GetCellPolylinesFromAptContainer(apartmentContainer);
            // Merges the cell rectangles into one outline with a 0.1 tolerance; if the union
            // returns more than one polygon, only the first is kept.
            var apartmentPolyline = ClipperTools.Boolean(
                    ClipperLib.ClipType.ctUnion,
                    cellPolylines,
                    new List<Polyline>(),
                    0.1).FirstOrDefault();

            return AdjustAptPolylineStart(apartmentPolyline);
        }

        /// <summary>
        /// Shifts every point up by VerticalLength when the highest cell Y is non-negative, and
        /// left by HorizontalLength when the lowest cell X is negative.
        /// </summary>
        private static Polyline OrientAptPolyline(AptContainer apartmentContainer, Polyline polyline)
        {
            var maxY = apartmentContainer.CellsContainer.Cells.Max(c => c.Origin.Y);
            var minX = apartmentContainer.CellsContainer.Cells.Min(c => c.Origin.X);

            double vectY = 0;
            double vectX = 0;
            if (maxY >= 0)
                vectY = apartmentContainer.VerticalLength;
            if (minX < 0)
                vectX = -apartmentContainer.HorizontalLength;

            return new Polyline(polyline.ToList().Select(p => p + new Point3d(vectX, vectY, 0)));
        }

        private static List<Polyline> GetCellPolylinesFromAptContainer(AptContainer aptContainer)
        {
            var polylines = new List<Polyline>();
            for (int i = 0; i < aptContainer.CellsContainer.Cells.Count; i++)
            {
                var cell = aptContainer.CellsContainer.Cells[i];
                var points = new List<Point3d>();
                var scaleH = 0.0;
                var scaleV = 0.0;

                // L and R set the width to w times Scale, and U and D set the height; the anchor
                // side does not change which edge stays at the cell origin here. Any other value
                // leaves the cell unscaled.
                switch (cell.ScaleAnchor)
                {
                    case ScaleSide.L:
                        scaleH = 1.0 - cell.Scale;
                        break;
                    case ScaleSide.R:
                        scaleH = 1.0 - cell.Scale;
                        break;
                    case ScaleSide.U:
                        scaleV = 1.0 - cell.Scale;
                        break;
                    case ScaleSide.D:
                        scaleV = 1.0 - cell.Scale;
                        break;
                }

                var horizontalStepCount = aptContainer.HorizontalStepsDic[cell.Origin.HorizontalSizeAnchor].Count;
                // Wraps a negative index into the step list: with 3 steps, X = -2 gives (-2+3)%3 =
                // 1.
                var c = (cell.Origin.X + horizontalStepCount) % horizontalStepCount;
                var clonedApt = new AptContainer(aptContainer);
                var horSteps = clonedApt.HorizontalStepsDic;
                var w = horSteps[cell.Origin.HorizontalSizeAnchor][c];

                var cellOriginX = Math.Abs(cell.Origin.X);
                var hShift = 0.0;
                var horizontalShiftSign = 1;
                // Negative X counts cells from the far end toward the negative axis. With steps
                // [3,4,5] and X = -2, w = 4, cellOriginX becomes 1, the reversed list [5,4,3]
                // gives hShift = 5, and the rectangle spans x = -5 to -9. With X = 2 instead, w =
                // 5 and hShift = 3+4 = 7, so it spans 7 to 12.
                if (cell.Origin.X < 0)
                {
                    horizontalShiftSign = -1;
                    cellOriginX = cellOriginX - 1;
                    if (cellOriginX > 0)
                    {
                        horSteps[cell.Origin.HorizontalSizeAnchor].Reverse();
                        hShift = horSteps[cell.Origin.HorizontalSizeAnchor].Take(cellOriginX).Sum();
                    }
                }
                else
                {
                    hShift = horSteps[cell.Origin.HorizontalSizeAnchor].Take(cellOriginX).Sum();
                }

                var verticalStepCount = aptContainer.VerticalStepsDic[cell.Origin.VerticalSizeAnchor].Count;
                var h = (cell.Origin.Y + verticalStepCount) % verticalStepCount;
                var vertSteps = clonedApt.VerticalStepsDic;

                var v = vertSteps[cell.Origin.VerticalSizeAnchor][h];
                var vShift = 0.0;
                var verticalShiftSign = 1;

                var cellOriginY = Math.Abs(cell.Origin.Y);
                // Same scheme as the horizontal case, using the vertical step lists for height and
                // shift.
                if (cell.Origin.Y < 0)
                {
                    verticalShiftSign = -1;
                    cellOriginY = cellOriginY - 1;
                    if (cellOriginY > 0)
                    {
                        vertSteps[cell.Origin.VerticalSizeAnchor].Reverse();
                        vShift = vertSteps[cell.Origin.VerticalSizeAnchor].Take(cellOriginY).Sum();
                    }
                }
                else
                {
                    vShift = vertSteps[cell.Origin.VerticalSizeAnchor].Take(cellOriginY).Sum();
                }

                // Closed rectangle with its corner at the origin; the shift is added first and the
                // sign applied after, which mirrors negative cells.
                points.Add(new Point3d(0, 0, 0));
                points.Add(new Point3d(w - w * scaleH, 0, 0));
                points.Add(new Point3d(w - w * scaleH, v - v * scaleV, 0));
                points.Add(new Point3d(0, v - v * scaleV, 0));
                points.Add(new Point3d(0, 0, 0));

                for (int k = 0; k < points.Count; k++)
                {
                    points[k] = new Point3d((points[k].X + hShift) * horizontalShiftSign, (points[k].Y + vShift) * verticalShiftSign, 0);
                }

                polylines.Add(new Polyline(points));
            }
            return polylines;
        }

        private static Polyline AdjustAptPolylineStart(Polyline polyline)
        {
            // Distinct drops the repeated closing point, then the list is rotated to start at the
            // origin and closed again: [A,O,B,C,A] becomes [O,B,C,A,O].
            var polylinePoints = polyline.Distinct().ToList();
            var i = polylinePoints.IndexOf(new Point3d(0, 0, 0));
            var polylinePointsNew = polylinePoints.Skip(i).ToList();
            polylinePointsNew.AddRange(polylinePoints.Take(i + 1).ToList());

            return new Polyline(polylinePointsNew);
        }
    }
}
