// Stand-in for Grasshopper (the host that loads the plug-in): viewport previews, drawn into the
// RhinoCommon stand-in's recording DisplayPipeline.
using System.Drawing;
using Rhino.Display;

namespace Grasshopper.Kernel
{
    public enum GH_PreviewMode { Disabled, Wireframe, Shaded }

    public interface IGH_PreviewData
    {
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        Color WireColour { get; }
    }

    /// <summary>The host's preview arguments: the pipeline to draw into and the wire colour.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display, Color wireColour)
        {
            Display = display;
            WireColour = wireColour;
        }

        public DisplayPipeline Display { get; }
        public Color WireColour { get; }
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
        public DisplayPipeline Pipeline { get; }
        public DisplayMaterial Material { get; }
    }
}
