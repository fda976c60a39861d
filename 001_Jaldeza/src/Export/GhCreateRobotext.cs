/*
 * Collects an id, plain text, an anchor plane and formatting inputs, optionally wraps the text,
 * and packs the result into a VelviNix Robotext emitted through Goo.GH_Robotext. Text and plane
 * are required, and a missing or invalid one stops the solve with an error. Id is optional and
 * only produces a warning when it is empty. Style and alignment strings are passed to the Robotext
 * constructor unchecked, and the maximum line length is used only for wrapping.
 */
using System;
using System.Text.RegularExpressions;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Export
{
    public class GhCreateRobotext : GH_Component
    {
        public GhCreateRobotext()
          : base("Create Robotext", "CreaTxt",
              "Создает текст для экспорта",
              "Jaldeza-new", "Export")
        { }

        /// <summary>
        /// Each match takes the longest run of 1 to maximumLineLength characters that ends before
        /// whitespace or the end of the string, and it replaces that whitespace with a newline. For
        /// "aaa bbb ccc" with length 7 this gives "aaa bbb\nccc\n", so the result always ends with
        /// a newline. A word longer than the limit is not broken: "abcdef" with length 3 gives
        /// "abcdef\n".
        /// </summary>
        public string SplitToLines(string stringToSplit, int maximumLineLength) =>
        Regex.Replace(stringToSplit, @"(.{1," + maximumLineLength + @"})(?:\s|$)", "$1\n");

        /// <summary>
        /// Регистрирует все входные параметры.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Robotext Id", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "Plain text", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Anchor plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddTextParameter("Style", "St", "Annotation style", GH_ParamAccess.item, "Millimeter Architectural");
            pManager.AddNumberParameter("Scale", "Sc", "Model space scale", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bold", "B", "Bold font", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Italic", "I", "Italic font", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Underline", "U", "Underline font", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Horizontal", "HA", "Horisontal Alignment. Can be Left, Center or Right", GH_ParamAccess.item, "Left");
            pManager.AddTextParameter("Vertical", "VA", "Vertical Alignment. Can be Top, Middle or Bottom", GH_ParamAccess.item, "Bottom");
            pManager.AddNumberParameter("Height", "H", "Font height in document dimstyle", GH_ParamAccess.item);
            // Input 11 is never passed to Robotext; SolveInstance only uses it to decide whether
            // and where to wrap.
            pManager.AddIntegerParameter("Max Line Length", "ML", "Maximum line length in symbols include whitespaces for text wrapping", GH_ParamAccess.item);

            // Text and Plane (inputs 1 and 2) are the only required inputs; every other input is
            // optional.
            pManager[0].Optional = true;
            for (int i = 3; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        /// <summary>
        /// Регистрирует все выходные параметры.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robotext", "Rt", "Robotext", GH_ParamAccess.item);
        }

        /// <summary>
        /// Основной метод компонента. Сюда помещается вся логика.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string rtId = string.Empty;
            string text = string.Empty;
            Plane plane = Plane.Unset;
            string style = string.Empty;
            double scale = 0;
            bool b = false;
            bool i = false;
            bool u = false;
            string horAlign = string.Empty;
            string verAlign = string.Empty;
            double h = 0;
            int maximumLineLength = 0;

            // An empty Id only raises a warning, and the solve continues and passes that Id to
            // Robotext unchanged.
            if (DA.GetData(0, ref rtId) && string.IsNullOrEmpty(rtId))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Id input is null or empty");
            }

            if (!DA.GetData(1, ref text) || string.IsNullOrEmpty(text))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plain text input is null or empty");
                return;
            }

            if (!DA.GetData(2, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid plane");
                return;
            }

            DA.GetData(3, ref style);
            // Scale and Height have no input defaults. When they are not supplied, their locals
            // stay 0, and Robotext receives 0.
            DA.GetData(4, ref scale);
            DA.GetData(5, ref b);
            DA.GetData(6, ref i);
            DA.GetData(7, ref u);
            DA.GetData(8, ref horAlign);
            DA.GetData(9, ref verAlign);
            DA.GetData(10, ref h);

            // Wrapping happens only for a positive length. A value of 0, a negative value or a
            // missing input leaves the text as entered.
            if (DA.GetData(11, ref maximumLineLength) && maximumLineLength > 0) text = SplitToLines(text, maximumLineLength);

            // The argument order must match the Robotext constructor. Several arguments share the
            // types string and bool, so a swap here would still compile.
            Robotext robotext = new Robotext(rtId, text, plane, style, scale, b, i, u, horAlign,
                verAlign, h);

            DA.SetData(0, new Goo.GH_Robotext(robotext));
        }

        /// <summary>
        /// Иконка компонента.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Уникальный код компонента.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1afb8f07-42b7-4653-a18a-01659b8ff7b2");
    }
}
