// The start: does the host's part, as Grasshopper does, through the Grasshopper and RhinoCommon
// stand-ins: loads Jaldeza.dll (its GH_AssemblyInfo and every GH_Component type), lists the tabs and
// components, then solves Construct Level -> Deconstruct Level wired in a GH_Document and prints the
// outputs and runtime messages.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

namespace Host
{
    static class Program
    {
        /// <summary>
        /// Returns 1 when the plug-in assembly can't be located, and otherwise the result of the
        /// final check below.
        /// </summary>
        static int Main(string[] args)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            // A path given as the first argument wins; without one, the candidate names are joined
            // to the base directory and tried in order, so a copy next to the host is taken before
            // the build output.
            var path = args.Length > 0 ? args[0] : new[] { "Jaldeza.dll", "../../../../../001_Jaldeza/bin/Debug/net48/Jaldeza.dll" }
                .Select(p => Path.Combine(here, p)).FirstOrDefault(File.Exists);
            // The lookup above only tests existence for the candidates, so a path passed as an
            // argument is checked here.
            if (path == null || !File.Exists(path))
            {
                Console.Error.WriteLine("Jaldeza.dll not found: build 001_Jaldeza or pass its path.");
                return 1;
            }
            // LoadFrom finds the plug-in's own dependencies (VelviNix, PmAuth, packages) next to it.
            var info = Instances.ComponentServer.LoadAssembly(Path.GetFullPath(path));
            Console.WriteLine($"{info.Name} {info.Version}: {info.Description} ({info.AuthorName}, {info.AuthorContact})");

            // Each registered component type is built through its parameterless constructor; a
            // type whose constructor throws is reported with the inner exception's message and
            // dropped, so one broken component doesn't stop the listing.
            var components = Instances.ComponentServer.ObjectTypes.Select(t =>
            {
                try { return (GH_Component)Activator.CreateInstance(t); }
                catch (Exception e) { Console.WriteLine($"  {t.Name} failed to construct: {e.InnerException?.Message ?? e.Message}"); return null; }
            }).Where(c => c != null).ToList();
            // Hidden components are counted below but not listed; tabs, panels and the names
            // within a panel are each sorted alphabetically.
            foreach (var tab in components.Where(c => c.Exposure != GH_Exposure.hidden).GroupBy(c => c.Category).OrderBy(g => g.Key))
            {
                Console.WriteLine($"[{tab.Key}]");
                foreach (var panel in tab.GroupBy(c => c.SubCategory).OrderBy(g => g.Key))
                    Console.WriteLine($"  {panel.Key}: " + string.Join(", ", panel.Select(c => $"{c.Name} ({c.NickName})").OrderBy(n => n)));
            }
            Console.WriteLine($"{components.Count} components, {components.Count(c => c.Exposure == GH_Exposure.hidden)} hidden");

            // A level 3 m high on floor 2 at z = 3, taken apart again.
            var construct = components.First(c => c.GetType().Name == "GhConstructLevel");
            var deconstruct = components.First(c => c.GetType().Name == "GhDeconstructLevel");
            // Inputs are addressed by index, so reordering the component's parameters changes
            // which value lands in which input.
            construct.Params.Input[0].SetPersistentData("L2");
            construct.Params.Input[1].SetPersistentData(new Plane(new Point3d(0, 0, 3), new Vector3d(0, 0, 1)));
            construct.Params.Input[2].SetPersistentData(3.0);
            construct.Params.Input[3].SetPersistentData(2.0);
            // Wiring this source before the solution makes the deconstruct input read whatever the
            // construct output produces.
            deconstruct.Params.Input[0].AddSource(construct.Params.Output[0]);
            var doc = new GH_Document();
            doc.AddObject(construct, false);
            doc.AddObject(deconstruct, false);
            // Passing true expires every object, so both components compute, the upstream one
            // first.
            doc.NewSolution(true);

            foreach (var c in new[] { construct, deconstruct })
            {
                Console.WriteLine($"{c.Name}:");
                foreach (var output in c.Params.Output)
                    Console.WriteLine($"  {output.Name} = " + string.Join("; ", output.VolatileData.AllData(false).Select(g => g?.ToString() ?? "<null>")));
                foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                    foreach (var message in c.RuntimeMessages(level))
                        Console.WriteLine($"  {level}: {message}");
            }

            var pipeline = new DisplayPipeline();
            deconstruct.DrawViewportWires(new GH_PreviewArgs(pipeline, Color.DarkRed));
            // Only the names of the recorded draw calls are printed, showing which kinds of
            // preview geometry the deconstruct component draws.
            Console.WriteLine("Preview: " + string.Join(", ", pipeline.RecordedCalls.Select(call => call.Item1)));
            // Any runtime message, a remark included, lifts the level above Blank and yields exit
            // code 2.
            return construct.RuntimeMessageLevel == GH_RuntimeMessageLevel.Blank && deconstruct.RuntimeMessageLevel == GH_RuntimeMessageLevel.Blank ? 0 : 2;
        }
    }
}
