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

        /// <summary>A new empty document; the template path is not read (callers pass null).</summary>
        public static RhinoDoc CreateHeadless(string file3dmTemplatePath) => new RhinoDoc();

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

        /// <summary>Merges what callers read of a .3dm file into the document: layers (by full path), materials
        /// (by name) and block definitions (a name already defined keeps the document's definition), with the
        /// definitions' objects moved to the document's layers and hatch patterns. The file's other objects,
        /// dimension styles and document strings are left out. False when the file cannot be read.</summary>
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
                var existing = Layers.FindChild(parentId, layer.Name);
                if (existing != null) return layerMap[layer.Index] = existing.Index;
                var copy = layer.CopyForTable();
                copy.ParentLayerId = parentId;
                copy.RenderMaterialIndex = materialMap.TryGetValue(layer.RenderMaterialIndex, out int m) ? m : -1;
                return layerMap[layer.Index] = Layers.Add(copy);
            }
            file.Layers.ForEach(l => MapLayer(l));

            var patternMap = file.HatchPatterns.ToDictionary(p => p.Index,
                p => HatchPatterns.FindName(p.Name)?.Index ?? HatchPatterns.AddItem(new HatchPattern { Name = p.Name }));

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
                if (o.Geometry == null)
                    return definitions.TryGetValue(o.DefinitionId, out var definition) ? new InstanceObject(definition, o.InstanceXform, attributes) : null;
                var geometry = o.Geometry.Duplicate();
                if (geometry is Hatch hatch && patternMap.TryGetValue(hatch.PatternIndex, out int pattern)) hatch.PatternIndex = pattern;
                return new RhinoObject(geometry, attributes);
            }

            var fileObjects = file.Objects.Items.ToDictionary(o => o.Id);
            foreach (var d in newDefinitions)
                d.Item1.Objects.AddRange(d.Item2.Where(fileObjects.ContainsKey).Select(id => ToRhinoObject(fileObjects[id])).Where(o => o != null));
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, unlike RhinoCommon, where disposing a document (such as one
        /// made by CreateHeadless) releases the document and its resources.
        /// </summary>
        public void Dispose() { }
    }
}
