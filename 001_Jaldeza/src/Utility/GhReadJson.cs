/*
 * Turns a JSON string into Grasshopper output items, either as a type named on the Type input or
 * as one of a fixed set of types chosen from the context menu. With a type name, Newtonsoft.Json
 * deserializes into a List of that type, and a single object is wrapped in a one-item list so the
 * output is a list either way. Without a type name, the menu choice held in Message selects a
 * DeserializeJson<T>.GetList call, and most results are wrapped in their goo types. Message is
 * saved and restored under the "JsonOption" key so the choice survives a document reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

using Rhino.Geometry;

using VelviNix;
using Jaldeza.Goo;
using Rhino;

namespace Jaldeza.Utility
{
    public class GhReadJson : GH_Component
    {
        // ComponentGuid must be unique
        public override Guid ComponentGuid
        {
            get { return new Guid("FD19748A-2890-402C-916C-78A653814EC0"); }
        }

        /// <summary>
        /// Menu labels; SolveInstance compares Message against these exact strings, and each of the
        /// eleven has a matching case.
        /// </summary>
        private readonly List<string> classes = new List<string>()
        {
            "Apartment", "Courtyard", "Element", "HBlock", "Level", "UBlock", "Plane", "Robohatch", "Roboattributes", "LevelCode", "UnitMix"
        };

        /// <summary>
        /// Initializes a new instance of the GhReadJson class.
        /// </summary>
        public GhReadJson()
          : base("ReadJson", "ReadJson",
              "Deserialize json",
              "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            var typeMessage = "Тип объекта, включая имя сборки. Если тип указан, то json будет десериализован в этот тип.\n" +
                "Пример: \"Rhino.Geometry.Curve, RhinoCommon\" или \"VelviNix.HBlock, Jaldeza\"";
            pManager.AddTextParameter("Json", "J", "Json string", GH_ParamAccess.item);
            pManager.AddTextParameter("Type", "T", typeMessage, GH_ParamAccess.item);

            // Type is optional; when it is empty, the menu choice decides the target type instead.
            pManager[1].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "Grasshopper object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var json = string.Empty;
            var type = string.Empty;
            if (!DA.GetData(0, ref json)) return;
            DA.GetData(1, ref type);


            // A non-empty Type input takes precedence over the menu selection.
            if (!string.IsNullOrEmpty(type))
            {
                var t = Type.GetType(type);
                // The list type is built first because both branches need it: the array branch
                // deserializes straight into it, and the object branch creates an empty instance
                // to hold the single result.
                var listType = typeof(List<>).MakeGenericType(t);
                // Only surrounding whitespace is ignored here, so "  [ {...} ]" takes the list
                // branch and "{...}" takes the single-object branch.
                if (json.Trim().StartsWith("["))
                {
                    var ob = Newtonsoft.Json.JsonConvert.DeserializeObject(json, listType);
                    DA.SetDataList(0, ob as System.Collections.IEnumerable);
                }
                else
                {
                    var ob = Newtonsoft.Json.JsonConvert.DeserializeObject(json, t);
                    var list = Activator.CreateInstance(listType) as System.Collections.IList;
                    list.Add(ob);
                    DA.SetDataList(0, list);
                }
            }
            else
            {
                // With no type name and no menu choice, nothing is output.
                if (string.IsNullOrEmpty(Message)) return;

                // Each case matches a label in classes. Plane and UnitMix results are output as
                // plain objects, while the others are first wrapped in their goo types.
                switch (Message)
                {
                    case "Element":
                        var elem = DeserializeJson<Element>.GetList(json);
                        DA.SetDataList(0, elem.Select(d => new GH_Element(d)));
                        break;
                    case "Apartment":
                        var apt = DeserializeJson<Apartment>.GetList(json);
                        DA.SetDataList(0, apt.Select(d => new GH_Apartment(d)));
                        break;
                    case "Courtyard":
                        var cyrd = DeserializeJson<Courtyard>.GetList(json);
                        DA.SetDataList(0, cyrd.Select(d => new GH_Courtyard(d)));
                        break;
                    case "HBlock":
                        var hb = DeserializeJson<HBlock>.GetList(json);
                        DA.SetDataList(0, hb.Select(d => new GH_HBlock(d)));
                        break;
                    case "Level":
                        var lvl = DeserializeJson<Level>.GetList(json);
                        DA.SetDataList(0, lvl.Select(d => new GH_Level(d)));
                        break;
                    case "Plane":
                        var pl = DeserializeJson<Rhino.Geometry.Plane>.GetList(json);
                        DA.SetDataList(0, pl);
                        break;
                    case "UBlock":
                        var ub = DeserializeJson<UBlock>.GetList(json);
                        DA.SetDataList(0, ub.Select(d => new GH_UBlock(d)));
                        break;
                    case "Robohatch":
                        var hatch = DeserializeJson<Rhino.Geometry.Hatch>.GetList(json);
                        DA.SetDataList(0, hatch.Select(rh => new GH_Hatch(rh)));
                        break;
                    case "Roboattributes":
                        var ra = DeserializeJson<Rhino.DocObjects.ObjectAttributes>.GetList(json);
                        DA.SetDataList(0, ra.Select(ra1 => new GH_Attributes(ra1)));
                        break;
                    case "LevelCode":
                        var lc = DeserializeJson<VelviNix.Kvartirografiya.LevelCode>.GetList(json);
                        DA.SetDataList(0, lc.Select(code => new GH_LevelCode(code)));
                        break;
                    case "UnitMix":
                        var k = DeserializeJson<VelviNix.Kvartirografiya.Kvartirografiya>.GetList(json);
                        DA.SetDataList(0, k);
                        break;
                }
            }

        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {


            GH_DocumentObject.Menu_AppendSeparator(menu);
            foreach (var cl in classes)
            {
                // Each label is a checkable item, and the one equal to Message is shown checked.
                Menu_AppendItem(menu, cl, ElementClicked, true, Message == cl);
            }
        }

        private void ElementClicked(Object sender, EventArgs e)
        {
            // The clicked label becomes Message, which both selects the deserialization case and
            // is shown under the component; expiring the solution re-runs SolveInstance with the
            // new choice.
            Message = (sender as ToolStripMenuItem).Text;
            ExpireSolution(true);
        }

        public override bool Write(GH_IWriter writer)
        {
            // Stores the menu choice with the document under the same key that Read uses to
            // restore it.
            writer.SetString("JsonOption", Message);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            Message = reader.GetString("JsonOption");
            return base.Read(reader);
        }

    }
}
