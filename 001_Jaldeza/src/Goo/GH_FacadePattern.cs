/*
 * Wraps a facade pattern as plain, non-geometric Grasshopper data that is valid only while a
 * pattern is held, and shows it as text.
 */
using Grasshopper.Kernel.Types;
using System.Linq;
using VelviNix.Facades;

namespace Jaldeza.Goo
{
    public class GH_FacadePattern : GH_Goo<FacadePattern>
    {
        public GH_FacadePattern(FacadePattern facadePattern)
        {
            Value = facadePattern;
        }

        public GH_FacadePattern()
        {
            Value = null;
        }

        public override bool IsValid { get => Value != null; }

        public override string TypeName { get => "Facade Pattern"; }

        public override string TypeDescription { get => "Facade Pattern"; }

        public override IGH_Goo Duplicate()
        {
            // An empty wrapper is copied as an empty one.
            return Value == null ? new GH_FacadePattern() : new GH_FacadePattern(new FacadePattern(Value));
        }

        /// <summary>
        /// Prints the facade type, then one line per row listing that row's module codes joined by
        /// spaces. For example, type A with rows [M1, M2] and [M3] gives A, then M1 M2, then M3 on
        /// separate lines. If Rows is null, only the type is printed.
        /// </summary>
        public override string ToString()
        {
            if(Value == null)
            {
                return string.Empty;
            }
            var result = Value.FacadeType;
            if (Value.Rows != null)
            {
                
                foreach (var facadeRow in Value.Rows)
                {
                    var modulesList = facadeRow.Modules.Select(m => m.Code).ToList();
                    var modulesLine = string.Join(" ", modulesList);
                    result += "\n" + modulesLine;
                }
            }

            
            return result;
        }
    }
}
