// Stand-in for Grasshopper (the host that loads the plug-in): the data access a component's
// SolveInstance gets, converting goo to the asked type and back as Grasshopper does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Grasshopper's real IGH_DataAccess has more members than this stub, such as Iteration,
    /// AbortComponentSolution and a GetDataTree overload that takes a parameter name. Code calling
    /// those members works only against the real host.
    /// </summary>
    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int paramIndex, object data);
        bool SetData(string paramName, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataList(string paramName, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_DataTree tree);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
    }

    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;
        private IList<IList> branches;
        private int item;
        private GH_Path path;
        private bool graft;

        internal GH_DataAccess(GH_Component component)
        {
            this.component = component;
        }

        /// <summary>Sets the input branches, the item index and the output path of one iteration.</summary>
        internal void Start(IList<IList> inputBranches, int itemIndex, GH_Path outputPath, bool graftLists)
        {
            branches = inputBranches;
            item = itemIndex;
            path = outputPath;
            graft = graftLists;
        }

        private static int IndexOf(List<IGH_Param> list, string name) => list.FindIndex(p => p.Name == name);

        private IList Branch(int index) => index >= 0 && index < branches.Count ? branches[index] : null;

        private bool Convert<T>(IGH_Goo goo, out T value)
        {
            value = default;
            if (goo is T t) { value = t; return true; }
            if (goo.CastTo(ref value) || GH_Convert.TryCastFrom(goo, out value)) return true;
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, GH_Convert.ConversionFailed(goo, typeof(T).Name));
            return false;
        }

        /// <summary>Converts a branch's goo to T: nulls stay (as default), goo that fails to convert is left out.</summary>
        private List<T> ConvertBranch<T>(IList branch)
        {
            var list = new List<T>();
            foreach (IGH_Goo goo in branch)
                if (goo == null) list.Add(default);
                else if (Convert(goo, out T value)) list.Add(value);
            return list;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            var branch = Branch(index);
            if (branch == null || branch.Count == 0) return false;
            var goo = (IGH_Goo)branch[Math.Min(item, branch.Count - 1)];
            if (goo == null || !Convert(goo, out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(IndexOf(component.Params.Input, name), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            var branch = Branch(index);
            if (branch == null || branch.Count == 0) return false;
            list.AddRange(ConvertBranch<T>(branch));
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(IndexOf(component.Params.Input, name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            if (index < 0 || index >= component.Params.Input.Count) return false;
            var data = component.Params.Input[index].VolatileData;
            for (int i = 0; i < data.Paths.Count; i++)
                tree.AppendRange(ConvertBranch<T>(data.get_Branch(i)), data.Paths[i]);
            return true;
        }

        private bool Set(int index, GH_Path target, IEnumerable<object> data)
        {
            if (index < 0 || index >= component.Params.Output.Count || data == null) return false;
            var param = component.Params.Output[index];
            if (target == null) target = param.Access == GH_ParamAccess.list && graft ? path.AppendElement(item) : path;
            ((IGH_ParamData)param).AddVolatileData(target, data);
            return true;
        }

        public bool SetData(int paramIndex, object data) => Set(paramIndex, null, new[] { data });

        public bool SetData(string paramName, object data) => SetData(IndexOf(component.Params.Output, paramName), data);

        public bool SetDataList(int paramIndex, IEnumerable data) => Set(paramIndex, null, data?.Cast<object>());

        public bool SetDataList(string paramName, IEnumerable data) => SetDataList(IndexOf(component.Params.Output, paramName), data);

        public bool SetDataTree(int paramIndex, IGH_DataTree tree) =>
            tree != null && Enumerable.Range(0, tree.Paths.Count).All(i => Set(paramIndex, tree.Paths[i], tree.get_Branch(i).Cast<object>()));

        public bool SetDataTree(int paramIndex, IGH_Structure tree) => SetDataTree(paramIndex, (IGH_DataTree)tree);
    }
}
