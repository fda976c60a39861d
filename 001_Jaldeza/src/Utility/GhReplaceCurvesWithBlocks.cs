/*
 * When Replace is true, puts a block instance into the active Rhino document in place of a section
 * built from a curve, then deletes that section's outline curve. The curve section is matched to a
 * replacement section by boundary length. The block definition is looked up by the replacement's
 * Id. The instance goes on the target layer with the section's properties as user strings, and is
 * moved onto the section's plane. Only the first replacement with a length match and an existing
 * definition is placed. The component has no outputs, and each run with Replace set places another
 * instance.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jaldeza.Goo;

namespace Jaldeza.Utility
{
    public class GhReplaceCurvesWithBlocks : GH_Component
    {

        public GhReplaceCurvesWithBlocks()
          : base("ReplaceCurvesWithBlocks", "RepCurves",
              "Заменяет контуры секций на блоки.",
              "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "Секция, созданная из кривой.", GH_ParamAccess.item);
            pManager.AddGenericParameter("ReplacementHBlocks", "rHB", "Секции, созданные из блоков, которые должны заменить кривые.", GH_ParamAccess.list);
            pManager.AddTextParameter("CurvesLayer", "CL", "Слой исходных кривых.", GH_ParamAccess.item);
            pManager.AddTextParameter("BlocksLayer", "BL", "Слой, в который нужно разместить блоки.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Replace", "R", "Replace", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock ghhb = null;
            if (!DA.GetData(0, ref ghhb))
                return;

            var ghHbs = new List<GH_HBlock>();
            if (!DA.GetDataList(1, ghHbs))
                return;

            string hbCurvesLayerName = string.Empty;
            if (!DA.GetData(2, ref hbCurvesLayerName))
                return;

            string hbBlocksLayerName = string.Empty;
            if (!DA.GetData(3, ref hbBlocksLayerName))
                return;

            bool replace = false;
            // The return value is not checked; if no value arrives, replace stays false and
            // nothing is changed.
            DA.GetData(4, ref replace);
            if (!replace)
                return;

            var doc = RhinoDoc.ActiveDoc;
            // Objects on the curves layer are collected before the instance is added; one of them
            // is deleted after placement.
            var layerObjs = doc.Objects.FindByLayer(hbCurvesLayerName);

            if (ghhb != null)
            {
                var hb = ghhb.Value;
                foreach (var blockGoo in ghHbs.Where(g => g!=null))
                {
                    // Lengths are compared within 500 document units. Example: 60000 against 60400
                    // differs by 400 and matches, while 60000 against 60600 does not.
                    if (Math.Abs(hb.Boundary.GetLength() - blockGoo.Value.Boundary.GetLength()) <= 500)
                    {
                        // Block definitions are named by the section Id with dots turned into
                        // commas, so Id "A.1" looks up "A,1".
                        var blockDef = doc.InstanceDefinitions.Find(blockGoo.Value.Id.Replace(".", ","));
                        if (blockDef != null)
                        {
                            // If the target layer is missing, it is created in black, so the
                            // instance always gets a valid layer index.
                            var layer = doc.Layers.FindName(hbBlocksLayerName);
                            int layerIndex;
                            if (layer == null)
                                layerIndex = doc.Layers.Add(hbBlocksLayerName, Color.Black);
                            else
                                layerIndex = layer.Index;
                            var blockAtts = new Rhino.DocObjects.ObjectAttributes()
                            {
                                LayerIndex = layerIndex,
                            };
 
                            // Each section property is copied to the instance as a user string.
                            foreach (var pair in hb.Properties)
                            {
                                blockAtts.SetUserString(pair.Key, pair.Value );
                            }

                            // Maps the block definition from world XY onto the section's plane.
                            Transform blockTransform = Transform.PlaneToPlane(Plane.WorldXY, hb.Plane);
                            // For sizes containing "R", the product applies the plane placement
                            // first. The mirror comes second, reflecting across the plane through
                            // the section origin whose normal is the section's X axis.
                            if (hb.Size.Contains("R"))
                                blockTransform = Transform.Mirror(hb.Plane.Origin, hb.Plane.XAxis) * blockTransform;

                            doc.Objects.AddInstanceObject(blockDef.Index, blockTransform, blockAtts);

                           

                            // The curve to remove is found by its bounding box containing the
                            // centre of the section boundary's bounding box.
                            var hbCenter = hb.Boundary.GetBoundingBox(true).Center;
                            foreach (var curveObj in layerObjs)
                            {
                                var curve = curveObj.Geometry as Curve;
                                if (curve != null)
                                {
                                    if (curve.GetBoundingBox(true).Contains(hbCenter))
                                    {
                                        // Deletes quietly and returns at once, so at most one
                                        // curve is removed.
                                        doc.Objects.Delete(curveObj, true);
                                        return;
                                    }
                                }
                            }

                            // Reached when no curve contains the centre; the instance stays placed
                            // and no curve is deleted.
                            return;
                        }
                    }
                }
            }

            // Also reached when no replacement matches or its definition is missing; nothing is
            // added and no message is raised.
            return;
        }



        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("684FC2C5-C62B-4004-953B-FB8D8DAE8676"); }
        }
    }
}
