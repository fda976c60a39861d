/*
 * Wraps a Rhino TextEntity together with an id. The object is built either from plain formatting
 * arguments or by copying another Robotext. Transfrom goes through the copy constructor, which
 * duplicates the TextEntity, so the transformed result never moves the original's text.
 */
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;

namespace VelviNix
{
    public class Robotext
    {
        public string Id { get; set; }
        public TextEntity TextObject { get; set; }
        public Robotext() { }

        public Robotext(Robotext robotext)
        {
            if (robotext == null) return;
            Id = robotext.Id;
            // Duplicate gives the copy its own entity, so later transforms on the copy leave the
            // source unchanged.
            TextObject = robotext.TextObject.Duplicate() as TextEntity;
        }

        public Robotext(string id, string plainText, Plane plane, string style, double scale, bool isBold, bool isItalic, bool isUnderline, string horAl, string vertAl, double height)
        {
            TextEntity t = new TextEntity();
            // Each argument overrides the TextEntity default only when it holds a usable value: a
            // non-empty string, a valid plane, or a scale or height above zero.
            if (!String.IsNullOrEmpty(id)) Id = id;
            if (!String.IsNullOrEmpty(plainText)) t.PlainText = plainText;
            if (plane.IsValid) t.Plane = plane;
            if (!String.IsNullOrEmpty(style))
            {
                // The style is looked up by name in the active document's dimension styles. An
                // unknown name throws instead of falling back to the default style.
                DimensionStyle ds = Rhino.RhinoDoc.ActiveDoc.DimStyles.FindName(style);
                if (ds == null)
                    throw new Exception("Annotation style not found");
                t.DimensionStyleId = ds.Id;
            }
            if (scale > 0) t.DimensionScale = scale;
            t.SetBold(isBold);
            t.SetItalic(isItalic);
            t.SetUnderline(isUnderline);
            // An alignment string must exactly match an enum member name, such as "Left". Any
            // other text is ignored and leaves the default alignment in place.
            if (!String.IsNullOrEmpty(horAl) && Enum.IsDefined(typeof(TextHorizontalAlignment), horAl))
                t.TextHorizontalAlignment = (TextHorizontalAlignment)Enum.Parse(typeof(TextHorizontalAlignment), horAl);
            if (!String.IsNullOrEmpty(vertAl) && Enum.IsDefined(typeof(TextVerticalAlignment), vertAl))
                t.TextVerticalAlignment = (TextVerticalAlignment)Enum.Parse(typeof(TextVerticalAlignment), vertAl);
            if (height > 0)
                t.TextHeight = height;
            TextObject = t;
        }

        /// <summary>
        /// Returns a transformed duplicate and leaves this instance as it was.
        /// </summary>
        public Robotext Transfrom(Transform xform)
        {
            Robotext rt = new Robotext(this);
            rt.TextObject.Transform(xform);
            return rt;
        }
    }
}
