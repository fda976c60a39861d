// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.DocObjects.Tables - the in-memory tables of
// a RhinoDoc. They keep what is added and find it again by id, name or index; selecting, deselecting,
// deleting and transforming objects raise the RhinoDoc events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public abstract class RhinoDocCommonTable<T> : IEnumerable<T> where T : ModelComponent
    {
        internal RhinoDocCommonTable(RhinoDoc document) { Document = document; }

        internal readonly RhinoDoc Document;
        internal readonly List<T> Items = new List<T>();
        internal int Count => Items.Count;

        internal int AddItem(T item)
        {
            item.Index = Items.Count;
            if (item.Id == Guid.Empty) item.Id = Guid.NewGuid();
            Items.Add(item);
            return item.Index;
        }

        internal T FindByName(string name) =>
            Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));

        internal T FindId(Guid id) => Items.FirstOrDefault(i => i.Id == id);

        internal T FindIndex(int index) => index >= 0 && index < Items.Count ? Items[index] : null;

        /// <summary>Enumerates a snapshot, so the table may change while it is walked.</summary>
        public IEnumerator<T> GetEnumerator() => Items.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ObjectTable : RhinoDocCommonTable<RhinoObject>
    {
        internal ObjectTable(RhinoDoc document) : base(document) { }

        /// <summary>Adds a copy of the geometry with a copy of the attributes (the document's defaults when null).</summary>
        internal Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null || !geometry.IsValid) return Guid.Empty;
            return AddObject(new RhinoObject(geometry.Duplicate(), attributes?.Duplicate() ?? Document.CreateDefaultAttributes()));
        }

        internal Guid AddObject(RhinoObject rhinoObject)
        {
            AddItem(rhinoObject);
            return rhinoObject.Id;
        }

        public Guid AddArc(Arc arc, ObjectAttributes attributes) => Add(arc.ToCurve(), attributes);

        public Guid AddCircle(Circle circle, ObjectAttributes attributes) => Add(circle.ToCurve(), attributes);

        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);

        public Guid AddHatch(Hatch hatch, ObjectAttributes attributes) => Add(hatch, attributes);

        public Guid AddLine(Line line, ObjectAttributes attributes) => Add(new LineCurve(line.From, line.To), attributes);

        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);

        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new PolylineCurve(points), attributes);

        public Guid AddRectangle(Rectangle3d rectangle, ObjectAttributes attributes) => Add(new PolylineCurve(rectangle.ToPolyline()), attributes);

        public Guid AddText(TextEntity text, ObjectAttributes attributes) => Add(text, attributes);

        /// <summary>The font name is not kept; the justification sets the text's alignments.</summary>
        public Guid AddText(string text, Plane plane, double height, string fontName, bool bold, bool italic,
            TextJustification justification, ObjectAttributes attributes)
        {
            var entity = new TextEntity { PlainText = text, Plane = plane, TextHeight = height };
            entity.SetBold(bold);
            entity.SetItalic(italic);
            if ((justification & TextJustification.Center) != 0) entity.TextHorizontalAlignment = TextHorizontalAlignment.Center;
            else if ((justification & TextJustification.Right) != 0) entity.TextHorizontalAlignment = TextHorizontalAlignment.Right;
            if ((justification & TextJustification.Middle) != 0) entity.TextVerticalAlignment = TextVerticalAlignment.Middle;
            else if ((justification & TextJustification.Bottom) != 0) entity.TextVerticalAlignment = TextVerticalAlignment.Bottom;
            return Add(entity, attributes);
        }

        /// <summary>The picture becomes a width x height quad mesh whose lower left corner is the plane's origin;
        /// the image itself is not read.</summary>
        public Guid AddPictureFrame(Plane plane, string texturePath, bool asMesh, double width, double height,
            bool selfIllumination, bool embedBitmap)
        {
            var mesh = new Mesh();
            mesh.Vertices.AddVertices(new[] { plane.PointAt(0, 0), plane.PointAt(width, 0), plane.PointAt(width, height), plane.PointAt(0, height) });
            mesh.Faces.AddFaces(new[] { new MeshFace(0, 1, 2, 3) });
            return Add(mesh, null);
        }

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var definition = Document.InstanceDefinitions.FindIndex(instanceDefinitionIndex);
            if (definition == null) return Guid.Empty;
            return AddObject(new InstanceObject(definition, instanceXform, attributes?.Duplicate() ?? Document.CreateDefaultAttributes()));
        }

        public RhinoObject Find(Guid objectId) => FindId(objectId);

        public new RhinoObject FindId(Guid id) => base.FindId(id);

        /// <summary>Objects of the document; hidden ones only when the settings ask for them.</summary>
        public RhinoObject[] FindByFilter(ObjectEnumeratorSettings filter) =>
            Items.Where(o => filter.HiddenObjects || !o.IsHidden).ToArray();

        /// <summary>Objects on the layer with that name; empty when there is no such layer.</summary>
        public RhinoObject[] FindByLayer(string layerName)
        {
            var layer = Document.Layers.FindName(layerName);
            if (layer == null) return new RhinoObject[0];
            return Items.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        }

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) =>
            Items.Where(o => o.IsSelected).ToList();

        public bool Hide(Guid objectId, bool ignoreLayerMode)
        {
            var o = FindId(objectId);
            if (o == null) return false;
            o.IsHidden = true;
            o.IsSelected = false;
            return true;
        }

        public bool Show(Guid objectId, bool ignoreLayerMode)
        {
            var o = FindId(objectId);
            if (o == null) return false;
            o.IsHidden = false;
            return true;
        }

        public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);

        /// <summary>Selects (or deselects) the visible objects with these ids; raises SelectObjects (or
        /// DeselectObjects) once when any object changed. Returns how many objects are now in that state.</summary>
        public int Select(IEnumerable<Guid> objectIds, bool select)
        {
            int count = 0;
            bool changed = false;
            foreach (var id in objectIds)
            {
                var o = FindId(id);
                if (o == null || o.IsHidden) continue;
                changed |= o.IsSelected != select;
                o.IsSelected = select;
                count++;
            }
            if (changed) RhinoDoc.RaiseSelection(Document, select);
            return count;
        }

        /// <summary>Raises DeselectAllObjects when something was selected.</summary>
        public int UnselectAll()
        {
            var selected = Items.Where(o => o.IsSelected).ToList();
            selected.ForEach(o => o.IsSelected = false);
            if (selected.Count > 0) RhinoDoc.RaiseDeselectAll(Document);
            return selected.Count;
        }

        /// <summary>Raises BeforeTransformObjects, then moves the object itself (deleteOriginal is not read: the
        /// only caller passes true). Returns the object's id, Guid.Empty when there is no such object.</summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var o = FindId(objectId);
            if (o == null) return Guid.Empty;
            RhinoDoc.RaiseBeforeTransform(Document);
            if (o is InstanceObject instance) instance.InstanceXform = xform * instance.InstanceXform;
            else o.Geometry.Transform(xform);
            return o.Id;
        }

        public bool Delete(Guid objectId, bool quiet) => Delete(FindId(objectId), quiet);

        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(id, quiet));

        /// <summary>Removes the object and raises DeleteRhinoObject.</summary>
        public bool Delete(RhinoObject obj, bool quiet)
        {
            if (obj == null || !Items.Remove(obj)) return false;
            obj.IsDeleted = true;
            obj.IsSelected = false;
            RhinoDoc.RaiseDelete(Document);
            return true;
        }
    }

    public sealed class LayerTable : RhinoDocCommonTable<Layer>
    {
        internal LayerTable(RhinoDoc document) : base(document) { }

        /// <summary>Out of range gives the current (first) layer, as the host does.</summary>
        public Layer this[int index] => index >= 0 && index < Items.Count ? Items[index] : Items.FirstOrDefault();

        /// <summary>Adds a copy; -1 when a layer with that name already has the same parent.</summary>
        public int Add(Layer layer)
        {
            if (layer == null || FindChild(layer.ParentLayerId, layer.Name) != null) return -1;
            var copy = layer.CopyForTable();
            copy.Table = this;
            return AddItem(copy);
        }

        public int Add(string layerName, Color layerColor) => Add(new Layer { Name = layerName, Color = layerColor });

        /// <summary>The layer with that name under that parent (Guid.Empty for a root layer), or null.</summary>
        internal Layer FindChild(Guid parentLayerId, string name) =>
            Items.FirstOrDefault(l => l.ParentLayerId == parentLayerId && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            var layer = Items.FirstOrDefault(l => string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
            return layer?.Index ?? notFoundReturnValue;
        }

        public new Layer FindIndex(int index) => base.FindIndex(index);

        public Layer FindName(string layerName) => FindByName(layerName);
    }

    public sealed class MaterialTable : RhinoDocCommonTable<Material>
    {
        internal MaterialTable(RhinoDoc document) : base(document) { }

        static readonly Material DefaultMaterial = new Material { Name = "Default" };

        /// <summary>Out of range gives the current (default) material, as the host does.</summary>
        public Material this[int index] => index >= 0 && index < Items.Count ? Items[index] : DefaultMaterial;

        public int Add(Material material) => material == null ? -1 : AddItem(new Material { Name = material.Name });

        public int Find(string materialName, bool ignoreDeletedMaterials) => FindByName(materialName)?.Index ?? -1;
    }

    public sealed class InstanceDefinitionTable : RhinoDocCommonTable<InstanceDefinition>
    {
        internal InstanceDefinitionTable(RhinoDoc document) : base(document) { }

        /// <summary>Copies of the geometry, moved so that basePoint becomes the definition's origin, with copies
        /// of the matching attributes. -1 when the name is empty or taken, or there is no geometry.</summary>
        public int Add(string name, string description, string url, string urlDescription, Point3d basePoint,
            IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null || geometry == null) return -1;
            var geometryList = geometry.ToList();
            var attributeList = attributes?.ToList() ?? new List<ObjectAttributes>();
            var definition = new InstanceDefinition { Name = name, Description = description, Url = url, UrlDescription = urlDescription };
            var toOrigin = Rhino.Geometry.Transform.Translation(Point3d.Origin - basePoint);
            for (int i = 0; i < geometryList.Count; i++)
            {
                if (geometryList[i] == null) continue;
                var g = geometryList[i].Duplicate();
                g.Transform(toOrigin);
                var a = i < attributeList.Count && attributeList[i] != null ? attributeList[i].Duplicate() : Document.CreateDefaultAttributes();
                definition.Objects.Add(new RhinoObject(g, a));
            }
            if (definition.Objects.Count == 0) return -1;
            return AddItem(definition);
        }

        public InstanceDefinition Find(string instanceDefinitionName) => FindByName(instanceDefinitionName);

        public InstanceDefinition[] GetList(bool ignoreDeleted) => Items.ToArray();
    }

    public sealed class GroupTable
    {
        internal GroupTable(RhinoDoc document) { Document = document; }

        readonly RhinoDoc Document;
        readonly List<Guid[]> _groups = new List<Guid[]>();

        /// <summary>Number of groups (read by the host and tests).</summary>
        public int Count => _groups.Count;

        public int Add(IEnumerable<Guid> objectIds)
        {
            _groups.Add(objectIds?.ToArray() ?? new Guid[0]);
            return _groups.Count - 1;
        }

        /// <summary>Objects of the group that are still in the document (read by the host and tests).</summary>
        public RhinoObject[] GroupMembers(int groupIndex) =>
            groupIndex < 0 || groupIndex >= _groups.Count ? new RhinoObject[0]
                : _groups[groupIndex].Select(id => Document.Objects.FindId(id)).Where(o => o != null).ToArray();
    }

    public sealed class DimStyleTable : RhinoDocCommonTable<DimensionStyle>
    {
        internal DimStyleTable(RhinoDoc document) : base(document) { }

        public DimensionStyle FindName(string name) => FindByName(name);
    }

    public class HatchPatternTable : RhinoDocCommonTable<HatchPattern>
    {
        internal HatchPatternTable(RhinoDoc document) : base(document) { }

        public HatchPattern FindName(string name) => FindByName(name);
    }

    public sealed class StringTable
    {
        internal StringTable() { }

        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        /// <summary>The value stored under the key, or null.</summary>
        public string GetValue(string key) => key != null && Values.TryGetValue(key, out var value) ? value : null;

        /// <summary>Stores a document string (used by the host to set up a document); returns the previous value.</summary>
        public string SetString(string key, string value)
        {
            var previous = GetValue(key);
            if (value == null) Values.Remove(key);
            else Values[key] = value;
            return previous;
        }
    }

    public sealed class ViewTable
    {
        internal ViewTable() { }

        /// <summary>Nothing is drawn by the stand-in.</summary>
        public void Redraw() { }
    }
}
