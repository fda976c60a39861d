// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.RhinoDoc, an in-memory document. Its
// static events are raised by the object table (select, deselect, delete, transform).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino
{
    public sealed class RhinoDoc : IDisposable
    {
        static RhinoDoc _activeDoc;

        RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Materials = new MaterialTable(this);
            Groups = new GroupTable(this);
            DimStyles = new DimStyleTable(this);
            HatchPatterns = new HatchPatternTable(this);
            Strings = new StringTable();
            Views = new ViewTable();

            // What a new document starts with: a default layer and dimension style, and the standard hatch patterns.
            Layers.Add("Default", System.Drawing.Color.Black);
            DimStyles.AddItem(new DimensionStyle { Name = "Default" });
            foreach (var name in new[] { "Solid", "Hatch1", "Hatch2", "Hatch3", "HatchDash", "Grid", "Grid60", "Plus", "Squares" })
                HatchPatterns.AddItem(new HatchPattern { Name = name });
        }

        /// <summary>A new empty document until the host sets another one.</summary>
        public static RhinoDoc ActiveDoc
        {
            get => _activeDoc ?? (_activeDoc = new RhinoDoc());
            set => _activeDoc = value;
        }

        /// <summary>A new document, with the template's content when a template path is given.</summary>
        public static RhinoDoc CreateHeadless(string file3dmTemplatePath)
        {
            var doc = new RhinoDoc();
            if (!string.IsNullOrEmpty(file3dmTemplatePath)) doc.Import(file3dmTemplatePath);
            return doc;
        }

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public MaterialTable Materials { get; }
        public GroupTable Groups { get; }
        public DimStyleTable DimStyles { get; }
        public HatchPatternTable HatchPatterns { get; }
        public StringTable Strings { get; }
        public ViewTable Views { get; }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;

        public ObjectAttributes CreateDefaultAttributes() => new ObjectAttributes();

        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoTransformObjectsEventArgs> BeforeTransformObjects;

        internal static void RaiseSelection(RhinoDoc doc, bool select) =>
            (select ? SelectObjects : DeselectObjects)?.Invoke(doc, new RhinoObjectSelectionEventArgs());

        internal static void RaiseDeselectAll(RhinoDoc doc) => DeselectAllObjects?.Invoke(doc, new RhinoDeselectAllObjectsEventArgs());

        internal static void RaiseDelete(RhinoDoc doc) => DeleteRhinoObject?.Invoke(doc, new RhinoObjectEventArgs());

        internal static void RaiseBeforeTransform(RhinoDoc doc) => BeforeTransformObjects?.Invoke(doc, new RhinoTransformObjectsEventArgs());

        /// <summary>Merges a .3dm file into the document: layers (by full path), materials and styles (by name),
        /// document strings, block definitions (a name already defined keeps the document's definition) and
        /// objects, with their layer indices moved to the document's layers. False when the file cannot be read.</summary>
        public bool Import(string file3dmPath)
        {
            File3dm file;
            try { file = File3dm.Read(file3dmPath); }
            catch (Exception) { return false; }
            if (file == null) return false;

            var materialMap = file.Materials.ToDictionary(m => m.Index, m =>
            {
                int i = Materials.Find(m.Name, true);
                return i >= 0 ? i : Materials.Add(m);
            });

            var fileLayers = file.Layers.ToDictionary(l => l.Id);
            var layerMap = new Dictionary<int, int>();
            int MapLayer(Layer layer)
            {
                if (layerMap.TryGetValue(layer.Index, out int mapped)) return mapped;
                var parentId = Guid.Empty;
                if (fileLayers.TryGetValue(layer.ParentLayerId, out var parent))
                    parentId = Layers.FindIndex(MapLayer(parent))?.Id ?? Guid.Empty;
                var existing = Layers.Items.FirstOrDefault(l => !l.IsDeleted && l.ParentLayerId == parentId &&
                                                                string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase));
                if (existing != null) return layerMap[layer.Index] = existing.Index;
                var copy = layer.CopyForTable();
                copy.ParentLayerId = parentId;
                copy.RenderMaterialIndex = materialMap.TryGetValue(layer.RenderMaterialIndex, out int m) ? m : -1;
                return layerMap[layer.Index] = Layers.Add(copy);
            }
            file.Layers.ForEach(l => MapLayer(l));

            foreach (var style in file.DimStyles.Where(s => DimStyles.FindName(s.Name) == null))
                DimStyles.AddItem(new DimensionStyle { Name = style.Name, Id = DimStyles.FindId(style.Id) == null ? style.Id : Guid.Empty });
            var patternMap = file.HatchPatterns.ToDictionary(p => p.Index,
                p => HatchPatterns.FindName(p.Name)?.Index ?? HatchPatterns.AddItem(new HatchPattern { Name = p.Name }));
            foreach (var pair in file.Strings) Strings.SetString(pair.Key, pair.Value);

            var definitions = new Dictionary<Guid, InstanceDefinition>();
            var newDefinitions = new List<Tuple<InstanceDefinition, Guid[]>>();
            foreach (var d in file.Definitions)
            {
                var definition = InstanceDefinitions.Find(d.Item1.Name);
                if (definition == null)
                {
                    definition = new InstanceDefinition
                    {
                        Name = d.Item1.Name, Description = d.Item1.Description, Url = d.Item1.Url, UrlDescription = d.Item1.UrlDescription
                    };
                    InstanceDefinitions.AddItem(definition);
                    newDefinitions.Add(Tuple.Create(definition, d.Item2));
                }
                definitions[d.Item1.Id] = definition;
            }

            RhinoObject ToRhinoObject(File3dmObject o)
            {
                var attributes = o.Attributes.Duplicate();
                attributes.LayerIndex = layerMap.TryGetValue(attributes.LayerIndex, out int layer) ? layer : 0;
                RhinoObject result;
                if (o.Geometry == null)
                {
                    if (!definitions.TryGetValue(o.DefinitionId, out var definition)) return null;
                    result = new InstanceObject(definition, o.InstanceXform, attributes);
                }
                else
                {
                    var geometry = o.Geometry.Duplicate();
                    if (geometry is Hatch hatch && patternMap.TryGetValue(hatch.PatternIndex, out int pattern)) hatch.PatternIndex = pattern;
                    result = new RhinoObject(geometry, attributes);
                }
                if (Objects.FindId(o.Id) == null) result.Id = o.Id;
                return result;
            }

            var fileObjects = file.Objects.Items.ToDictionary(o => o.Id);
            foreach (var d in newDefinitions)
                d.Item1.Objects.AddRange(d.Item2.Where(fileObjects.ContainsKey).Select(id => ToRhinoObject(fileObjects[id])).Where(o => o != null));
            var members = new HashSet<Guid>(file.Definitions.SelectMany(d => d.Item2));
            foreach (var o in file.Objects.Items.Where(o => !members.Contains(o.Id)))
            {
                var rhinoObject = ToRhinoObject(o);
                if (rhinoObject != null) Objects.AddObject(rhinoObject);
            }
            return true;
        }

        public void Dispose() { }
    }
}
