// Stand-in for Grasshopper (the host that loads the plug-in): document objects, their menus,
// expiry and runtime messages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public enum GH_Exposure { hidden = -1, primary = 2 }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    public enum GH_DocumentContext { Unknown, None, Open, Close, Loaded, Unloaded, Lock, Unlock }

    public abstract class GH_DocumentObject
    {
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        /// <summary>The tab the object appears on.</summary>
        public string Category { get; set; }
        /// <summary>The panel within the tab.</summary>
        public string SubCategory { get; set; }

        public abstract Guid ComponentGuid { get; }

        protected virtual Bitmap Icon => null;

        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>The document the object was added to (GH_Document.AddObject).</summary>
        internal GH_Document Document { get; set; }

        public GH_Document OnPingDocument() => Document;

        /// <summary>Expires the object; with recompute the document solves again.</summary>
        public virtual void ExpireSolution(bool recompute)
        {
            if (recompute) OnPingDocument()?.NewSolution(false);
        }

        /// <summary>Called when the object is taken out of its document (GH_Document.RemoveObject).</summary>
        public virtual void RemovedFromDocument(GH_Document document) { }

        /// <summary>Called when the object's document changes context (GH_Document.Context).</summary>
        public virtual void DocumentContextChanged(GH_Document document, GH_DocumentContext context) { }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }

        public virtual bool Write(GH_IWriter writer) => true;

        public virtual bool Read(GH_IReader reader) => true;
    }

    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        private readonly Dictionary<GH_RuntimeMessageLevel, List<string>> messages = new Dictionary<GH_RuntimeMessageLevel, List<string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!messages.TryGetValue(level, out var list)) messages[level] = list = new List<string>();
            list.Add(text);
        }

        /// <summary>The messages of the last solution at one level.</summary>
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.TryGetValue(level, out var list) ? list.AsReadOnly() : (IList<string>)new string[0];

        /// <summary>The highest level with a message, Blank when there is none.</summary>
        public GH_RuntimeMessageLevel RuntimeMessageLevel =>
            messages.Where(m => m.Value.Count > 0).Select(m => m.Key).DefaultIfEmpty(GH_RuntimeMessageLevel.Blank).Max();

        public void ClearRuntimeMessages() => messages.Clear();
    }
}
