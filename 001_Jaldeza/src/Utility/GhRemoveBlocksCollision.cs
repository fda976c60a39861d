/*
 * Removes facade blocks that would sit against a neighbouring section. Each block's plane origin
 * is probed 5000 units along the negative Y axis of its plane, and if the probe falls inside any
 * given mesh the block is dropped. The remaining blocks are assigned to a layout constructed from
 * the input one and output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix.Facades;

namespace Jaldeza.Utility
{
    /// <summary>
    /// Удаляет блоки с фасадов, которые заходят на фасад примыкающей секции
    /// </summary>
    public class GhRemoveBlocksCollision : GH_Component
    {
        public GhRemoveBlocksCollision() : base("RemoveBlocksCollision", "RemCol",
            "Удаляет блоки на примыкающих фасадах секций", "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FacadeLayout", "FL", "Facade layout", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh", "m", "Meshes", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FacadeLayout", "FL", "Facade layout", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_FacadeLayoutRhino flGoo = null;
            if (!DA.GetData(0, ref flGoo)) return;
            var blocks = flGoo.Value.RhinoBlocks;
            // A layout with no block list ends the solve with no output.
            if (blocks == null) return;
            var meshes = new List<Mesh>();

            // Meshes are required; if none are connected nothing is output.
            if (!DA.GetDataList(1, meshes)) return;

            var outBlocks = new List<RhinoBlock>();
            foreach (var block in blocks)
            {
                var origin = block.Plane.Origin;
                // For example, origin (0,0,0) with Y axis (0,1,0) gives the probe (0,-5000,0).
                // Point3d is a struct, so transforming the local origin leaves the block's plane
                // unchanged.
                var transform = Transform.Translation(-block.Plane.YAxis * 5000);
                origin.Transform(transform);
                // Tolerance 100 with strictlyIn false also counts probe points lying within 100 of
                // a mesh surface as inside.
                if(meshes.Where(m => m.IsPointInside(origin, 100, false)).Any()) continue;
                outBlocks.Add(block);
            }

            // The filtered list replaces RhinoBlocks on the new layout, not on the incoming goo's
            // layout.
            var outFl = new GH_FacadeLayoutRhino(new FacadeLayoutRhino(flGoo.Value));
            outFl.Value.RhinoBlocks = outBlocks;
            
            DA.SetData(0, outFl);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("77730D84-F23B-4F8D-B94D-EA6476D2FC0A");
    }
}
