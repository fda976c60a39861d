// Stand-in for RhinoCommon (the host CAD system's SDK): the project only names the namespace Rhino.UI in a
// using directive, so it holds no public type.
namespace Rhino.UI
{
    internal static class NamespacePlaceholder
    {
    }
}
