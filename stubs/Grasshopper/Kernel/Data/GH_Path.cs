// Stand-in for Grasshopper (the host that loads the plug-in): data tree paths such as {0;1}.
using System;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// Unlike Grasshopper's GH_Path, this stub offers only construction, appending, comparison and
    /// text.
    /// </summary>
    public class GH_Path : IComparable<GH_Path>
    {
        public GH_Path(int index) : this(new[] { index }) { }

        public GH_Path(params int[] args)
        {
            Indices = (int[])(args ?? new int[0]).Clone();
        }

        public int[] Indices { get; }

        public int Length => Indices.Length;

        public GH_Path AppendElement(int index) => new GH_Path(Indices.Concat(new[] { index }).ToArray());

        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (Indices[i] != other.Indices[i]) return Indices[i].CompareTo(other.Indices[i]);
            return Length.CompareTo(other.Length);
        }

        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }
}
