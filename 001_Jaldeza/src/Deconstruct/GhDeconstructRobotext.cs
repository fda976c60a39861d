/*
 * Grasshopper component that unpacks one wrapped robotext into its id and the attributes of its
 * text object: plain text, anchor plane, dimension style name, scale, font flags, alignments and
 * height. After the usual null check, every output except Id is read from the same TextObject. The
 * last output is computed rather than stored: it is the length of the longest line in the plain
 * text. Outputs are addressed by registered name.
 */
using System;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructRobotext : GH_Component
    {
        public GhDeconstructRobotext() : base("Deconstruct Robotext", "DeRo", "Разбирает роботекст",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Robotext", "Rt", "Robotext", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Robotext Id", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "Plain text", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Anchor plane", GH_ParamAccess.item);
            pManager.AddTextParameter("Style", "St", "Annotation style", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scale", "Sc", "Model space scale", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bold", "B", "Bold font", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Italic", "I", "Italic font", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Underline", "U", "Underline font", GH_ParamAccess.item);
            // Alignment is reported as text, so the enum values written in SolveInstance reach the
            // output as their names.
            pManager.AddTextParameter("Horizontal", "HA", "Horisontal Alignment. Can be Left, Center or Right",
                GH_ParamAccess.item);
            pManager.AddTextParameter("Vertical", "VA", "Vertical Alignment. Can be Top, Middle or Bottom",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Font height in document dimstyle", GH_ParamAccess.item);
            // Despite describing a wrapping limit, this output is measured from the existing text,
            // not read from a stored setting.
            pManager.AddIntegerParameter("Max Line Length", "ML",
                "Maximum line length in symbols include whitespaces for text wrapping", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Robotext gh_robotext = null;
            // A failed GetData leaves gh_robotext null, and the short-circuit keeps Value from
            // being touched.
            if (!DA.GetData(0, ref gh_robotext) || gh_robotext.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in input");
                return;
            }
            
            var robotext = gh_robotext.Value;
            DA.SetData("Id", robotext.Id);
            DA.SetData("Text", robotext.TextObject.PlainText);
            DA.SetData("Plane", robotext.TextObject.Plane);
            // The null-conditional yields a null style name when the text object has no dimension
            // style.
            DA.SetData("Style", robotext.TextObject.DimensionStyle?.Name);
            DA.SetData("Scale", robotext.TextObject.DimensionScale);
            // These flags are true only when the whole text carries the style, so mixed formatting
            // reports false.
            DA.SetData("Bold", robotext.TextObject.IsAllBold());
            DA.SetData("Italic", robotext.TextObject.IsAllItalic());
            DA.SetData("Underline", robotext.TextObject.IsAllUnderlined());
            DA.SetData("Horizontal", robotext.TextObject.TextHorizontalAlignment);
            DA.SetData("Vertical", robotext.TextObject.TextVerticalAlignment);
            DA.SetData("Height", robotext.TextObject.TextHeight);
            // Splitting on both '\r' and '\n' turns "ab\r\ncde" into "ab", "" and "cde", giving a
            // maximum of 3; the empty piece between CR and LF cannot raise the maximum. Empty text
            // gives a single "" and therefore 0.
            DA.SetData("Max Line Length", robotext.TextObject.PlainText.Split('\r', '\n').Max(l => l.Length));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("eff3469f-1ab9-4e25-b122-e7dd1dc64e0f"); }
        }
    }
}
