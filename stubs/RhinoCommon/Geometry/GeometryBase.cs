// Stand-in for RhinoCommon (the host CAD system's SDK): GeometryBase, Brep, SpaceMorph and the
// curve enums of Rhino.Geometry.
using Rhino.Runtime;

namespace Rhino.Geometry
{
    public class GeometryBase : CommonObject
    {
        internal GeometryBase() { }

        public virtual GeometryBase Duplicate() => CopyUserStrings((GeometryBase)MemberwiseClone());

        /// <summary>Axis-aligned box of the geometry (the flag is accepted and ignored: boxes are exact).</summary>
        public virtual BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Unset;

        public virtual bool Transform(Transform xform) => false;

        public bool Translate(double x, double y, double z) =>
            Transform(Rhino.Geometry.Transform.Translation(new Vector3d(x, y, z)));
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

    /// <summary>RhinoCommon's value of the one member the project passes (a curve has a G2 break
    /// where it kinks, as a polyline's vertices do).</summary>
    public enum Continuity
    {
        G2_locus_continuous = 15
    }
}
