/*
 * Bakes every block of a facade layout into the active Rhino document as block instances, but only
 * when Bake is true. The steps run in a fixed order. Missing block definitions are first imported
 * from their recorded files. Objects from an earlier bake with the same bake name are then
 * deleted, and layer remaps are built. Only then are instances placed, so placement finds the
 * freshly imported definitions and the old bake is gone before the new one is added. Each instance
 * is stamped with the bake name so the next run can remove it, and instances are grouped per plane
 * and all together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using VelviNix.Facades;
using Jaldeza.Goo;
using Jaldeza.Extra;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System.Drawing;

namespace Jaldeza.Construct
{
    public class GhBakeFacadeBlocks : GH_Component
    {
        public GhBakeFacadeBlocks() : base("BakeBlocks", "BakeFacBlocks",  "Bakes all blocks from facade layout to Rhino",  "Jaldeza-new", "Construct")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FacadeLayout",  "F", "Facade layout",  GH_ParamAccess.item);
            // The value acts as a tag, not a list of IDs: objects whose "BakeName" user string
            // equals it are deleted before baking, and each new instance is stamped with it.
            pManager.AddTextParameter("BakeName",  "N", "Facade block IDs to remove before re-baking.",  GH_ParamAccess.item);
            // Pairs with ReplacementLayer by index: the i-th existing layer maps to the i-th
            // replacement, so both lists must have the same length.
            pManager.AddTextParameter("ExistingLayer",  "EL", "All objects on that layer will be placed on Replacement layer.",  GH_ParamAccess.list);
            pManager.AddTextParameter("ReplacementLayer",  "RL", "All objects from Existing layer will be placed on this layer.",  GH_ParamAccess.list);
            pManager.AddBooleanParameter("Bake",  "B", "Bake",  GH_ParamAccess.item, defaultValue:  false);
            // Without a bake name no old objects are deleted; without the layer lists each
            // instance keeps the layer of its definition's first object.
            pManager[(1)].Optional = true;
            pManager[(2)].Optional = true;
            pManager[(3)].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result",  "R", "Result of the operation",  GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_FacadeLayoutRhino ghFacadeLayout = null;
            if (!DA.GetData(0, ref ghFacadeLayout)) return;
            FacadeLayoutRhino flRhino = ghFacadeLayout.Value;

            if (flRhino == null) return;
            string bakeName = null;
            DA.GetData(1, ref bakeName);

            var existingLayer = new List<string>();
            var replacementLayer = new List<string>();
            DA.GetDataList(2, existingLayer);
            DA.GetDataList(3, replacementLayer);

            // Checked before the Bake flag, so a mismatched pair stops the component even when
            // baking is off; the warning says the two counts must match.
            if (existingLayer.Count != replacementLayer.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Количество существующих слоев и слоев для замены, должно совпадать.");
                return;
            }

            var bake = false;
            DA.GetData(4, ref bake);
            // Nothing in the document changes until Bake is true.
            if (!bake) return;

            // Missing definitions are grouped by source file so each file is read once, and the
            // set drops repeated names. Example: blocks A, A and B from one file give one entry
            // holding {A, B}.
            var toImport = new Dictionary<string, HashSet<string>>();
            foreach (var block in flRhino.RhinoBlocks)
            {
                var blockName = block.BlockFullName;

                var rhinoBlock = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(blockName);
                if (rhinoBlock == null)
                {
                    var path = block.FacadeBlock.FilePath;
                    // A missing definition with no file path aborts the whole bake before any
                    // import, deletion or placement.
                    if (string.IsNullOrEmpty(path))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Не найден блок {block.BlockFullName}. Отсутсвует путь к файлу.");
                        return;
                    }
                    if (!toImport.ContainsKey(path))
                    {
                        toImport.Add(path, new HashSet<string>());
                    }
                    toImport[path].Add(block.BlockFullName);
                }
            }

            foreach (var path in toImport.Keys)
            {
                List<string> unimported;
                // Names that could not be imported are only warned about here; they then fail
                // again at placement and are reported in the result.
                GrasshopperUtility.ImportBlocks(path, toImport[path], out unimported);
                foreach (var b in unimported)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Не удалось импортировать блок {b} из файла {path}.");
                }
            }

            // Deletion runs after the imports and before placing, so the earlier bake is removed
            // while the new instances, which carry the same tag, are not yet there to be deleted.
            if (!string.IsNullOrEmpty(bakeName))
            {
                var objIds = RhinoDoc.ActiveDoc.Objects.
                    Where(b => b.Attributes.GetUserString("BakeName") == bakeName).Select(b => b.Id);
                foreach (var objId in objIds)
                {
                    RhinoDoc.ActiveDoc.Objects.Delete(objId, true);
                }
            }

            // Maps an existing layer's index to its replacement's index. An existing layer not in
            // the document is warned about and skipped, while a missing replacement layer is
            // created in black.
            var layerIndicies = new Dictionary<int, int>();
            for (var i = 0; i < existingLayer.Count; i++)
            {
                var existL = RhinoDoc.ActiveDoc.Layers.FindName(existingLayer[i]);
                if (existL == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Слой {existingLayer[i]} отсутствует в данном файле.");
                    continue;
                }
                var replL = RhinoDoc.ActiveDoc.Layers.FindName(replacementLayer[i]);
                var replLInd = (replL == null) ? RhinoDoc.ActiveDoc.Layers.Add(replacementLayer[i], Color.Black) : replL.Index;
                // The same existing layer listed twice takes its last replacement.
                layerIndicies[existL.Index] = replLInd;
            }

            var result = new List<string>();
            var placedIds = new List<Guid>();
            var guidsByPlane = new Dictionary<Plane, List<Guid>>();
            foreach (var block in flRhino.RhinoBlocks)
            {
                // Placement carries world XY onto the block's plane, and the scale is then applied
                // about that plane: XScale along its X axis, 1 along its Y axis and YScale along
                // its normal. The product applies placement first. Example: XScale 1.2 turns a
                // block 1000 wide along world X into one 1200 wide along the plane's X axis.
                var placement = Transform.PlaneToPlane(Plane.WorldXY, block.Plane);
                var transformation =
                    Transform.Scale(block.Plane, block.FacadeBlock.XScale, 1, block.FacadeBlock.YScale) * placement;
                var flobj = new ObjectAttributes();
                // A definition that failed to import is still null here; that block is reported
                // and skipped.
                var sablon = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(block.BlockFullName);
                if (sablon == null)
                {
                    result.Add($"Error: Unable to place {block.BlockFullName} block");
                    continue;
                }
                flobj.SetUserString("BakeName", bakeName);

                // The instance takes the layer of the definition's first object, swapped for its
                // replacement when that layer is in the remap.
                var layInd = sablon.GetObjects()[0].Attributes.LayerIndex;
                if (layerIndicies.ContainsKey(layInd)) layInd = layerIndicies[layInd];

                flobj.LayerIndex = layInd;

                var instanceId = RhinoDoc.ActiveDoc.Objects.AddInstanceObject(sablon.Index, transformation, flobj);
                // An empty GUID means the document did not add the instance; the block is reported
                // and left out of both kinds of group.
                if (instanceId == Guid.Empty)
                {
                    result.Add($"Error: Unable to place {block.BlockFullName} block");
                    continue;
                }

                placedIds.Add(instanceId);

                // Instances are collected by their block's plane value, so blocks sharing a plane
                // end up together.
                if (!guidsByPlane.ContainsKey(block.Plane))
                {
                    guidsByPlane.Add(block.Plane, new List<Guid>());
                }
                guidsByPlane[block.Plane].Add(instanceId);

                result.Add($"Succesfully placed {block.BlockFullName} block");
            }

            // Only planes holding more than one instance get their own group. Afterwards all
            // placed instances form one more group, so an instance can belong to two groups.
            foreach (var g in guidsByPlane)
            {
                if (g.Value.Count > 1)
                {
                    RhinoDoc.ActiveDoc.Groups.Add(g.Value);
                }
            }
            RhinoDoc.ActiveDoc.Groups.Add(placedIds);
            // One line per layout block, in layout order, telling whether it was placed.
            DA.SetDataList(0, result);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("26482f3f-118c-4645-b6cc-689deba8a0c5"); }
        }
    }
}
