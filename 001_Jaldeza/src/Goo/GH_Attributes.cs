/*
 * Wraps a Rhino ObjectAttributes as Grasshopper goo, so that object attributes can travel between
 * Grasshopper components. An instance counts as valid only while it holds a value. The type name,
 * the description and ToString all return the same fixed text.
 */
using System;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;

namespace Jaldeza.Goo
{
    public class GH_Attributes : GH_Goo<ObjectAttributes>
    {
        public GH_Attributes() : base() { }
        public GH_Attributes(ObjectAttributes attributes)
        {
            if (attributes != null)
                Value = attributes;
            else
                Value = null;
        }
        /// <summary>
        /// The copy constructor stores a duplicate of the other instance's attributes, so later
        /// edits to the copy never reach the source. A null source, or a source with no value,
        /// leaves Value unset.
        /// </summary>
        public GH_Attributes(GH_Attributes other)
        {
            if (other == null) return;
            var duplicate = other.Value?.Duplicate();
            if (duplicate != null)
                Value = duplicate;
        }
        public override bool IsValid
        {
            get { return Value != null; }
        }
        public override string TypeName
        {
            get { return "Object Attributes"; }
        }
        public override string TypeDescription
        {
            get { return "Object Attributes"; }
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_Attributes(this);
        }
        public override string ToString()
        {
            return "Object Attributes";
        }
        public override bool CastFrom(object source)
        {
            // Only a GH_ObjectWrapper whose Value is an ObjectAttributes is accepted, and that
            // instance is stored as is, without duplication. Every other input, including null,
            // returns false.
            var wrapper = source as GH_ObjectWrapper;

            if (wrapper == null)
                return false;

            if (!(wrapper.Value is ObjectAttributes attributes))
                return false;

            Value = attributes;
            return true;
        }
    }
}
