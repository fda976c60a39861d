/*
 * Builds a facade layout from a facade pattern and wraps it, with a base plane and the set of
 * known block names, as the component's output. Each short block name in the pattern is resolved
 * to a full name. The search looks first among the keys of the optional name-to-file-path table
 * and then among the active document's block definitions. The full name supplies the block's size
 * through its _WxH_ tag, and the table supplies its file path. Blocks found only in the document
 * are added to the table with an empty path. Any name found nowhere stops the solve with an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix.Facades;
using VelviNix;
using System.Text.RegularExpressions;

namespace Jaldeza.Construct
{
    public class GhConstructFacadeLayout : GH_Component
    {
        public GhConstructFacadeLayout() : base("Construct Facade Layout",  "ConFacLayout",  "Constructs facade layout",  "Jaldeza-new", "Construct")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Flipping world ZX swaps its axes, giving X along world X, Y along world Z and the
            // normal along negative world Y: an upright plane facing negative Y.
            var defaultBottomLeftPlane = Plane.WorldZX;
            defaultBottomLeftPlane.Flip();

            pManager.AddTextParameter("Id",  "Id",  "Id",  GH_ParamAccess.item);
            pManager.AddGenericParameter("FacadePattern",  "P",  "Facade pattern",  GH_ParamAccess.item);
            // Optional table mapping full block names to the file holding each block.
            pManager.AddGenericParameter("FilePaths",  "P",  "Properties, где записано \"имя блока - путь к файлу с этим блоком\"",  GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane",  "P"
                , "Bottom left plane of the facade"
                , GH_ParamAccess.item, defaultBottomLeftPlane);
            pManager.AddNumberParameter("Width",  "W",  "Facade width", GH_ParamAccess.item);
            pManager.AddNumberParameter("FloorHeights",  "H",  "Heights for each floor. If 0 original block heigth will be used",  GH_ParamAccess.list);
            pManager[(2)].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("FacadeLayout", "FL",  "Facade Layout", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string id = string.Empty;
            GH_FacadePattern facadePattern = null;
            GH_Properties properties = null;
            Rhino.Geometry.Plane bottomLeftPlane = Plane.Unset;
            double width = 0;
            List<double> floorHeights = new List<double>();
            
            // Id, pattern, width and floor heights are required. The table may be absent, and the
            // plane falls back to its registered default.
            if (!DA.GetData(0, ref id)) return;
            if (!DA.GetData(1, ref facadePattern)) return;
            DA.GetData(2, ref properties);
            DA.GetData(3, ref bottomLeftPlane);
            if (!DA.GetData(4, ref width)) return;
            if (!DA.GetDataList(5, floorHeights)) return;

            FacadePattern pattern = facadePattern.Value;
            if (pattern == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"facade pattern is null");
                return;
            }

            Dictionary<string, string> blockFilePaths = new Dictionary<string, string>();
            if (properties != null && properties.Value != null)
            {
                blockFilePaths = properties.Value;
            }

            foreach (FacadeRow row in pattern.Rows)
            {
                foreach (FacadeModule module in row.Modules)
                {
                    List<BlockName> blockNames = module.BlockNames;
                    for (int j = 0; j < blockNames.Count; j++)
                    {
                        var blockName = blockNames[j].Name;
                        // Prefix match: the first key, or failing that the first definition name,
                        // starting with the short name wins. Example: "W1" matches both
                        // "W1_1200x1500_" and "W10_900x1500_", and resolves to whichever is met
                        // first.
                        var fullBlockName =
                                blockFilePaths == null ?
                                null :
                                blockFilePaths.Keys.Where(k => k.StartsWith(blockName)).FirstOrDefault();
                        if (fullBlockName == null)
                        {
                            var foundDefenition = RhinoDoc.ActiveDoc.InstanceDefinitions.Where(idef => idef.Name.StartsWith(blockName)).FirstOrDefault();
                            if (foundDefenition != null)
                            {
                                fullBlockName = foundDefenition.Name;
                                // Adding the document-only block with an empty path lets the later
                                // blockFilePaths[fullBlockName] lookup succeed and puts the block
                                // into the layout's table.
                                blockFilePaths.Add(fullBlockName, string.Empty);
                            }
                            else
                            {
                                // One unresolved name ends the solve with no output, even if other
                                // blocks resolved.
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Не найден блок {blockName}");
                                return;
                            }
                        }

                        double sizeX, sizeY;
                        // Sizes come from the full name, not from geometry; a name without a _WxH_
                        // tag yields -1 for both.
                        FindSize(fullBlockName, out sizeX, out sizeY);
                        // The parsed width and height and the mapped file path are assigned to
                        // this entry's Width, Height and FilePath.
                        var name = blockNames[j];
                        name.Width = sizeX;
                        name.Height = sizeY;
                        name.FilePath = blockFilePaths[fullBlockName];
                    }

                }
            }

            var flayout = new FacadeLayout(
                id
                , pattern
                , width
                , floorHeights
                , blockFilePaths);

            // The known-name set unites the table's keys with every definition in the document, so
            // it can hold definitions the pattern never uses.
            var fullBlockNames = new HashSet<string>();

            foreach (var key in blockFilePaths.Keys)
            {
                fullBlockNames.Add(key);
            }

            foreach (var defenition in RhinoDoc.ActiveDoc.InstanceDefinitions)
            {
                fullBlockNames.Add(defenition.Name);
            }

            var fLayoutRhino = new FacadeLayoutRhino(flayout, bottomLeftPlane, fullBlockNames);
            var flRhino = new GH_FacadeLayoutRhino(fLayoutRhino);
            DA.SetData(0, flRhino);
        }

        private List<int> GetLocalInstanceDefenitions(string blockName)
        {
            if (String.IsNullOrEmpty(blockName))
                return new List<int>();

            // Regex that matches strings with wildcard matching.
            var blockNamePattern = Util.WildcardToRegex(blockName + "*");

            var foundDefenitions = RhinoDoc.ActiveDoc.InstanceDefinitions.Where(d => d.Name != null)
                .Where(d => Regex.IsMatch(d.Name, blockNamePattern)).Select(d => d.Index);

            return foundDefenitions.ToList();
        }

        /// <summary>
        /// Reads width and height from the first "_WxH_" tag in the name, both -1 when the name is
        /// empty or has no tag. Example: "Win_1200x1500_A" gives 1200 and 1500, while
        /// "Win1200x1500" gives -1 and -1 because the underscores are required. Only digits are
        /// matched, so decimal sizes are not recognised.
        /// </summary>
        private void FindSize(string instanceDefenitionName,
            out double width,
            out double height)
        {
            width = -1;
            height = -1;
            if (string.IsNullOrEmpty(instanceDefenitionName)) return;

            var pattern = @"_(\d+x\d+)_";
            Match match = Regex.Match(instanceDefenitionName, pattern);

            if (match.Success)
            {
                var size = match.Groups[1].Value.Split('x');
                width = double.Parse(size[0]);
                height = double.Parse(size[1]);
            }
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

            get { return new Guid("FDC62C6D-7C03-412D-8FF8-B76439197730"); }
        }
    }
}
