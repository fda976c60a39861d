/*
 * Adds ushort values into a ushort total that starts at 0, so an empty sequence gives 0; in the
 * default unchecked context, totals above 65535 wrap around.
 */
using System.Collections.Generic;

namespace VelviNix.Extensions
{
    public static class UshortExtensions
    {
        public static ushort Sum(this IEnumerable<ushort> ushorts)
        {
            ushort res = 0;
            foreach (var item in ushorts)
            {
                res += item;
            }

            return res;
        }
    }
}
