// Stand-in for Grasshopper (the host that loads the plug-in): the value conversions between goo
// and plain types (numbers, text, booleans, geometry) that Grasshopper applies to data.
using System;
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    internal static class GH_Convert
    {
        /// <summary>Wraps a plain value into the goo Grasshopper would use for it.</summary>
        internal static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case bool b: return new GH_Boolean(b);
                case int i: return new GH_Integer(i);
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case string s: return new GH_String(s);
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Plane pl: return new GH_Plane(pl);
                case Line l: return new GH_Line(l);
                case Circle c: return new GH_Circle(c);
                case Arc a: return new GH_Arc(a);
                case Rectangle3d r: return new GH_Rectangle(r);
                case Polyline pl: return new GH_Curve(pl.ToNurbsCurve());
                case Curve crv: return new GH_Curve(crv);
                case Mesh m: return new GH_Mesh(m);
                case Color col: return new GH_Colour(col);
                case Interval iv: return new GH_Interval(iv);
                default: return new GH_ObjectWrapper(data);
            }
        }

        /// <summary>Converts a value (or the value inside goo) to the type asked for.</summary>
        internal static bool TryConvert(object source, Type type, out object result)
        {
            result = null;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source == null) return false;
            if (type.IsInstanceOfType(source)) { result = source; return true; }
            try
            {
                if (type == typeof(string))
                    result = source.ToString();
                else if (type == typeof(double))
                    result = source is string s ? double.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDouble(source);
                else if (type == typeof(int))
                    result = source is string s ? int.Parse(s, CultureInfo.InvariantCulture)
                        : source is double || source is float ? (int)Math.Round(Convert.ToDouble(source), MidpointRounding.AwayFromZero)
                        : Convert.ToInt32(source);
                else if (type == typeof(bool))
                    result = source is string s ? bool.Parse(s) : Convert.ToDouble(source) != 0;
                else if (type.IsEnum)
                    result = source is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, Convert.ToInt32(source));
                else if (type.IsAssignableFrom(typeof(NurbsCurve)) && source is Rectangle3d r)
                    result = r.ToPolyline().ToNurbsCurve();
                else if (type == typeof(Vector3d) && source is Point3d p)
                    result = new Vector3d(p.X, p.Y, p.Z);
                else if (type == typeof(Color) && source is int argb)
                    result = Color.FromArgb(argb);
                return result != null;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Converts goo to the goo type T as Grasshopper does: a new T casts from it. False when
        /// T is not a goo type with a parameterless constructor, or the new T refuses the goo.</summary>
        internal static bool TryCastFrom<T>(IGH_Goo goo, out T result)
        {
            result = default;
            var type = typeof(T);
            if (!typeof(IGH_Goo).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.GetConstructor(Type.EmptyTypes) == null)
                return false;
            var target = (IGH_Goo)Activator.CreateInstance(type);
            if (!target.CastFrom(goo)) return false;
            result = (T)target;
            return true;
        }

        /// <summary>The runtime message of a failed conversion; goo is named by its TypeName.</summary>
        internal static string ConversionFailed(object source, string target) =>
            $"Data conversion failed from {(source is IGH_Goo goo ? goo.TypeName : source.GetType().Name)} to {target}";
    }
}
