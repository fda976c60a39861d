// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.DocObjects - document components, objects,
// their attributes and the event arguments of the document's object events.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
    public abstract class ModelComponent
    {
        public virtual Guid Id { get; internal set; }
        public virtual int Index { get; internal set; } = -1;
        public bool IsDeleted { get; internal set; }
        public virtual string Name { get; set; }
    }

    public class Layer : ModelComponent
    {
        /// <summary>The table holding this layer; null until it is added to a document.</summary>
        internal Tables.LayerTable Table;

        public Color Color { get; set; } = Color.Black;
        public Color PlotColor { get; set; } = Color.Black;
        public double PlotWeight { get; set; }
        public Guid ParentLayerId { get; set; }
        public int RenderMaterialIndex { get; set; } = -1;

        /// <summary>Names from the root layer down, joined by "::".</summary>
        public string FullPath
        {
            get
            {
                var parent = ParentLayerId == Guid.Empty ? null : Table?.FindId(ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }

        /// <summary>The material at RenderMaterialIndex in the layer's document, or null.</summary>
        public RenderMaterial RenderMaterial
        {
            get
            {
                var materials = Table?.Document.Materials;
                if (materials == null || RenderMaterialIndex < 0 || RenderMaterialIndex >= materials.Count) return null;
                return materials[RenderMaterialIndex].RenderMaterial;
            }
        }

        internal Layer CopyForTable()
        {
            return new Layer
            {
                Name = Name, Color = Color, PlotColor = PlotColor, PlotWeight = PlotWeight,
                ParentLayerId = ParentLayerId, RenderMaterialIndex = RenderMaterialIndex
            };
        }
    }

    public class Material : ModelComponent
    {
        internal Material() { }

        public RenderMaterial RenderMaterial => new RenderMaterial(Name);
    }

    public class DimensionStyle : ModelComponent
    {
        internal DimensionStyle() { }
    }

    public class HatchPattern : ModelComponent
    {
        internal HatchPattern() { }
    }

    public class InstanceDefinition : ModelComponent
    {
        internal InstanceDefinition() { }

        internal readonly List<RhinoObject> Objects = new List<RhinoObject>();

        public string Description { get; internal set; }
        public string Url { get; internal set; }
        public string UrlDescription { get; internal set; }

        public RhinoObject[] GetObjects() => Objects.ToArray();
    }

    public class RhinoObject : ModelComponent
    {
        internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
            Id = Guid.NewGuid();
        }

        internal bool IsSelected;
        internal bool IsHidden;

        public ObjectAttributes Attributes { get; internal set; }
        public GeometryBase Geometry { get; internal set; }

        /// <summary>
        /// Geometry of a type not listed here, such as a point or a surface, gives None in this
        /// stub, whereas RhinoCommon reports the object's own type.
        /// </summary>
        public ObjectType ObjectType
        {
            get
            {
                if (this is InstanceObject) return ObjectType.InstanceReference;
                switch (Geometry)
                {
                    case Curve _: return ObjectType.Curve;
                    case Mesh _: return ObjectType.Mesh;
                    case Hatch _: return ObjectType.Hatch;
                    case AnnotationBase _: return ObjectType.Annotation;
                    case Brep _: return ObjectType.Brep;
                    default: return ObjectType.None;
                }
            }
        }

        /// <summary>Attributes are held by reference, so changes are already in the document.</summary>
        public bool CommitChanges() => true;
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(InstanceDefinition definition, Transform xform, ObjectAttributes attributes)
            : base(null, attributes)
        {
            InstanceDefinition = definition;
            InstanceXform = xform;
        }

        public InstanceDefinition InstanceDefinition { get; }
        public Transform InstanceXform { get; internal set; }
    }

    public class ObjectAttributes : CommonObject
    {
        public ObjectAttributes() { }

        public string Name { get; set; }
        public int LayerIndex { get; set; }
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public ObjectPlotWeightSource PlotWeightSource { get; set; } = ObjectPlotWeightSource.PlotWeightFromLayer;

        public ObjectAttributes Duplicate() => CopyUserStrings((ObjectAttributes)MemberwiseClone());

        public NameValueCollection GetUserStrings() => new NameValueCollection(UserStrings);
    }

    /// <summary>
    /// This stub has only two sources, while RhinoCommon also has ColorFromMaterial and
    /// ColorFromParent.
    /// </summary>
    public enum ObjectColorSource
    {
        ColorFromLayer = 0,
        ColorFromObject = 1
    }

    /// <summary>
    /// This stub has only the layer source, while RhinoCommon also has PlotWeightFromParent and
    /// PlotWeightFromObject.
    /// </summary>
    public enum ObjectPlotWeightSource
    {
        PlotWeightFromLayer = 0
    }

    /// <summary>RhinoCommon's names and values: the names are parsed from user text.</summary>
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        PointSet = 2,
        Curve = 4,
        Surface = 8,
        Brep = 0x10,
        Mesh = 0x20,
        Light = 0x100,
        Annotation = 0x200,
        InstanceDefinition = 0x800,
        InstanceReference = 0x1000,
        TextDot = 0x2000,
        Grip = 0x4000,
        Detail = 0x8000,
        Hatch = 0x10000,
        MorphControl = 0x20000,
        SubD = 0x40000,
        BrepLoop = 0x80000,
        BrepVertex = 0x100000,
        PolysrfFilter = 0x200000,
        EdgeFilter = 0x400000,
        PolyedgeFilter = 0x800000,
        MeshVertex = 0x1000000,
        MeshEdge = 0x2000000,
        MeshFace = 0x4000000,
        Cage = 0x8000000,
        Phantom = 0x10000000,
        ClipPlane = 0x20000000,
        Extrusion = 0x40000000,
        AnyObject = 0xFFFFFFFF
    }

    public class ObjectEnumeratorSettings
    {
        public bool HiddenObjects { get; set; }
    }

    /// <summary>
    /// These event arguments carry nothing in this stub, whereas RhinoCommon's give the objects
    /// involved, such as TheObject for object events.
    /// </summary>
    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs() { }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs() { }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs() { }
    }

    public class RhinoTransformObjectsEventArgs : EventArgs
    {
        internal RhinoTransformObjectsEventArgs() { }
    }
}
