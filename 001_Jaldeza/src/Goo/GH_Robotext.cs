/*
 * Wraps a text item, made of an id and an annotation object, as Grasshopper geometry. Placement,
 * bounds and movement all go through the annotation's plane. The bounding box is that plane's
 * origin grown by 1, the preview draws the annotation, and Transform moves the plane of a copied
 * item. A missing text object is treated like an empty wrapper: no box, no drawing, empty text and
 * no transformed result.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Goo
{
    public class GH_Robotext : GH_GeometricGoo<Robotext>, IGH_PreviewData
    {
        public override BoundingBox Boundingbox
        {
            get { return CalulateBoundingBox(); }
        }

        public GH_Robotext()
        {
        }

        public GH_Robotext(Robotext robotext)
        {
            if (robotext != null)
            {
                Value = robotext;
            }
        }

        /// <summary>
        /// Duplicates through the text's copy constructor. A null wrapper leaves Value null.
        /// </summary>
        public GH_Robotext(GH_Robotext robotextGoo)
        {
            if (robotextGoo != null)
            {
                Value = new Robotext(robotextGoo.Value);
            }
        }

        private BoundingBox CalulateBoundingBox()
        {
            if (Value == null || Value.TextObject == null || !Value.TextObject.Plane.IsValid)
            {
                return BoundingBox.Unset;
            }

            // Only the origin is collected, so the result is a 2-unit cube centred on it and the
            // text's own extent is not measured. For example, origin (0,0,10) gives (-1,-1,9) to
            // (1,1,11).
            var points = new List<Point3d> { Value.TextObject.Plane.Origin };
            if (points.Count > 1)
            {
                return new BoundingBox(points);
            }
            BoundingBox bBox = new BoundingBox(points);
            bBox.Inflate(1);
            return bBox;
        }

        public override string TypeName
        {
            get { return "Robotext"; }
        }

        public override string TypeDescription
        {
            get { return "Роботекст: айди и текстовый объект"; }
        }

        public BoundingBox ClippingBox
        {
            get { return Boundingbox; }
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Отрисовка текстовых объектов элемента
            if (Value == null || Value.TextObject == null)
            {
                return;
            }

            // Drawn as an annotation in the colour supplied by args.
            args.Pipeline.DrawAnnotation(Value.TextObject, args.Color);
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Robotext(this);
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Robotext(this);
        }

        public override string ToString()
        {
            if (Value == null || Value.TextObject == null)
            {
                return string.Empty;
            }

            // With no id, the label is followed directly by " : " and the plain text. With an id,
            // the id sits between the label and the colon.
            return Value.Id == null ? "Роботекcт : " + Value.TextObject.PlainText : "Роботекcт " + Value.Id + " : " + Value.TextObject.PlainText;
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null || Value.TextObject == null)
            {
                return null;
            }

            Robotext robotextDup = new Robotext(Value);

            // The annotation plane is a value type, so it is transformed as a copy and written
            // back to the duplicate's text object.
            Plane annotationPlane = robotextDup.TextObject.Plane;
            annotationPlane.Transform(xform);
            robotextDup.TextObject.Plane = annotationPlane;

            return new GH_Robotext(robotextDup);
        }
    }
}
