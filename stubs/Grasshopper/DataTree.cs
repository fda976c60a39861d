// Stand-in for Grasshopper (the host that loads the plug-in): DataTree<T> of plain values.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    public class DataTree<T> : IGH_DataTree
    {
        private readonly PathTable<T> table = new PathTable<T>();

        public DataTree() { }

        public IList<GH_Path> Paths => table.Paths;

        public void Add(T data, GH_Path path) => table.Ensure(path).Add(data);

        public void AddRange(IEnumerable<T> data, GH_Path path) => table.Ensure(path).AddRange(data);

        IList IGH_DataTree.get_Branch(int index) => table.Lists[index];
    }
}
