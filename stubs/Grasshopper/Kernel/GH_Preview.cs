// Stand-in for Grasshopper (the host that loads the plug-in): viewport previews, drawn into the
// RhinoCommon stand-in's recording DisplayPipeline.
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_PreviewMode { Disabled, Wireframe, Shaded }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        Color WireColour { get; }
        DisplayMaterial ShadeMaterial { get; }
    }

    /// <summary>The host's preview arguments: the pipeline to draw into, wire colour and shading material.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display, Color wireColour, DisplayMaterial shadeMaterial = null)
        {
            Display = display;
            WireColour = wireColour;
            ShadeMaterial = shadeMaterial;
        }

        public DisplayPipeline Display { get; }
        public Color WireColour { get; }
        public DisplayMaterial ShadeMaterial { get; }
    }

    public class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(DisplayPipeline pipeline, Color color)
        {
            Pipeline = pipeline;
            Color = color;
        }

        public DisplayPipeline Pipeline { get; }
        public Color Color { get; }
    }

    public class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(DisplayPipeline pipeline, DisplayMaterial material)
        {
            Pipeline = pipeline;
            Material = material;
        }

        public DisplayPipeline Pipeline { get; }
        public DisplayMaterial Material { get; }
    }
}
