/*
 * Holds a single process-wide Standard string that any code can read or set; nothing here sets it,
 * so it starts null.
 */
namespace VelviNix
{
    public static class Settings
    {
        public static string Standard { get; set; }
    }
}
