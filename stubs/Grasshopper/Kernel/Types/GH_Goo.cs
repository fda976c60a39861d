// Stand-in for Grasshopper (the host that loads the plug-in): goo, the wrappers data travels in.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
        object ScriptVariable();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected GH_Goo() { }

        protected GH_Goo(T internal_data)
        {
            Value = internal_data;
        }

        /// <summary>The one public property named Value (callers read it by reflection).</summary>
        public virtual T Value { get; set; }

        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract override string ToString();

        /// <summary>Grasshopper's own goo types convert plain values; others accept nothing by default.</summary>
        internal virtual bool ConvertsValues => false;

        public virtual bool CastFrom(object source)
        {
            if (!ConvertsValues || !GH_Convert.TryConvert(source, typeof(T), out object value)) return false;
            Value = (T)value;
            return true;
        }

        public virtual bool CastTo<Q>(ref Q target)
        {
            if (Value is Q q) { target = q; return true; }
            if (!ConvertsValues || !GH_Convert.TryConvert(Value, typeof(Q), out object value)) return false;
            target = (Q)value;
            return true;
        }

        public virtual object ScriptVariable() => Value;
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo DuplicateGeometry();
        IGH_GeometricGoo Transform(Transform xform);
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }

    /// <summary>
    /// No goo type in this stub derives from this class, while Grasshopper's geometry goo (points,
    /// curves, meshes and the like) does. So checks for IGH_GeometricGoo fail here for data that
    /// Grasshopper would accept.
    /// </summary>
    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }

        public override bool IsValid => Value != null;

        public override IGH_Goo Duplicate() => DuplicateGeometry();

        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }
}
