using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jaldeza.Goo;

namespace Jaldeza.Utility
{
    /// <summary>
    /// Компонент, чтение файлов-библиотек с блоками.
    /// </summary>
    public class ReadBlockLibs : GH_Component
    {
        /// <summary>
        /// Чтение файлов-библиотек и компиляция словаря пар "Ключ-Значение",
        /// Где ключ - имя блока, значение - путь к файлу библиотеки.
        /// </summary>
        public ReadBlockLibs()
            : base("ReadBlockLibs", "ReadBL",
                "Reads library files for blocks and compiles a dictionary of them. In the dictionary, Key - full name of the block and Value - path to the file.",
                "Jaldeza-new", "Utility")
        {
        }

        /// <summary>
        /// Определение входов.
        /// </summary>
        /// <param name="pManager">IO менеджер компонента GH.</param>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File paths", "Paths", "File paths with blocks", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Reload", "R", "Reload files", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Определение выходов.
        /// </summary>
        /// <param name="pManager">IO менеджер компонента GH.</param>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Properties", "P", "Properties", GH_ParamAccess.item);
        }

        /// <summary>
        /// Логика выполнения компонента.
        /// </summary>
        /// <param name="DA">DataAccess компонента GH.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Builds a map from block definition name to the library file that holds it.
            List<string> blockLibPaths = new List<string>();

            // An empty or missing list is an error, while a single missing file only gives a
            // warning.
            if (!DA.GetDataList(0, blockLibPaths))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не указаны пути к файлам-библиотекам.");
                return;
            }

            Dictionary<string, string> properties = new Dictionary<string, string>();

            foreach (string path in blockLibPaths)
            {
                if (!File.Exists(path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Не найден файл " + path);
                    continue;
                }
                // Each library goes into its own headless document, which is disposed after
                // reading, so the active model is left untouched.
                using (RhinoDoc libraryDoc = RhinoDoc.CreateHeadless(null))
                {
                    libraryDoc.Import(path);
                    // The true argument also lists definitions that are not in use.
                    foreach (var instance in libraryDoc.InstanceDefinitions.GetList(true).Select(b => b.Name))
                    {
                        // A name in two libraries keeps the first library's path.
                        if (!properties.ContainsKey(instance)) properties.Add(instance, path);
                    }
                }

            }

            DA.SetData(0, new GH_Properties(properties));

        }

        /// <summary>
        /// Уникальный иконка компонента.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Уникальный Id компонента.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0129904B-46FD-4E9C-A881-BEA454F96C7E"); }
        }
    }
}
