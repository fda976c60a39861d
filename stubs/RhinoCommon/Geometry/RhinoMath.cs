// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.RhinoMath and Rhino.Runtime.CommonObject.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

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

        /// <summary>User strings as written to and read from JSON by the types serialized member by
        /// member (attributes, hatches, texts); curves and meshes have converters of their own.</summary>
        [Newtonsoft.Json.JsonProperty("UserStrings", ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        private Dictionary<string, string> UserStringsForJson
        {
            get => UserStrings.AllKeys.ToDictionary(k => k, k => UserStrings[k]);
            set
            {
                UserStrings.Clear();
                if (value != null)
                    foreach (var pair in value) UserStrings[pair.Key] = pair.Value;
            }
        }

        public string GetUserString(string key) => UserStrings[key];

        /// <summary>A null value removes the key; a null or empty key is refused.</summary>
        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (value == null) UserStrings.Remove(key);
            else UserStrings[key] = value;
            return true;
        }

        // gives a fresh duplicate its own copy of these user strings
        internal T CopyUserStrings<T>(T target) where T : CommonObject
        {
            target.UserStrings = new NameValueCollection(UserStrings);
            return target;
        }

        [Newtonsoft.Json.JsonIgnore]
        public virtual bool IsValid => true;

        [Newtonsoft.Json.JsonIgnore]
        public bool HasUserData => UserStrings.Count > 0;
    }
}
