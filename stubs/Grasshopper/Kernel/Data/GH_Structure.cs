// Stand-in for Grasshopper (the host that loads the plug-in): trees of goo kept sorted by path.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>A tree of plain values (Grasshopper.DataTree&lt;T&gt;).</summary>
    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IList get_Branch(int index);
    }

    /// <summary>A tree of goo as a parameter holds it.</summary>
    public interface IGH_Structure : IGH_DataTree
    {
        int DataCount { get; }
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>Paths and their lists, sorted by path as Grasshopper keeps them.</summary>
    internal class PathTable<T>
    {
        internal readonly List<GH_Path> Paths = new List<GH_Path>();
        internal readonly List<List<T>> Lists = new List<List<T>>();

        internal List<T> Ensure(GH_Path path)
        {
            int i = Paths.BinarySearch(path);
            if (i >= 0) return Lists[i];
            Paths.Insert(~i, path);
            Lists.Insert(~i, new List<T>());
            return Lists[~i];
        }
    }

    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        private readonly PathTable<T> table = new PathTable<T>();

        public GH_Structure() { }

        public IList<GH_Path> Paths => table.Paths;

        public IList<List<T>> Branches => table.Lists;

        public int PathCount => table.Paths.Count;

        public int DataCount => table.Lists.Sum(b => b.Count);

        public void Append(T data, GH_Path path) => table.Ensure(path).Add(data);

        public void AppendRange(IEnumerable<T> data, GH_Path path) => table.Ensure(path).AddRange(data);

        public void Clear()
        {
            table.Paths.Clear();
            table.Lists.Clear();
        }

        public IList get_Branch(int index) => table.Lists[index];

        public IEnumerable<IGH_Goo> AllData(bool skipNulls) =>
            table.Lists.SelectMany(b => b).Cast<IGH_Goo>().Where(g => !skipNulls || g != null);
    }
}
