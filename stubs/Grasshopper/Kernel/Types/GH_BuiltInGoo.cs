// Stand-in for Grasshopper (the host that loads the plug-in): Grasshopper's own goo types for
// numbers, text, booleans, colours, intervals, geometry and any other object.
using System.Drawing;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => !double.IsNaN(Value);
        public override string TypeName => "Number";
        public override string TypeDescription => "A double precision floating point number";
        public override IGH_Goo Duplicate() => new GH_Number(Value);
        public override string ToString() => Value.ToString();
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "A 32-bit signed integer";
        public override IGH_Goo Duplicate() => new GH_Integer(Value);
        public override string ToString() => Value.ToString();
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "A boolean value (True or False)";
        public override IGH_Goo Duplicate() => new GH_Boolean(Value);
        public override string ToString() => Value ? "True" : "False";
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => Value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "A text string";
        public override IGH_Goo Duplicate() => new GH_String(Value);
        public override string ToString() => Value ?? string.Empty;
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "An ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(Value);
        public override string ToString() => $"{Value.R},{Value.G},{Value.B}";
    }

    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Domain";
        public override string TypeDescription => "A numeric interval";
        public override IGH_Goo Duplicate() => new GH_Interval(Value);
        public override string ToString() => $"{Value.Min} To {Value.Max}";
    }

    /// <summary>
    /// Here GH_Point does not implement IGH_PreviewData, so a point draws no preview, unlike
    /// Grasshopper, where points are drawn. It also derives from GH_Goo rather than
    /// GH_GeometricGoo, so it is not IGH_GeometricGoo.
    /// </summary>
    public class GH_Point : GH_Goo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => Value.IsValid;
        public override string TypeName => "Point";
        public override string TypeDescription => "A 3D point";
        public override IGH_Goo Duplicate() => new GH_Point(Value);
        public override string ToString() => $"{{{Value.X}, {Value.Y}, {Value.Z}}}";
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Vector";
        public override string TypeDescription => "A 3D vector";
        public override IGH_Goo Duplicate() => new GH_Vector(Value);
        public override string ToString() => $"{{{Value.X}, {Value.Y}, {Value.Z}}}";
    }

    /// <summary>
    /// In this stub GH_Line, GH_Circle and GH_Arc draw no preview and are not IGH_GeometricGoo,
    /// whereas Grasshopper's own line, circle and arc goo are both.
    /// </summary>
    public class GH_Line : GH_Goo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Line";
        public override string TypeDescription => "A line segment";
        public override IGH_Goo Duplicate() => new GH_Line(Value);
        public override string ToString() => "Line";
    }

    public class GH_Circle : GH_Goo<Circle>
    {
        public GH_Circle() { }
        public GH_Circle(Circle value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Circle";
        public override string TypeDescription => "A circle";
        public override IGH_Goo Duplicate() => new GH_Circle(Value);
        public override string ToString() => "Circle";
    }

    public class GH_Arc : GH_Goo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Arc";
        public override string TypeDescription => "A circular arc";
        public override IGH_Goo Duplicate() => new GH_Arc(Value);
        public override string ToString() => "Arc";
    }

    /// <summary>
    /// Here a mesh draws no preview at all, not even its wires, unlike Grasshopper's GH_Mesh, which
    /// draws both shaded and wire previews. It is also not IGH_GeometricGoo in this stub.
    /// </summary>
    public class GH_Mesh : GH_Goo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => Value != null;
        public override string TypeName => "Mesh";
        public override string TypeDescription => "A polygon mesh";
        public override IGH_Goo Duplicate() => new GH_Mesh(Value?.Duplicate() as Mesh);
        public override string ToString() => Value == null ? "Null Mesh" : "Mesh";
    }

    public class GH_Plane : GH_Goo<Plane>, IGH_PreviewData
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => Value.IsValid;
        public override string TypeName => "Plane";
        public override string TypeDescription => "A 3D plane";
        public override IGH_Goo Duplicate() => new GH_Plane(Value);
        public override string ToString() =>
            $"O({Value.Origin.X}, {Value.Origin.Y}, {Value.Origin.Z}) Z({Value.ZAxis.X}, {Value.ZAxis.Y}, {Value.ZAxis.Z})";

        /// <summary>Draws the plane's X axis in red and Y axis in green, one unit long.</summary>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            args.Pipeline.DrawPolyline(new[] { Value.Origin, Value.Origin + Value.XAxis }, Color.Red);
            args.Pipeline.DrawPolyline(new[] { Value.Origin, Value.Origin + Value.YAxis }, Color.Green);
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }
    }

    public class GH_Rectangle : GH_Goo<Rectangle3d>, IGH_PreviewData
    {
        public GH_Rectangle() { }
        public GH_Rectangle(Rectangle3d value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => true;
        public override string TypeName => "Rectangle";
        public override string TypeDescription => "A rectangle on a plane";
        public override IGH_Goo Duplicate() => new GH_Rectangle(Value);
        public override string ToString() => "Rectangle";

        public void DrawViewportWires(GH_PreviewWireArgs args) => args.Pipeline.DrawPolyline(Value.ToPolyline(), args.Color);

        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }
    }

    /// <summary>
    /// Curves do draw wires here. However, GH_Curve is not IGH_GeometricGoo in this stub as it is
    /// in Grasshopper, so bounding boxes and transforms cannot be asked of a curve through that
    /// interface.
    /// </summary>
    public class GH_Curve : GH_Goo<Curve>, IGH_PreviewData
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        internal override bool ConvertsValues => true;
        public override bool IsValid => Value != null && Value.IsValid;
        public override string TypeName => "Curve";
        public override string TypeDescription => "A curve";
        public override IGH_Goo Duplicate() => new GH_Curve(Value?.DuplicateCurve());
        public override string ToString() => Value == null ? "Null Curve" : (Value.IsClosed ? "Closed Curve" : "Curve");

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value != null) args.Pipeline.DrawCurve(Value, args.Color);
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }
    }

    /// <summary>Goo for any object that has no goo type of its own.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override bool IsValid => Value != null;
        public override string TypeName => Value == null ? "Null" : Value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(Value);
        public override string ToString() => Value == null ? "Null" : Value.ToString();
    }
}
