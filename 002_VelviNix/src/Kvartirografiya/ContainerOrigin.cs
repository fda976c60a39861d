/*
 * Describes where a container sits: integer X and Y plus a horizontal and a vertical size anchor.
 * An origin can be built blank, copied from another origin, given directly, or parsed from a
 * two-letter anchor code. ToString prints X;Y followed by both anchor names, e.g. "10;20 Top
 * Left".
 */
using System;

namespace VelviNix.Kvartirografiya
{
    public class ContainerOrigin
    {
        public int X { get; set; }
        public int Y { get; set; }
        public HorizontalSizeAnchor HorizontalSizeAnchor { get; set; }
        public VerticalSizeAnchor VerticalSizeAnchor { get; set; }

        public ContainerOrigin()
        {
            
        }

        /// <summary>
        /// Copies all four values. A null source throws ArgumentNullException instead of yielding a
        /// default origin.
        /// </summary>
        public ContainerOrigin(ContainerOrigin other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            this.X = other.X;
            this.Y = other.Y;
            this.HorizontalSizeAnchor = other.HorizontalSizeAnchor;
            this.VerticalSizeAnchor = other.VerticalSizeAnchor;
        }

        public ContainerOrigin(int x, int y, HorizontalSizeAnchor xreference, VerticalSizeAnchor yreference)
        {
            this.X = x;
            this.Y = y;
            this.HorizontalSizeAnchor = xreference;
            this.VerticalSizeAnchor = yreference;
        }

        /// <summary>
        /// The first letter picks the horizontal anchor (T gives Top, B gives Bottom) and the
        /// second picks the vertical one (L gives Left, R gives Right), while X and Y stay 0.
        /// Matching is exact and case-sensitive, so "tl" or any other text reaches the final throw.
        /// </summary>
        public ContainerOrigin(string aptCellAnchorCode)
        {
            if (aptCellAnchorCode == "TL")
            {
                this.HorizontalSizeAnchor = HorizontalSizeAnchor.Top;
                this.VerticalSizeAnchor = VerticalSizeAnchor.Left;
            }
            else if (aptCellAnchorCode == "TR")
            {
                this.HorizontalSizeAnchor = HorizontalSizeAnchor.Top;
                this.VerticalSizeAnchor = VerticalSizeAnchor.Right;
            }
            else if (aptCellAnchorCode == "BL")
            {
                this.HorizontalSizeAnchor = HorizontalSizeAnchor.Bottom;
                this.VerticalSizeAnchor = VerticalSizeAnchor.Left;
            }
            else if (aptCellAnchorCode == "BR")
            {
                this.HorizontalSizeAnchor = HorizontalSizeAnchor.Bottom;
                this.VerticalSizeAnchor = VerticalSizeAnchor.Right;
            }
            else
            {
                throw new Exception("unknown AptCell anchor code " + aptCellAnchorCode + " for container origin");
            }
        }

        public override string ToString()
        {
            return string.Format("{0};{1} {2} {3}", X, Y, HorizontalSizeAnchor, VerticalSizeAnchor);
        }
    }
}
