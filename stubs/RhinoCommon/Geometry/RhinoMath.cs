// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.RhinoMath and Rhino.Runtime.CommonObject.
using System;
using System.Collections.Specialized;

namespace Rhino
{
    public static class RhinoMath
    {
        internal const double UnsetValue = -1.23432101234321e+308;
        internal const double ZeroTolerance = 1e-12;

        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

        internal static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }
}

namespace Rhino.Runtime
{
    public class CommonObject
    {
        internal CommonObject() { }

        /// <summary>User strings of geometry and attributes (GetUserString/SetUserString).</summary>
        internal NameValueCollection UserStrings = new NameValueCollection();

        [Newtonsoft.Json.JsonIgnore]
        public virtual bool IsValid => true;

        [Newtonsoft.Json.JsonIgnore]
        public bool HasUserData => UserStrings.Count > 0;
    }
}
