// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.FileIO.File3dm. Reading hands on to the
// Rhino3dm package (extern alias R3dm) and turns its objects into the stand-in's types: curves become
// polylines, meshes, texts and hatches keep their data, block instances keep their definition and transform;
// other geometry (points, surfaces, breps, ...) has no stand-in type and is left out.
extern alias R3dm;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using R3 = R3dm::Rhino;

namespace Rhino.FileIO
{
    public class File3dm
    {
        internal File3dm() { }

        public File3dmObjectTable Objects { get; } = new File3dmObjectTable();

        // The file's tables that RhinoDoc.Import merges into a document, with the file's ids and indices.
        internal readonly List<Layer> Layers = new List<Layer>();
        internal readonly List<Material> Materials = new List<Material>();
        internal readonly List<HatchPattern> HatchPatterns = new List<HatchPattern>();
        internal readonly List<Tuple<InstanceDefinition, Guid[]>> Definitions = new List<Tuple<InstanceDefinition, Guid[]>>();

        /// <summary>Null when the file cannot be read as a .3dm file.</summary>
        public static File3dm Read(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("File not found", path);
            R3.FileIO.File3dm source;
            try { source = R3.FileIO.File3dm.Read(path); }
            catch (Exception) { return null; }
            if (source == null) return null;

            using (source)
            {
                var file = new File3dm();
                foreach (var l in source.AllLayers)
                    file.Layers.Add(new Layer
                    {
                        Id = l.Id, Index = l.Index, Name = l.Name, ParentLayerId = l.ParentLayerId, Color = l.Color,
                        PlotColor = l.PlotColor, PlotWeight = l.PlotWeight, RenderMaterialIndex = l.RenderMaterialIndex
                    });
                foreach (var m in source.AllMaterials)
                    file.Materials.Add(new Material { Id = m.Id, Index = m.Index, Name = m.Name });
                foreach (var h in source.AllHatchPatterns)
                    file.HatchPatterns.Add(new HatchPattern { Id = h.Id, Index = h.Index, Name = h.Name });
                foreach (var d in source.AllInstanceDefinitions)
                    file.Definitions.Add(Tuple.Create(new InstanceDefinition
                    {
                        Id = d.Id, Index = d.Index, Name = d.Name, Description = d.Description, Url = d.Url, UrlDescription = d.UrlDescription
                    }, d.GetObjectIds()));

                foreach (var o in source.Objects)
                {
                    var fileObject = new File3dmObject(ToAttributes(o.Attributes), ToGeometry(o.Geometry)) { Id = o.Id };
                    if (o.Geometry is R3.Geometry.InstanceReferenceGeometry reference)
                    {
                        fileObject.DefinitionId = reference.ParentIdefId;
                        fileObject.InstanceXform = ToTransform(reference.Xform);
                    }
                    if (fileObject.Geometry != null || fileObject.DefinitionId != Guid.Empty)
                        file.Objects.Items.Add(fileObject);
                }
                return file;
            }
        }

        static ObjectAttributes ToAttributes(R3.DocObjects.ObjectAttributes source)
        {
            var attributes = new ObjectAttributes { Name = source.Name, LayerIndex = source.LayerIndex, ObjectColor = source.ObjectColor };
            // A ColorFromMaterial or ColorFromParent source fails to parse against this stub's
            // enum, so ColorFromLayer stays in place; the same goes for any plot weight source
            // other than PlotWeightFromLayer.
            if (Enum.TryParse(source.ColorSource.ToString(), out ObjectColorSource colorSource)) attributes.ColorSource = colorSource;
            if (Enum.TryParse(source.PlotWeightSource.ToString(), out ObjectPlotWeightSource weightSource)) attributes.PlotWeightSource = weightSource;
            var strings = source.GetUserStrings();
            foreach (var key in strings.AllKeys) attributes.SetUserString(key, strings[key]);
            return attributes;
        }

        static GeometryBase ToGeometry(R3.Geometry.GeometryBase source)
        {
            GeometryBase geometry;
            switch (source)
            {
                case R3.Geometry.Curve curve:
                    geometry = ToPolylineCurve(curve);
                    break;
                case R3.Geometry.Mesh mesh:
                    var m = new Mesh();
                    m.Vertices.AddVertices(mesh.Vertices.Select(v => new Point3d(v.X, v.Y, v.Z)));
                    m.Faces.AddFaces(mesh.Faces.Select(f => new MeshFace(f.A, f.B, f.C, f.D)));
                    geometry = m;
                    break;
                case R3.Geometry.TextEntity text:
                    var t = new TextEntity
                    {
                        PlainText = text.PlainText, Plane = ToPlane(text.Plane), TextHeight = text.TextHeight,
                        DimensionScale = text.DimensionScale, DimensionStyleId = text.DimensionStyleId
                    };
                    if (Enum.TryParse(text.TextHorizontalAlignment.ToString(), out TextHorizontalAlignment h)) t.TextHorizontalAlignment = h;
                    if (Enum.TryParse(text.TextVerticalAlignment.ToString(), out TextVerticalAlignment v)) t.TextVerticalAlignment = v;
                    // Bold, italic and underline are kept only when they cover the whole text, so
                    // text that is partly formatted comes out without that formatting.
                    t.SetBold(text.IsAllBold());
                    t.SetItalic(text.IsAllItalic());
                    t.SetUnderline(text.IsAllUnderlined());
                    geometry = t;
                    break;
                case R3.Geometry.Hatch hatch:
                    geometry = new Hatch
                    {
                        PatternIndex = hatch.PatternIndex, PatternRotation = hatch.PatternRotation, PatternScale = hatch.PatternScale,
                        Outer = hatch.Get3dCurves(true).Select(c => (Curve)ToPolylineCurve(c)).ToList(),
                        Inner = hatch.Get3dCurves(false).Select(c => (Curve)ToPolylineCurve(c)).ToList()
                    };
                    break;
                default:
                    return null;
            }
            var strings = source.GetUserStrings();
            foreach (var key in strings.AllKeys) geometry.SetUserString(key, strings[key]);
            return geometry;
        }

        /// <summary>Polylines keep their vertices; polycurves are taken segment by segment; other curves are
        /// sampled at 64 points per span.</summary>
        static PolylineCurve ToPolylineCurve(R3.Geometry.Curve curve)
        {
            var points = new List<Point3d>();
            AddCurvePoints(curve, points);
            return new PolylineCurve(points);
        }

        static void AddCurvePoints(R3.Geometry.Curve curve, List<Point3d> points)
        {
            if (curve is R3.Geometry.PolyCurve polyCurve)
            {
                for (int i = 0; i < polyCurve.SegmentCount; i++) AddCurvePoints(polyCurve.SegmentCurve(i), points);
                return;
            }
            var samples = new List<R3.Geometry.Point3d>();
            if (curve.TryGetPolyline(out var polyline)) samples.AddRange(polyline);
            else
            {
                // A curve with 3 spans gets n = 192 and so 193 points evenly spaced over its
                // domain, where RhinoCommon would keep the curve itself.
                int n = 64 * Math.Max(1, curve.SpanCount);
                var domain = curve.Domain;
                for (int i = 0; i <= n; i++) samples.Add(curve.PointAt(domain.ParameterAt((double)i / n)));
            }
            foreach (var s in samples)
            {
                var p = ToPoint(s);
                // A point within 1e-12 of the previous one is dropped, so the shared end of two
                // adjacent polycurve segments appears only once.
                if (points.Count == 0 || points[points.Count - 1].DistanceTo(p) > 1e-12) points.Add(p);
            }
        }

        static Point3d ToPoint(R3.Geometry.Point3d p) => new Point3d(p.X, p.Y, p.Z);

        static Plane ToPlane(R3.Geometry.Plane p) =>
            new Plane(ToPoint(p.Origin), new Vector3d(p.XAxis.X, p.XAxis.Y, p.XAxis.Z), new Vector3d(p.YAxis.X, p.YAxis.Y, p.YAxis.Z));

        static Transform ToTransform(R3.Geometry.Transform x)
        {
            var t = new Transform();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    t[r, c] = x[r, c];
            return t;
        }
    }

    public class File3dmObject
    {
        internal File3dmObject(ObjectAttributes attributes, GeometryBase geometry)
        {
            Attributes = attributes;
            Geometry = geometry;
        }

        internal Guid Id;
        /// <summary>For a block instance: the file's id of its definition (the geometry is then null).</summary>
        internal Guid DefinitionId;
        internal Transform InstanceXform;

        public ObjectAttributes Attributes { get; }
        public GeometryBase Geometry { get; }
    }

    /// <summary>Enumerates the objects that have stand-in geometry.</summary>
    public class File3dmObjectTable : IEnumerable<File3dmObject>
    {
        internal File3dmObjectTable() { }

        internal readonly List<File3dmObject> Items = new List<File3dmObject>();

        /// <summary>
        /// Block instances have null geometry here, so they are skipped, whereas RhinoCommon's
        /// table also yields instance references.
        /// </summary>
        public IEnumerator<File3dmObject> GetEnumerator() => Items.Where(o => o.Geometry != null).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
