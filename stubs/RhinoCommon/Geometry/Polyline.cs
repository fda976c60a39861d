// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.Collections.RhinoList<T>,
// Point3dList and Rhino.Geometry.Polyline (a list of points).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Collections
{
    public class RhinoList<T> : IEnumerable<T>
    {
        internal readonly List<T> Items;

        internal RhinoList() { Items = new List<T>(); }
        internal RhinoList(IEnumerable<T> items) { Items = items == null ? new List<T>() : new List<T>(items); }

        public T this[int index] => Items[index];

        public int Count => Items.Count;

        public void Add(T item) => Items.Add(item);

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class Point3dList : RhinoList<Rhino.Geometry.Point3d>
    {
        internal Point3dList() { }
        internal Point3dList(IEnumerable<Rhino.Geometry.Point3d> points) : base(points) { }

        public void Transform(Rhino.Geometry.Transform xform)
        {
            for (int i = 0; i < Items.Count; i++) Items[i] = xform.Apply(Items[i]);
        }
    }
}

namespace Rhino.Geometry
{
    public class Polyline : Rhino.Collections.Point3dList
    {
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public int SegmentCount => System.Math.Max(Count - 1, 0);

        /// <summary>Degree-1 curve with parameter i at vertex i; null with fewer than two points.</summary>
        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : new NurbsCurve(Items, null, false);
    }
}
