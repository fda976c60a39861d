// Stand-in for Grasshopper (the host that loads the plug-in): components, their parameter
// managers and the solve that matches data to item/list/tree access as Grasshopper does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>A component's inputs and outputs.</summary>
    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public abstract class GH_Component : GH_ActiveObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        public string Message { get; set; }

        /// <summary>How many times SolveInstance ran in the current solution, counting from 1.</summary>
        public int RunCount { get; private set; }

        /// <summary>True until the component is solved, and again after it (or an upstream one) expires.</summary>
        public bool Expired { get; private set; } = true;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }

        /// <summary>Solves the component: collects the inputs' data, matches it and runs SolveInstance per iteration.</summary>
        public void ComputeData()
        {
            Expired = false;
            ClearRuntimeMessages();
            RunCount = 0;
            foreach (IGH_ParamData p in Params.Output) p.ClearData();
            foreach (IGH_ParamData p in Params.Input) p.CollectData();

            var missing = Params.Input.Where(p => !p.Optional && p.VolatileData.DataCount == 0).ToList();
            foreach (var p in missing)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
            if (missing.Count > 0) return;

            BeforeSolveInstance();
            // Item and list inputs are matched branch by branch (longest list, the last branch
            // repeats), then item by item within a branch; tree inputs get their whole tree.
            var matched = Params.Input.Where(p => p.Access != GH_ParamAccess.tree && p.VolatileData.Paths.Count > 0).ToList();
            int branchCount = matched.Count == 0 ? 1 : matched.Max(p => p.VolatileData.Paths.Count);
            var master = matched.FirstOrDefault(p => p.VolatileData.Paths.Count == branchCount);
            var access = new GH_DataAccess(this);
            for (int b = 0; b < branchCount; b++)
            {
                var branches = Params.Input.Select(p =>
                {
                    int count = p.VolatileData.Paths.Count;
                    if (count == 0) return null;
                    return p.VolatileData.get_Branch(p.Access == GH_ParamAccess.tree ? 0 : Math.Min(b, count - 1));
                }).ToList();
                int items = 1;
                for (int i = 0; i < branches.Count; i++)
                    if (Params.Input[i].Access == GH_ParamAccess.item && branches[i] != null)
                        items = Math.Max(items, branches[i].Count);
                var path = master == null ? new GH_Path(0) : master.VolatileData.Paths[b];
                for (int j = 0; j < items; j++)
                {
                    access.Start(branches, j, path, items > 1);
                    RunCount++;
                    try
                    {
                        SolveInstance(access);
                    }
                    catch (Exception e)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
                    }
                }
            }
        }

        /// <summary>Expires this component and everything downstream; with recompute the document
        /// solves again (a component outside a document solves itself).</summary>
        public override void ExpireSolution(bool recompute)
        {
            Expire(new HashSet<GH_Component>());
            if (recompute && OnPingDocument() == null) ComputeData();
            else base.ExpireSolution(recompute);
        }

        private void Expire(HashSet<GH_Component> seen)
        {
            if (!seen.Add(this)) return;
            Expired = true;
            foreach (var output in Params.Output)
                foreach (IGH_ParamData recipient in output.Recipients)
                    recipient.Owner?.Expire(seen);
        }

        /// <summary>Draws the wires of every output item that has a preview.</summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var preview in Params.Output.SelectMany(p => p.VolatileData.AllData(true)).OfType<IGH_PreviewData>())
                preview.DrawViewportWires(new GH_PreviewWireArgs(args.Display, args.WireColour));
        }

        private static int AddParam(GH_Component owner, List<IGH_Param> list, IGH_Param param, string name, string nickname,
            string description, GH_ParamAccess access, object[] defaultValue = null)
        {
            param.Name = name;
            param.NickName = nickname;
            param.Description = description;
            param.Access = access;
            if (defaultValue != null) param.SetPersistentData(defaultValue);
            ((IGH_ParamData)param).Owner = owner;
            list.Add(param);
            return list.Count - 1;
        }

        /// <summary>
        /// Grasshopper's real input manager offers many more parameter kinds, such as interval,
        /// line and brep, and ways to hide or remove parameters. This stub adds only the kinds
        /// listed here, and a default value is given only for some of them.
        /// </summary>
        public class GH_InputParamManager
        {
            private readonly GH_Component owner;

            internal GH_InputParamManager(GH_Component owner)
            {
                this.owner = owner;
            }

            public int ParamCount => owner.Params.Input.Count;

            public IGH_Param this[int index] => owner.Params.Input[index];

            private int Add(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access, object[] defaultValue = null) =>
                AddParam(owner, owner.Params.Input, param, name, nickname, description, access, defaultValue);

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Boolean(), name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue) =>
                Add(new Param_Boolean(), name, nickname, description, access, new object[] { defaultValue });
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Colour(), name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color defaultValue) =>
                Add(new Param_Colour(), name, nickname, description, access, new object[] { defaultValue });
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Curve(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Integer(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int defaultValue) =>
                Add(new Param_Integer(), name, nickname, description, access, new object[] { defaultValue });
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Mesh(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Number(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue) =>
                Add(new Param_Number(), name, nickname, description, access, new object[] { defaultValue });
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Plane(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane defaultValue) =>
                Add(new Param_Plane(), name, nickname, description, access, new object[] { defaultValue });
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Point(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_String(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue) =>
                Add(new Param_String(), name, nickname, description, access, new object[] { defaultValue });
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Vector(), name, nickname, description, access);
        }

        /// <summary>
        /// Grasshopper's real output manager also adds mesh, line, brep and other parameter kinds.
        /// This stub offers only these, so a component registering another output kind will not
        /// compile against it.
        /// </summary>
        public class GH_OutputParamManager
        {
            private readonly GH_Component owner;

            internal GH_OutputParamManager(GH_Component owner)
            {
                this.owner = owner;
            }

            private int Add(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access) =>
                AddParam(owner, owner.Params.Output, param, name, nickname, description, access);

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Boolean(), name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Colour(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Curve(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Integer(), name, nickname, description, access);
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Interval(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Number(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Plane(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Point(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_String(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Vector(), name, nickname, description, access);
        }
    }
}
