/*
 * Serializes incoming data to YAML text with YamlDotNet, unwrapping goo items through their Value
 * property. The serializer is built with ColorYamlConverter so that System.Drawing.Color values
 * are written as single scalars. Several items are unpacked one by one and emitted as a YAML
 * sequence, while a single item is emitted on its own as a document.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;

using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;

using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace Jaldeza.Utility
{
    public class GhWriteYaml : GH_Component
    {
        public override Guid ComponentGuid
        {
            get { return new Guid("7DA4F35A-9928-437A-AD06-C376996BF9F0"); }
        }
        public GhWriteYaml() : base("WriteYaml", "YamlWriter", "Serialize to YAML",
            "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "List of data to be saved in YAML", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("YAML", "Y", "YAML", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var dataList = new List<object>();

            if (!DA.GetDataList(0, dataList)) return;

            // Registering the converter on the builder sends every Color anywhere in the object
            // graph through it, instead of writing the color's member properties.
            var serializer = new SerializerBuilder().WithTypeConverter(new ColorYamlConverter()).Build();
            var yaml = string.Empty;
            var unpackedData = new List<object>();

            if (dataList.Count > 1)
            {
                foreach (var obj in dataList)
                {
                    // Any object with a Value property is replaced by that property's value, even
                    // when the value is null; other objects are added unchanged.
                    if (obj.GetType().GetProperty("Value") != null)
                    {
                        unpackedData.Add(obj.GetType().GetProperty("Value").GetValue(obj));
                    }
                    else
                    {
                        unpackedData.Add(obj);
                    }
                }
                yaml = serializer.Serialize(unpackedData);
            }
            else if (dataList.Count == 1)
            {
                // A single item gives a bare document rather than a one-element sequence, so the
                // YAML shape differs between one item and several.
                var obj = dataList[0];
                if (obj.GetType().GetProperty("Value") != null)
                {
                    obj = obj.GetType().GetProperty("Value").GetValue(obj);
                }
                yaml = serializer.Serialize(obj);
            }

            DA.SetData(0, yaml);
        }

        /// <summary>
        /// Writes a Color in the text form that ReadYaml reads back, such as "Gainsboro" or "220, 10, 20".
        /// </summary>
        class ColorYamlConverter : IYamlTypeConverter
        {
            /// <summary>
            /// Only an exact Color type is accepted, so other types use the serializer's default
            /// handling.
            /// </summary>
            public bool Accepts(Type type) => type == typeof(System.Drawing.Color);

            /// <summary>
            /// Only writing is supported: a deserializer using this converter throws
            /// NotSupportedException when it meets a Color.
            /// </summary>
            public object ReadYaml(IParser parser, Type type) => throw new NotSupportedException();

            /// <summary>
            /// ConvertToInvariantString produces a culture-independent string, so the separator
            /// does not depend on the machine's locale.
            /// </summary>
            public void WriteYaml(IEmitter emitter, object value, Type type) =>
                emitter.Emit(new Scalar(new System.Drawing.ColorConverter().ConvertToInvariantString(value)));
        }
    }
}
