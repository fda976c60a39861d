/*
 * Wraps apartment data for Grasshopper so it can pass between components, be previewed as wires
 * and be moved in the viewport. GH_Apartment holds an apartment placed by its own Plane, while its
 * AptGeometry keeps a separate plane of its own. Drawing and bounding both use GH_AptGeometry and
 * map the geometry from its own plane onto the apartment plane. Moving an apartment therefore only
 * rewrites its Plane, and the geometry follows at draw time. GH_AptGeometry moves all of its own
 * parts and builds its box from the boundary, rooms, windows and door, handing rooms and windows
 * to GH_Element and GH_Window.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using VelviNix;
using System.Collections.Generic;
using System.Linq;

namespace Jaldeza.Goo
{
    public class GH_Apartment : GH_GeometricGoo<Apartment>, IGH_PreviewData
    {
        public GH_Apartment()
        {
        }

        public GH_Apartment(Apartment apartment)
        {
            Value = apartment;
        }

        public GH_Apartment(GH_Apartment apartmentGoo)
        {
            // Copy constructor: a null source or an empty one leaves this wrapper empty. Otherwise
            // the apartment is copied through the Apartment copy constructor, so the duplicate
            // holds a separate Apartment object.
            if (apartmentGoo?.Value == null)
                return;
            Value = new Apartment(apartmentGoo.Value);
        }

        #region properties

        public override Rhino.Geometry.BoundingBox Boundingbox
        {
            get
            {
                return CalulateBoundingBox();
            }
        }

        private BoundingBox CalulateBoundingBox()
        {
            
            // An invalid apartment plane gives an Unset box, even when geometry exists.
            if (Value == null || !Value.Plane.IsValid)
                return BoundingBox.Unset;
            var points = new List<Point3d>() { Value.Plane.Origin };
            if(Value.AptGeometry != null)
            {
                // Geometry corners are taken once the geometry's plane is mapped onto the apartment
                // plane, as in the preview.
                points.AddRange(new GH_AptGeometry(Value.AptGeometry).GetBoundingBox(Rhino.Geometry.Transform.PlaneToPlane(Value.AptGeometry.Plane, Value.Plane)).GetCorners());
            }
            // With only the origin the box would be a single point, so the origin is added twice
            // and the box is inflated by 1 on every side. For example, origin (5,5,0) gives a box
            // from (4,4,-1) to (6,6,1).
            if (points.Count > 1)
            {
                return new BoundingBox(points);
            }
            else
            {
                points.Add(Value.Plane.Origin);
                var bb = new BoundingBox(points);
                bb.Inflate(1);
                return bb;
            }
        }

        public override string TypeName
        {
            get
            {
                return "Apartment";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "Apartment";
            }
        }

        // IGH_PreviewData interface
        public BoundingBox ClippingBox => Boundingbox;
        #endregion properties

        #region overrides
        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Without geometry nothing is drawn, because the apartment plane alone has no wire
            // preview.
            if (Value == null || Value.AptGeometry == null)
                return;

            var acGoo = new GH_AptGeometry(Value.AptGeometry);
            var aptPlane = Value.AptGeometry.Plane;
            var valuePlane = Value.Plane;
            // Maps the geometry from its own plane onto the apartment plane, so an apartment moved
            // by Transform is drawn in its new place without its AptGeometry being changed.
            var transform = Rhino.Geometry.Transform.PlaneToPlane(aptPlane, valuePlane);
            var acTransformed = acGoo.Transform(transform) as GH_AptGeometry;
            acTransformed.DrawViewportWires(args);
        }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Apartment(this);
        }
        /// <summary>
        /// Gets the box by transforming a copy and reading that copy's box. A null Value gives a
        /// null copy and so an Unset box.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }
        /// <summary>
        /// Ignores the morph and returns an unchanged copy.
        /// </summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Apartment(this);
        }
        public override string ToString()
        {
            if (Value == null)
                return string.Empty;
            return "Квартира: " + Value?.Id;
        }

        /// <summary>
        /// Only the apartment plane moves. Plane is a struct, so it is read, transformed and
        /// written back onto the copied apartment, and the geometry is placed at draw time from
        /// that plane.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
                return null;
            var newVal = new Apartment(Value);
            var newPlane = newVal.Plane;
            newPlane.Transform(xform);
            newVal.Plane = newPlane;
            return new GH_Apartment(newVal);
        }

        #endregion overrides

    }

    /// <summary>
    /// Wraps an apartment layout made of a boundary curve, rooms, windows, a door point and a
    /// plane, which Transform moves together.
    /// </summary>
    public class GH_AptGeometry : GH_GeometricGoo<AptGeometry>, IGH_PreviewData
    {
        public GH_AptGeometry()
        {
        }

        public GH_AptGeometry(AptGeometry aptGeometry)
        {
            Value = aptGeometry;
        }

        /// <summary>
        /// A null source leaves this wrapper empty; otherwise the value is copied with the
        /// AptGeometry copy constructor.
        /// </summary>
        public GH_AptGeometry(GH_AptGeometry aptGeometryGoo)
        {
            if (aptGeometryGoo == null)
                return;
            Value = new AptGeometry(aptGeometryGoo.Value);
        }
        #region properties

        public BoundingBox ClippingBox => Boundingbox;

        public override Rhino.Geometry.BoundingBox Boundingbox
        {
            get
            {
                return CalulateBoundingBox();
            }
        }

        private BoundingBox CalulateBoundingBox()
        {
            // Without a boundary there is no box at all, even if rooms, windows or a door exist.
            if (Value == null || Value.Boundary == null)
                return BoundingBox.Unset;
            var points = new List<Point3d>();
            points.AddRange(Value.Boundary.GetBoundingBox(false).GetCorners());
            if (Value.Rooms != null)
            {
                foreach (Element element in Value.Rooms)
                {
                    points.AddRange(new GH_Element(element).Boundingbox.GetCorners());
                }
            }
            if (Value.Windows != null)
            {
                foreach (var window in Value.Windows)
                {
                    points.AddRange(new GH_Window(window).Boundingbox.GetCorners());
                }
            }
            // The door point counts only when it is valid.
            if (Value.Door.IsValid)
            {
                points.Add(Value.Door);
            }

            return new BoundingBox(points);
        }

        public override string TypeName
        {
            get
            {
                return "AptGeometry";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "AptGeometry";
            }
        }
        #endregion properties

        #region overrides
        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {

        }

        /// <summary>
        /// Draws the boundary, each room through GH_Element, and the door point, all in the preview
        /// colour. Windows add to the bounding box but are not drawn here.
        /// </summary>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value == null)
                return;
            if(Value.Boundary != null)
                args.Pipeline.DrawCurve(Value.Boundary, args.Color);
            if(Value.Rooms != null)
            {
                foreach (var room in Value.Rooms)
                {
                    new GH_Element(room).DrawViewportWires(args);
                }
            }

            args.Pipeline.DrawPoint(Value.Door, args.Color);
        }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_AptGeometry(this);
        }
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_AptGeometry(this);
        }
        public override string ToString()
        {
            if(Value != null)
                return $"Геометрия квартиры {Value.Id}, окон: {Value.Windows?.Count}";
            return null;
        }

        /// <summary>
        /// Moves every part of a copied layout by the same transform. Door and Plane are structs,
        /// so each is read, transformed and assigned back. The boundary curve is transformed in
        /// place through the copy's reference. Rooms and windows are rebuilt as new lists from the
        /// values of transformed GH_Element and GH_Window wrappers.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
                return null;
            var newVal = new AptGeometry(Value);

            var newDoor = newVal.Door;
            newDoor.Transform(xform);
            newVal.Door = newDoor;

            var newPlane = newVal.Plane;
            newPlane.Transform(xform);
            newVal.Plane = newPlane;

            newVal.Boundary?.Transform(xform);

            if(newVal.Rooms != null)
            {
                var newRooms = new List<Element>();
                foreach (Element element in newVal.Rooms)
                {
                    var transElement = new GH_Element(element).Transform(xform) as GH_Element;
                    newRooms.Add(transElement.Value);
                }

                newVal.Rooms = newRooms;
            }

            // An empty window list is left as it is.
            if(newVal.Windows != null && newVal.Windows.Any())
            {
                var windows = new List<Window>();
                foreach (var window in newVal.Windows)
                {
                    var transWin = new GH_Window(window).Transform(xform) as GH_Window;
                    windows.Add(transWin.Value);
                }

                newVal.Windows = windows;
            }
            return new GH_AptGeometry(newVal);
        }

        #endregion overrides
    }
}
