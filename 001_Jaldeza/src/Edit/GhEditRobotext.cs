/*
 * Takes a Robotext and outputs a new one with any of its fields replaced. SolveInstance first
 * seeds local variables from the incoming text object: id, plain text, plane, style name, scale,
 * font flags, alignments and height. It then lets each connected input overwrite its variable and
 * finally builds a fresh Robotext from all of them. Optional wrapping reuses the SplitToLines
 * method of GhCreateRobotext.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using System.Drawing;

namespace Jaldeza.Edit
{
    /// <summary>
    /// Node that edits a text label. An unconnected input keeps the incoming text's value.
    /// </summary>
    public class GhEditRobotext : GH_Component
    {
        public GhEditRobotext()
          : base("Edit Robotext", "EdRo",
              "Редактирование роботекста",
              "Jaldeza-new", "Edit")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input indexes 0 to 12 here match the GetData calls in SolveInstance one for one.
            pManager.AddGenericParameter("Robotext", "Rt", "Robotext", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Robotext Id", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "Plain text", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Anchor plane", GH_ParamAccess.item);
            pManager.AddTextParameter("Style", "St", "Annotation style", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scale", "Sc", "Model space scale", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bold", "B", "Bold font", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Italic", "I", "Italic font", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Underline", "U", "Underline font", GH_ParamAccess.item);
            pManager.AddTextParameter("Horizontal", "HA", "Horisontal Alignment. Can be Left, Center or Right",
                GH_ParamAccess.item);
            pManager.AddTextParameter("Vertical", "VA", "Vertical Alignment. Can be Top, Middle or Bottom",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Font height in document dimstyle", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Max Line Length", "ML", "Maximum line length in symbols " +
                "include whitespaces for text wrapping", GH_ParamAccess.item);

            // Only the Robotext input is required; the rest are optional.
            for (int i = 1; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robotext", "Rt", "Robotext", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Robotext rtGoo = null;
            // The solve stops unless the goo, its Value and the wrapped TextObject are all
            // present, because the defaults below are read from TextObject.
            if (!DA.GetData(0, ref rtGoo) || rtGoo.Value == null || rtGoo.Value.TextObject == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in input");
                return;
            }
            // Unconnected inputs keep the values of the incoming text.
            var t = rtGoo.Value.TextObject;
            // The ?. operator makes style null when the text has no dimension style.
            string id = rtGoo.Value.Id, text = t.PlainText, style = t.DimensionStyle?.Name;
            // Alignments become enum names such as "Center" and are handed back to the Robotext
            // constructor as strings.
            string horAlign = t.TextHorizontalAlignment.ToString(), verAlign = t.TextVerticalAlignment.ToString();
            Plane plane = t.Plane;
            double scale = t.DimensionScale, h = t.TextHeight;
            bool b = t.IsAllBold(), i = t.IsAllItalic(), u = t.IsAllUnderlined();
            // Zero means no wrapping; unlike the other values, it is not taken from the text
            // object.
            int maximumLineLength = 0;

            // GetData leaves a variable untouched when its input has no data, so each call either
            // overrides or keeps the seeded value. No emptiness or validity checks are made here,
            // so connected values are applied exactly as given.
            DA.GetData(1, ref id);
            DA.GetData(2, ref text);
            DA.GetData(3, ref plane);
            DA.GetData(4, ref style);
            DA.GetData(5, ref scale);
            DA.GetData(6, ref b);
            DA.GetData(7, ref i);
            DA.GetData(8, ref u);
            DA.GetData(9, ref horAlign);
            DA.GetData(10, ref verAlign);
            DA.GetData(11, ref h);
            // Wrapping happens only for a connected value above zero. For example, 20 sends the
            // text and 20 to SplitToLines, while 0 or a negative number leaves the text as it is.
            if (DA.GetData(12, ref maximumLineLength) && maximumLineLength > 0)
                text = new Export.GhCreateRobotext().SplitToLines(text, maximumLineLength);

            // The output is a newly constructed Robotext; rtGoo.Value itself is not modified.
            DA.SetData(0, new GH_Robotext(new Robotext(id, text, plane, style, scale, b, i, u, horAlign, verAlign, h)));
        }
        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("bae19716-0c7c-4acc-b30c-457babacab55"); }
        }
    }
}
