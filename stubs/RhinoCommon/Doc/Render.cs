// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.Render.RenderMaterial.
namespace Rhino.Render
{
    public class RenderMaterial
    {
        internal RenderMaterial(string name) { Name = name; }

        public string Name { get; }
    }
}
