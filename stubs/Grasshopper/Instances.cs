// Stand-in for Grasshopper (the host that loads the plug-in): the host's global services.
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
    }
}
