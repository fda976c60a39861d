// Stand-in for Grasshopper (the host that loads the plug-in): the document that holds components
// and their wires and runs solutions in dependency order.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document doc);

        private readonly List<GH_DocumentObject> objects = new List<GH_DocumentObject>();
        private bool busy;

        public GH_PreviewMode PreviewMode { get; set; } = GH_PreviewMode.Shaded;

        public bool AddObject(GH_DocumentObject obj, bool update)
        {
            if (obj == null || objects.Contains(obj)) return false;
            objects.Add(obj);
            obj.Document = this;
            obj.ExpireSolution(update);
            return true;
        }

        /// <summary>Takes the object out and tells it so; with update the document solves again.</summary>
        public bool RemoveObject(GH_DocumentObject obj, bool update)
        {
            if (obj == null || !objects.Remove(obj)) return false;
            obj.Document = null;
            obj.RemovedFromDocument(this);
            if (update) NewSolution(false);
            return true;
        }

        private GH_DocumentContext context = GH_DocumentContext.None;

        /// <summary>Setting the context tells every object of the document.</summary>
        public GH_DocumentContext Context
        {
            get => context;
            set
            {
                context = value;
                objects.ForEach(o => o.DocumentContextChanged(this, value));
            }
        }

        /// <summary>Solves every expired component (all of them with expireAllObjects), upstream first.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (busy) return;
            busy = true;
            try
            {
                var components = objects.OfType<GH_Component>().ToList();
                if (expireAllObjects) components.ForEach(c => c.ExpireSolution(false));
                var done = new HashSet<GH_Component>();
                foreach (var c in components) Solve(c, done);
            }
            finally
            {
                busy = false;
            }
        }

        private void Solve(GH_Component component, HashSet<GH_Component> done)
        {
            if (!done.Add(component)) return;
            foreach (var input in component.Params.Input)
                foreach (IGH_ParamData source in input.Sources)
                    if (source.Owner != null && objects.Contains(source.Owner)) Solve(source.Owner, done);
            if (component.Expired) component.ComputeData();
        }

        /// <summary>Calls the delegate and then solves again. The delay is not waited for.</summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            callback?.Invoke(this);
            NewSolution(false);
        }
    }
}
