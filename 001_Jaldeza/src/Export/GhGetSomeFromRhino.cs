/*
 * Reads a .3dm file from disk and outputs, for each object in it, its user-string keys and values
 * as two parallel trees and its geometry as a list. The tree branch {RunCount-1; i} belongs to the
 * object at index i in the geometry list, so the outputs stay aligned by index. Text entities met
 * during SolveInstance are collected in a field that BeforeSolveInstance clears and
 * DrawViewportWires draws. The preview therefore shows the annotations of the latest solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Jaldeza.Export
{
    public class GhGetSomeFromRhino : GH_Component
    {
        public GhGetSomeFromRhino()
          : base("Get Some From Rhino", "GetSome",
              "Достает геометрию и пользовательские ключи-значения",
              "Jaldeza-new", "Export")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File path", "P", "Specified location of .3dm file", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "User keys", GH_ParamAccess.tree);
            pManager.AddTextParameter("Values", "V", "User values", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Geometry", "G", "File geometry", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            // The field is cleared once per solution rather than once per iteration. Text from
            // every SolveInstance call of one solution accumulates and is drawn together, and text
            // from earlier solutions is dropped.
            textEntities.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filepath = string.Empty;
            List<object> geometry = new List<object>();
            GH_Structure<GH_String> keyTree = new GH_Structure<GH_String>();
            GH_Structure<GH_String> valTree = new GH_Structure<GH_String>();

            // A missing or empty path ends this iteration silently, with no message and no output
            // data.
            if (!DA.GetData(0, ref filepath) || string.IsNullOrEmpty(filepath)) return;

            var objectTable = File3dm.Read(filepath).Objects;

            // Make a list of file objects
            List<File3dmObject> fileObjsList = new List<File3dmObject>();
            // Copying into a List gives indexed access, and that index becomes both the branch
            // index and the position in the geometry list.
            foreach (var obj in objectTable) fileObjsList.Add(obj);

            for (int i = 0; i < fileObjsList.Count; i++)
            {
                bool hasUserData = fileObjsList[i].Attributes.HasUserData;
                // RunCount is 1 on the first iteration, so the first file's objects land on {0;0},
                // {0;1} and so on. A second path in the same solution uses {1;i}.
                GH_Path path = new GH_Path(RunCount - 1, i);
                if (hasUserData)
                {
                    var userStringsOfObject = fileObjsList[i].Attributes.GetUserStrings();

                    var keys = userStringsOfObject.AllKeys;
                    // Values are looked up key by key, so position k in the value branch always
                    // matches position k in the key branch.
                    var values = keys.Select(key => userStringsOfObject[key]).ToList();

                    IEnumerable<GH_String> ghKeys = keys.Select(key => new GH_String(key));
                    IEnumerable<GH_String> ghValues = values.Select(val => new GH_String(val));

                    // Adding data to the trees under the corresponding paths
                    keyTree.AppendRange(ghKeys, path);
                    valTree.AppendRange(ghValues, path);
                }
                else
                {
                    // An object without user data still gets a branch holding one null item, which
                    // keeps the branch indexes equal to the geometry indexes.
                    keyTree.Append(null, path);
                    valTree.Append(null, path);
                }

                // Getting list of text entities
                // We need to display them in the viewport
                if (fileObjsList[i].Geometry is TextEntity) textEntities.Add(fileObjsList[i].Geometry as TextEntity);

                //Adding file geometry to the corresponding list
                geometry.Add(fileObjsList[i].Geometry);
            }

            // Set gathered data
            DA.SetDataTree(0, keyTree);
            DA.SetDataTree(1, valTree);
            DA.SetDataList(2, geometry);
        }

        /// <summary>
        /// This field is shared between the solve and the preview; it is filled only by
        /// SolveInstance and emptied only by BeforeSolveInstance.
        /// </summary>
        readonly List<TextEntity> textEntities = new List<TextEntity>();

        // As we don't display geometry in the standard way,
        // we must to display Rhino annotation in the viewport
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            if (textEntities != null)
            {
                // Null entries are skipped, and each annotation is drawn in the wire colour the
                // preview arguments supply.
                foreach (var txtEnt in textEntities) if (txtEnt != null) args.Display.DrawAnnotation(txtEnt, args.WireColour);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("fe44a488-159d-44c6-a98d-57da5ac8e2f5");
    }
}
