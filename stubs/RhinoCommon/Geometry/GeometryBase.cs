// Stand-in for RhinoCommon (the host CAD system's SDK): GeometryBase, Brep, SpaceMorph and the
// curve enums of Rhino.Geometry.
using Rhino.Runtime;

namespace Rhino.Geometry
{
    public class GeometryBase : CommonObject
    {
        internal GeometryBase() { }

        public virtual GeometryBase Duplicate()
        {
            var g = (GeometryBase)MemberwiseClone();
            g.UserStrings = new System.Collections.Specialized.NameValueCollection(UserStrings);
            return g;
        }

        /// <summary>Axis-aligned box of the geometry (the flag is accepted and ignored: boxes are exact).</summary>
        public virtual BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Unset;

        public virtual bool Transform(Transform xform) => false;

        public bool Translate(double x, double y, double z) =>
            Transform(Rhino.Geometry.Transform.Translation(new Vector3d(x, y, z)));

        public string GetUserString(string key) => UserStrings[key];

        public bool SetUserString(string key, string value)
        {
            if (key == null) return false;
            if (value == null) UserStrings.Remove(key);
            else UserStrings[key] = value;
            return true;
        }

        // copies the user strings of another object onto a fresh duplicate
        internal T CopyUserStrings<T>(T target) where T : GeometryBase
        {
            target.UserStrings = new System.Collections.Specialized.NameValueCollection(UserStrings);
            return target;
        }
    }

    /// <summary>Only named by the project (hatch previews test for it); never created here.</summary>
    public class Brep : GeometryBase
    {
        internal Brep() { }
    }

    /// <summary>Only named by the project (Grasshopper's Morph signature).</summary>
    public abstract class SpaceMorph
    {
    }

    public enum CurveOrientation
    {
        Undefined = 0,
        Clockwise = -1,
        CounterClockwise = 1
    }

    public enum Continuity
    {
        None = 0,
        C0_continuous = 1,
        C1_continuous = 2,
        C2_continuous = 3,
        G1_continuous = 4,
        G2_continuous = 5,
        Cinfinity_continuous = 6,
        Gsmooth_continuous = 7,
        C0_locus_continuous = 11,
        C1_locus_continuous = 12,
        C2_locus_continuous = 13,
        G1_locus_continuous = 14,
        G2_locus_continuous = 15
    }
}
