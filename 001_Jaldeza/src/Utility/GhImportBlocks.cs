/*
 * When Bake is true, finds a block definition by name, in the active Rhino document or else in the
 * optional library files, and adds one instance of it on the given plane and layer. A missing
 * layer path is created first. The output reports in text whether the block was placed or not
 * found. Each solve while Bake stays true adds one more instance.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Jaldeza.Extra;

namespace Jaldeza.Utility
{
    public class GhImportBlocks : GH_Component
    {
        public GhImportBlocks()
            : base("ImportBlocks", "ImpBlock",
                "Imports block from an external file",
                "Jaldeza-New", "Utility")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("51A5B033-DE93-4002-8228-A9B99BBDB6F6"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Blocks Library", "L",
                "Optional file paths to rhino files with blocks. If block is not found in the current document it will be imported from one of the library files.",GH_ParamAccess.list);
            pManager.AddTextParameter("BlockName", "N", "Block name", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Block plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddTextParameter("Layer", "L", "Block layer full path. Nested layers should be named like ParentLayer::ChlidLayer", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bake", "B", "Bake", GH_ParamAccess.item,false);
            // The library list may be left empty, in which case the block has to exist in the
            // current document.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Debug", "D", "Debug", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> blockLibraries = new List<string>();
            DA.GetDataList(0, blockLibraries);

            string blockName = String.Empty;
            if (!DA.GetData(1, ref blockName))
                return;

            // Replaced by the input value, which defaults to WorldXY.
            Plane blockPlane = new Plane();
            DA.GetData(2, ref blockPlane);

            string layerName = String.Empty;
            DA.GetData(3, ref layerName);

            bool bake = false;
            DA.GetData(4, ref bake);

            // Nothing is imported or added until Bake is true, and no message is output either.
            if (!bake)
                return;

            // A negative index means the block was found neither in the document nor in any
            // library file.
            int blockId = GrasshopperUtility.ImportBlock(blockLibraries, blockName);
            string message = String.Empty;
            if (blockId >= 0)
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                ObjectAttributes oa = doc.CreateDefaultAttributes();
                // The second argument is what comes back when no layer has this full path, for
                // example Parent::Child; in that case the path is created.
                int layerIndex = doc.Layers.FindByFullPath(layerName, -1);
                if (layerIndex == -1)
                    layerIndex = GrasshopperUtility.AddLayerByFullPath(layerName, doc);

                oa.LayerIndex = layerIndex;
                // Maps world XY onto the input plane, so the block's base point lands on the plane
                // origin and its axes follow the plane's axes.
                Transform trans = Transform.PlaneToPlane(Plane.WorldXY, blockPlane);
                // The instance goes straight into the document with the layer set through the
                // attributes.
                doc.Objects.AddInstanceObject(blockId, trans, oa);

                message = $"Добавлен блок {blockName}";
            }
            else
            {
                message = $"Блок {blockName} не найден";
            }

            DA.SetData(0, message);
        }
    }
}
