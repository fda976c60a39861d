/*
 * Wraps a level code as plain Grasshopper data that is valid only while a code is held, with its
 * text taken from the code's own ToString.
 */
using Grasshopper.Kernel.Types;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Goo
{
    class GH_LevelCode : GH_Goo<LevelCode>
    {
        public GH_LevelCode(LevelCode levelCode) : base(levelCode)
        {
            Value = levelCode;
        }

        public GH_LevelCode()
        {

        }

        public override bool IsValid => Value != null;

        public override string TypeName => "Level Code";

        public override string TypeDescription => "Level Code";

        public override IGH_Goo Duplicate()
        {
            // An empty wrapper is copied as an empty one.
            return Value == null ? new GH_LevelCode() : new GH_LevelCode(new LevelCode(Value));
        }

        public override string ToString()
        {
            // Returns null for an empty wrapper.
            return Value?.ToString();
        }
    }
}
