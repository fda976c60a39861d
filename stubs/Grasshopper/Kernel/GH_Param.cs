// Stand-in for Grasshopper (the host that loads the plug-in): component parameters, their
// persistent (set by the host or default) and volatile (collected or solved) data, and wires.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public interface IGH_Param
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        /// <summary>Outputs wired into this input.</summary>
        IList<IGH_Param> Sources { get; }
        /// <summary>Inputs this output is wired into.</summary>
        IList<IGH_Param> Recipients { get; }
        /// <summary>The data of the last solution (collected on inputs, set by SolveInstance on outputs).</summary>
        IGH_Structure VolatileData { get; }
        /// <summary>Wires an output to this input.</summary>
        void AddSource(IGH_Param source);
        /// <summary>Replaces the persistent data with the values (plain or goo) in branch {0};
        /// a value this parameter's type cannot take throws InvalidCastException.</summary>
        void SetPersistentData(params object[] values);
        /// <summary>Replaces the persistent data with a whole tree.</summary>
        void SetPersistentData(IGH_Structure tree);
    }

    /// <summary>What the component and wires need of a parameter, whatever its goo type.</summary>
    internal interface IGH_ParamData
    {
        GH_Component Owner { get; set; }
        void AddRecipient(IGH_Param recipient);
        void CollectData();
        void AddVolatileData(GH_Path path, IEnumerable<object> data);
        void ClearData();
    }

    public abstract class GH_Param<T> : IGH_Param, IGH_ParamData where T : class, IGH_Goo
    {
        private readonly List<IGH_Param> sources = new List<IGH_Param>();
        private readonly List<IGH_Param> recipients = new List<IGH_Param>();

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources => sources.AsReadOnly();
        public IList<IGH_Param> Recipients => recipients.AsReadOnly();
        public GH_Structure<T> VolatileData { get; } = new GH_Structure<T>();
        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();
        IGH_Structure IGH_Param.VolatileData => VolatileData;

        /// <summary>The component that owns this parameter.</summary>
        internal GH_Component Owner { get; set; }
        GH_Component IGH_ParamData.Owner { get => Owner; set => Owner = value; }

        public void AddSource(IGH_Param source)
        {
            sources.Add(source);
            ((IGH_ParamData)source).AddRecipient(this);
            Owner?.ExpireSolution(false);
        }

        void IGH_ParamData.AddRecipient(IGH_Param recipient) => recipients.Add(recipient);

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            var branch = new GH_Path(0);
            foreach (var v in values ?? new object[] { null }) PersistentData.Append(CastPersistent(v), branch);
            Owner?.ExpireSolution(false);
        }

        public void SetPersistentData(IGH_Structure tree)
        {
            PersistentData.Clear();
            for (int i = 0; i < tree.Paths.Count; i++)
                PersistentData.AppendRange(tree.get_Branch(i).Cast<object>().Select(CastPersistent).ToList(), tree.Paths[i]);
            Owner?.ExpireSolution(false);
        }

        private T CastPersistent(object data)
        {
            var goo = Cast(data, out bool ok);
            if (!ok) throw new InvalidCastException(GH_Convert.ConversionFailed(data, TypeName));
            return goo;
        }

        /// <summary>Converts plain values or goo into this parameter's goo type, as Grasshopper does.</summary>
        internal T Cast(object data, out bool ok)
        {
            ok = true;
            var goo = GH_Convert.ToGoo(data);
            if (goo == null || goo is T) return (T)goo;
            if (GH_Convert.TryCastFrom(goo, out T target)) return target;
            ok = false;
            return null;
        }

        /// <summary>This parameter's goo type as runtime messages name it.</summary>
        private static string TypeName => typeof(T).Name.Replace("GH_", "");

        /// <summary>Fills the volatile data from the wired sources, or from the persistent data.</summary>
        void IGH_ParamData.CollectData()
        {
            VolatileData.Clear();
            if (sources.Count == 0)
            {
                for (int i = 0; i < PersistentData.PathCount; i++)
                    VolatileData.AppendRange(PersistentData.Branches[i], PersistentData.Paths[i]);
                return;
            }
            foreach (var source in sources)
            {
                var data = source.VolatileData;
                for (int i = 0; i < data.Paths.Count; i++)
                    ((IGH_ParamData)this).AddVolatileData(data.Paths[i], data.get_Branch(i).Cast<object>());
            }
        }

        void IGH_ParamData.ClearData() => VolatileData.Clear();

        /// <summary>Adds solved (or collected) data, converting it to this parameter's goo type.</summary>
        void IGH_ParamData.AddVolatileData(GH_Path path, IEnumerable<object> data)
        {
            var branch = new List<T>();
            foreach (var item in data)
            {
                branch.Add(Cast(item, out bool ok));
                if (!ok) Owner?.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, GH_Convert.ConversionFailed(item, TypeName));
            }
            VolatileData.AppendRange(branch, path);
        }
    }
}
