using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Jaldeza.Tests
{
    /// <summary>
    /// Drives a plug-in component through the Grasshopper stand-in as a user would: inputs set in
    /// order (null leaves one unconnected, an object[] gives a list), one solve, outputs read back.
    /// It also holds the few inputs that several test classes build alike.
    /// </summary>
    static class Gh
    {
        static Gh() => Instances.ComponentServer.LoadAssembly(typeof(JaldezaInfo).Assembly);

        public static T Solve<T>(params object[] inputs) where T : GH_Component, new()
        {
            var component = new T();
            Set(component, inputs);
            component.ComputeData();
            return component;
        }

        public static void Set(GH_Component component, params object[] inputs)
        {
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i] is object[] list) component.Params.Input[i].SetPersistentData(list);
                else if (inputs[i] != null) component.Params.Input[i].SetPersistentData(inputs[i]);
            }
        }

        /// <summary>Every value of output i (goo unwrapped to its Value), over all branches.</summary>
        public static List<object> Out(GH_Component component, int i) =>
            component.Params.Output[i].VolatileData.AllData(false).Select(Unwrap).ToList();

        public static T Out1<T>(GH_Component component, int i) => (T)Out(component, i).FirstOrDefault();

        public static object Unwrap(IGH_Goo goo) => goo?.GetType().GetProperty("Value")?.GetValue(goo) ?? goo;

        public static IList<string> Messages(GH_Component component, GH_RuntimeMessageLevel level = GH_RuntimeMessageLevel.Warning) =>
            component.RuntimeMessages(level);

        /// <summary>A new headless document, made the active one as the components read it.</summary>
        public static RhinoDoc NewDoc() => RhinoDoc.ActiveDoc = RhinoDoc.CreateHeadless(null);

        /// <summary>Goo of a type internal to the plug-in (Jaldeza.Goo.<paramref name="goo"/>), as an upstream component hands it on.</summary>
        public static IGH_Goo Internal(string goo, object value) =>
            (IGH_Goo)Activator.CreateInstance(typeof(JaldezaInfo).Assembly.GetType("Jaldeza.Goo." + goo), value);

        public static Plane At(double x, double y, double z = 0) => new Plane(new Point3d(x, y, z), Vector3d.ZAxis);

        public static Dictionary<string, string> Props(string key, string value) => new Dictionary<string, string> { [key] = value };

        /// <summary>An x by y rectangle from the origin of the plane along its axes.</summary>
        public static Curve Rect(Plane plane, double x, double y) =>
            new Polyline(new[] { plane.PointAt(0, 0), plane.PointAt(x, 0), plane.PointAt(x, y), plane.PointAt(0, y), plane.PointAt(0, 0) }).ToNurbsCurve();
    }
}
