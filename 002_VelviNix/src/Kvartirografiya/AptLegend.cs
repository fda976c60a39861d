/*
 * Describes a text label placed beside an apartment. The label plane is moved along its own X
 * axis, and the text height is scaled by the same size factor.
 */
using System.Drawing;
using Rhino.Geometry;

namespace VelviNix.Kvartirografiya
{
    public class AptLegend
    {
        public Plane Plane { get; set; }
        public string Text { get; set; }
        public double TextSize { get; set; }
        public string TextFont { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// Example: size 2, offset 0.5 and textSize 0.3 move the origin 1 unit along X, or -1 with
        /// flip, and give TextSize 0.6.
        /// </summary>
        public AptLegend(Plane plane, string text, double size, double offset, double textSize, string font, Color color, bool flip)
        {
            Vector3d vec = plane.XAxis * (size * offset);
            if (flip) vec.Reverse();
            plane.Origin += vec;
            Plane = plane;
            Text = text;
            TextSize = size * textSize;
            TextFont = font;
            Color = color;
        }
    }
}
