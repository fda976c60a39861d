/*
 * Checks that the plug-in loads into Grasshopper with its full set of components, each exposing
 * parameters under a distinct GUID, and that a level built by GhConstructLevel comes back out of
 * GhDeconstructLevel unchanged. The second test wires the two components in a real GH_Document,
 * because data only flows along a wire during a document solution.
 */
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Jaldeza.Construct;
using Jaldeza.Deconstruct;
using Rhino.Geometry;
using Xunit;

namespace Jaldeza.Tests
{
    public class HostTests
    {
        [Fact]
        public void PluginLoadsAndEveryComponentRegistersItsParameters()
        {
            // This test never touches Gh, whose static constructor would otherwise load the
            // assembly, so the load is done here.
            Instances.ComponentServer.LoadAssembly(typeof(JaldezaInfo).Assembly);
            var types = Instances.ComponentServer.ObjectTypes.Where(t => t.Assembly == typeof(JaldezaInfo).Assembly).ToList();
            // Pins the number of component types the plug-in registers, so adding or removing a
            // component changes it.
            Assert.Equal(105, types.Count);
            var components = types.Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();
            Assert.All(components, c => Assert.True(c.Params.Input.Count + c.Params.Output.Count > 0, c.Name));
            // Equal to the type count only when no two components share a ComponentGuid.
            Assert.Equal(105, components.Select(c => c.ComponentGuid).Distinct().Count());
        }

        [Fact]
        public void StartChainBuildsALevelAndTakesItApart()
        {
            var construct = new GhConstructLevel();
            var deconstruct = new GhDeconstructLevel();
            Gh.Set(construct, "L2", new Plane(new Point3d(0, 0, 3), Vector3d.ZAxis), 3.0, 2.0);
            deconstruct.Params.Input[0].AddSource(construct.Params.Output[0]);
            var doc = new GH_Document();
            doc.AddObject(construct, false);
            doc.AddObject(deconstruct, false);
            doc.NewSolution(true);

            Assert.Equal("L2", Gh.Out1<string>(deconstruct, 0));
            Assert.Equal(new Point3d(0, 0, 3), Gh.Out1<Plane>(deconstruct, 1).Origin);
            Assert.Equal(3.0, Gh.Out1<double>(deconstruct, 2));
            Assert.Equal(2.0, Gh.Out1<double>(deconstruct, 3));
            Assert.Equal(0, Gh.Out1<int>(deconstruct, 5));
            // Blank means the deconstruct component raised no warning or error.
            Assert.Equal(GH_RuntimeMessageLevel.Blank, deconstruct.RuntimeMessageLevel);
        }
    }
}
