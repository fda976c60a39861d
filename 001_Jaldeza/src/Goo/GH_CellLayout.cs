/*
 * Wraps a CellLayout as Grasshopper goo. Duplicate copies the value through the copy constructor,
 * and an instance is valid only while it holds a layout.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Goo
{
    class GH_CellLayout : GH_Goo<CellLayout>
    {
        public GH_CellLayout(GH_CellLayout gH_CellLayout)
        {
            // A null source or null value leaves Value null. Otherwise the copy is built by
            // CellLayout's own copy constructor.
            if (gH_CellLayout?.Value == null)
                return;
            Value = new CellLayout(gH_CellLayout.Value);
        }
        public GH_CellLayout(CellLayout cellLayout)
        {
            Value = cellLayout;
        }
        public override bool IsValid
        {
            get
            {
                if (Value == null) { return false; }
                return true;
            }
        }
        public override string TypeName
        {
            get { return "GH_CellLayout"; }
        }
        public override string TypeDescription
        {
            get { return "GH_CellLayout"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_CellLayout(this);
        }
        public override string ToString()
        {
            // A missing layout prints as an empty string, so this method never returns null.
            if (Value == null) { return string.Empty; }
            if (Value != null)
            {
                return Value.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
