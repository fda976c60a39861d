/*
 * Builds one ModuleLayout from the HbType and HbSize strings, the width range and the odd- and
 * even-floor container lists, and writes it as indented JSON into a "modulesJson" subfolder of the
 * given path. This happens only when Go is true and the path is not empty. After that write,
 * CreateLevels rereads every file in that subfolder, not only the new one. It turns each layout
 * into an odd and an even Level through CreateFloorLayout and writes all of them into
 * "levelsForPreview\levels.json", replacing that file. The component has no outputs, so its only
 * effect is on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using VelviNix.Kvartirografiya;
using Newtonsoft.Json;
using VelviNix;
using System.IO;
using Rhino.Geometry;

namespace Jaldeza.Utility
{
    public class CreateModuleLayoutComoponent : GH_Component
    {
        public CreateModuleLayoutComoponent()
          : base("CreateModuleLayout", "CreateModuleLayout",
              "Creates Module Layout",
              "Jaldeza-new", "DbUtility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("HbType", "HbType", "HbType (string)", GH_ParamAccess.item);
            pManager.AddTextParameter("HbSize", "HbSize", "HbSize (string)", GH_ParamAccess.item);
            pManager.AddNumberParameter("MaxHblockWidth", "Max", "MaxHblock width", GH_ParamAccess.item);
            pManager.AddNumberParameter("MinHblockWidth", "Min", "MinHblock width", GH_ParamAccess.item);
            pManager.AddGenericParameter("OddCellsContainers", "Odd", "List of PlacedCellsContainers", GH_ParamAccess.list);
            pManager.AddGenericParameter("EvenCellsContainers", "Even", "List of PlacedCellsContainers", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Go", "Go", "Go", GH_ParamAccess.item);
            pManager.AddTextParameter("Jaldeza Path", "Path", "Jaldeza Location folder", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// Each input before the path must be supplied, or the solve ends with no message. The
        /// path's GetData result is ignored, so a missing path stops only at the null-or-empty
        /// test.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string hbType = string.Empty;
            if (!DA.GetData(0, ref hbType)) return;
            string hbSize = string.Empty;
            if (!DA.GetData(1, ref hbSize)) return;
            double maxHblockWidth = 0;
            if (!DA.GetData(2, ref maxHblockWidth)) return;
            double minHblockWidth = 0;
            if (!DA.GetData(3, ref minHblockWidth)) return;
            List<PlacedCellsContainer> oddContainers = new();
            if (!DA.GetDataList(4, oddContainers)) return;
            List<PlacedCellsContainer> evenContainers = new();
            if (!DA.GetDataList(5, evenContainers)) return;

            bool go = false;
            if (!DA.GetData(6, ref go)) return;
            // With Go false nothing is written. Each solve with Go true rewrites both files.
            if (!go) return;

            string savingPath = string.Empty;
            DA.GetData(7, ref savingPath);
            if (string.IsNullOrEmpty(savingPath)) return;

            // Enum.Parse is case-sensitive here and throws if hbType is not an HBlockType member
            // name. This happens before any folder or file is touched.
            ModuleLayout moduleLayout = new ModuleLayout()
            {
                HblockType = (HBlockType)Enum.Parse(typeof(HBlockType), hbType),
                HblockSize = hbSize,
                MaxHblockWidth = maxHblockWidth,
                MinHblockWidth = minHblockWidth,
                EvenFloorModules = evenContainers,
                OddFloorModules = oddContainers
            };

            string result = JsonConvert.SerializeObject(moduleLayout, Newtonsoft.Json.Formatting.Indented);

            string modulesFolder = Path.Combine(savingPath, "modulesJson");

            CreatePathIfNotExist(modulesFolder);
            // Example: hbType "A", hbSize "S", min 12.5 and max 24 give "A_S_12.5_24". The same
            // four inputs overwrite the same file, so each combination keeps one layout. The
            // doubles are formatted with the current culture.
            string fileName = string.Format("{0}_{1}_{2}_{3}", hbType, hbSize, minHblockWidth, maxHblockWidth);
            System.IO.File.WriteAllText(modulesFolder + @"\" + fileName + ".json", result);

            string savePath = Path.Combine(savingPath, "levelsForPreview");
            CreatePathIfNotExist(savePath);
            // The folder is passed rather than the file just written, so levels.json reflects
            // every layout saved so far.
            CreateLevels(modulesFolder, savePath + @"\levels.json");
        }

        /// <summary>
        /// Every file in the folder is read regardless of extension and deserialized as a
        /// ModuleLayout, so a file that is not layout JSON makes this throw before levels.json is
        /// written. For each layout the odd level is added before the even one.
        /// </summary>
        private static void CreateLevels(string modulesFolder, string savePath)
        {
            List<ModuleLayout> layouts = Directory
                .GetFiles(modulesFolder ?? "")
                .Select(f => File.ReadAllText(f))
                .Select(j => JsonConvert.DeserializeObject<ModuleLayout>(j))
                .ToList();

            List<Level> levels = new();

            var levelsJson = string.Empty;
            foreach (var layout in layouts)
            {
                Level evenLevel = CreateFloorLayout(layout.EvenFloorModules);
                // The Id follows the file-name pattern with "_even_" or "_odd_" inserted after the
                // size, e.g. "A_S_even_12.5_24". HblockType is written by its enum name.
                evenLevel.Id = string.Format("{0}_{1}_even_{2}_{3}", layout.HblockType, layout.HblockSize, layout.MinHblockWidth, layout.MaxHblockWidth);
                Level oddLevel = CreateFloorLayout(layout.OddFloorModules);
                oddLevel.Id = string.Format("{0}_{1}_odd_{2}_{3}", layout.HblockType, layout.HblockSize, layout.MinHblockWidth, layout.MaxHblockWidth);

                //4. создание общего списка для сохранения
                levels.Add(oddLevel);
                levels.Add(evenLevel);
            }
            levelsJson = Newtonsoft.Json.JsonConvert.SerializeObject(levels, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(savePath, levelsJson);
        }

        private static void CreatePathIfNotExist(string path)
        {
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Adds one Apartment per container, in list order. An empty list yields a Level whose
        /// FloorLayout has no apartments.
        /// </summary>
        private static Level CreateFloorLayout(List<PlacedCellsContainer> cellConts)
        {
            FloorLayout floorLayout = new FloorLayout();
            floorLayout.Apartments = new();

            foreach (var pcc in cellConts)
            {
                AptGeometry aptGeo = new AptGeometry(new AptContainer(pcc.CellsContainer));
                // Plane is a struct, so setting Origin on this local copy leaves Plane.WorldXY
                // unchanged.
                Plane plane = Plane.WorldXY;
                // Container origins are multiplied by 1000 and z is forced to 0. Example: origin
                // (3, 2) becomes (3000, 2000, 0).
                plane.Origin = new Point3d(pcc.Origin.X * 1000, pcc.Origin.Y * 1000, 0);
                Apartment apartment = new Apartment()
                {
                    AptGeometry = aptGeo,
                    Plane = plane
                };
                floorLayout.Apartments.Add(apartment);
            }

            return new Level()
            {
                FloorLayout = floorLayout
            };
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so changing
            // it breaks existing files.
            get { return new Guid("ea4a8428-4b1b-48e0-809f-c404af5ab096"); }
        }

    }
}
