/*
 * Serializes incoming Grasshopper items to indented JSON with Newtonsoft.Json, unwrapping goo
 * items through their Value property where one exists. Null items are dropped first. If any
 * remaining item exposes a non-null Value, only those values are serialized; otherwise the items
 * themselves are. Two or more items give a JSON array, one gives a single object, and none gives
 * an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

namespace Jaldeza.Utility
{
    public class GhSaveJson : GH_Component
    {
        public override Guid ComponentGuid
        {
            get { return new Guid("7A73364E-332D-4ABC-9C67-31C42757D02C"); }
        }
        public GhSaveJson() : base("Serialize Json", "CreateJson", "Сериализует объект в Json. " +
            "Если у объекта есть свойство Value, то сериализуется только это свойство.", "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "Grasshopper object", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Json", "J", "Json string", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var elem = new List<object>();

            if (!DA.GetDataList(0, elem)) return;
            string res = string.Empty;

            // Nulls are removed before anything else, so an input made only of nulls reaches the
            // output as an empty string.
            elem = elem.Where(o => o != null).ToList();

            if (elem.Any())
            {
                //так как в поток данных может прийти goo элемент, то хз как вытащить из него его оригинальный тип
                //попробуем у goo элемента получить свойство Value, описанное в GH_Goo
                var values = elem.Select(o => o.GetType().GetProperty("Value")?.GetValue(o)).Where(o => o != null).ToList();
                // With mixed input, items without a Value are dropped: given a goo item holding a
                // curve and a plain object with no Value property, only the curve is serialized.
                var list = values.Any() ? values : elem;

                // The count decides the shape: three values give a JSON array, while one value
                // gives that object alone rather than a one-element array.
                if (list.Count > 1)
                {
                    res = Newtonsoft.Json.JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.Indented);
                }
                else if (list.Count == 1)
                {
                    res = Newtonsoft.Json.JsonConvert.SerializeObject(list.First(), Newtonsoft.Json.Formatting.Indented);
                }
            }

            // res is still empty when no item survived the filtering.
            DA.SetData(0, res);
        }
    }
}
