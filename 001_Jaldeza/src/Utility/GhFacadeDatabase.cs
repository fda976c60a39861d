/*
 * Polls a database of family instances on every solve while Listen is true, and outputs the name,
 * width and height of each instance that is not created yet and has not already been handed out by
 * this component. Each solve reloads DataBase from the file and filters its Collection against the
 * ignorable keys. It records the picked elements there and marks them created in the database
 * before it checks the folder. Elements whose 3dm file already sits in the folder are marked but
 * left out of the outputs. With Listen off, the stored collection is dropped and no outputs are
 * set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DbConnector;
using DbConnector.Elements;
using Grasshopper.Kernel;

namespace Jaldeza.Utility
{
    public class GhFacadeDatabase : GH_Component
    {
       
        private IGH_DataAccess dA;

        private bool isListening;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Keys of the form Name_WidthxHeight for elements already picked up. They are kept across
        /// solves and never removed, so an element is emitted at most once while this component
        /// lives, even if the database still reports it as not created.
        /// </summary>
        HashSet<String> ignorable = new HashSet<String>();
        List<FamilyInstance> collection = new List<FamilyInstance>();

        public GhFacadeDatabase()
            : base("Facade DataBase", "FacDB",
                "Компонент реагирует на изменения в базе данных и выдает списки элементов, которые нужно создать.",
                "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("DataBase", "DB", "Database file", GH_ParamAccess.item);
            pManager.AddTextParameter("3dmFolder", "F", "3dm files folder", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Listen", "L", "Listen to database changes", GH_ParamAccess.item,false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.list);
            pManager.AddTextParameter("Width", "W", "Width", GH_ParamAccess.list);
            pManager.AddTextParameter("Height", "H", "Height", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            dA = da;

            var dbFilePath = string.Empty;
            var rhinoFilesFolder = string.Empty;

            // Both paths are required; a missing one ends the solve before any output is set.
            if (!dA.GetData(0, ref dbFilePath))
                return;

            if (!dA.GetData(1, ref rhinoFilesFolder))
                return;

            dA.GetData(2, ref isListening);

            if (!isListening)
            {
                collection = null;
                return;
            }

            // Only bare file names are compared later, so the directory part is stripped; the
            // folder must exist or GetFiles throws.
            var rhinoFileNames = Directory.GetFiles(rhinoFilesFolder)
                .Select(n => Path.GetFileName(n)).ToList();

            var names = new List<String>();
            var widths = new List<double>();
            var heights = new List<double>();


            DataBase.InitializeDataBase(new FileInfo(dbFilePath));
            collection = DataBase.Collection;


            if (collection.Count > 0)
            {

                // Example: an element named A with width 1200 and height 1500 gets the key
                // A_1200x1500, and if that key is already in ignorable the element is skipped even
                // though IsCreated is false.
                var elements = collection.Where
                    (x => !x.IsCreated && !ignorable.Contains(string.Format("{0}_{1}x{2}", x.Name, x.Width, x.Height))).ToList();

                foreach (var element in elements)
                {
                    ignorable.Add(string.Format("{0}_{1}x{2}", element.Name, element.Width, element.Height));
                }

                if (elements.Count != 0)
                {
                    // This runs before the folder check below, so elements that already have a 3dm
                    // file are recorded as created too.
                    DataBase.MarkAsCreated(elements);
                }

                foreach (var element in elements)
                {
                    try
                    {
                        // Expected file name is Name_Width_Height.3dm, for example
                        // A_1200_1500.3dm; a match means the element is left out of the outputs.
                        var filename = element.Name + "_" + element.Width.ToString() + "_" +
                                       element.Height.ToString() + ".3dm";
                        if (!rhinoFileNames.Contains(filename))
                        {
                            names.Add(element.Name);
                            widths.Add(element.Width);
                            heights.Add(element.Height);
                        }
                    }

                    catch (Exception)
                    {
                        // If building the name fails, the element's database flag is set back,
                        // while its key stays in ignorable.
                        DataBase.MarkAsNotCreated(element);
                    }
                }
            }

            // The three lists are filled together, so index i in each describes the same element.
            dA.SetDataList(0, names);
            dA.SetDataList(1, widths);
            dA.SetDataList(2, heights);

        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("894dd7cc-56f2-490f-b22c-b4d80635901d");
    }
}
