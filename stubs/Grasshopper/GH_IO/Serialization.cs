// Stand-in for GH_IO (Grasshopper's file serialization, part of the host that loads the plug-in):
// named values a component writes to and reads back from a saved document.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IReader
    {
        string GetString(string item_name);
    }

    public interface GH_IWriter
    {
        void SetString(string item_name, string item_value);
    }

    /// <summary>A chunk of a saved document: named strings kept in memory, for the host to write and read.</summary>
    public class GH_Chunk : GH_IReader, GH_IWriter
    {
        private readonly Dictionary<string, string> items = new Dictionary<string, string>();

        public string GetString(string item_name) => items.TryGetValue(item_name, out var value) ? value : null;

        public void SetString(string item_name, string item_value) => items[item_name] = item_value;
    }
}
