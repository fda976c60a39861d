/*
 * Grasshopper component that collects the inputs for one section, validates the required ones and
 * builds an HBlock, which it outputs wrapped in GH_HBlock. The id, the plane and a closed, valid
 * boundary curve are required. The remaining eight inputs are optional and fall back to the
 * defaults set at the start of SolveInstance. List inputs arrive as goo wrappers and are unwrapped
 * into plain lists on the HBlock, with empty entries dropped. The section type arrives as an
 * integer and is checked against the HBlockType enum before it is cast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Extensions;

namespace Jaldeza.Construct
{
    public class GhConstructHBlock : GH_Component
    {
        #region Constructors

        public GhConstructHBlock()
            : base(
                "Construct HBlock",
                "ConHBlock",
                "Создает секцию",
                "Jaldeza-new",
                "Construct"
            )
        {
        }

        #endregion

        #region Inputs

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(
                "Id",
                "Id",
                "Id",
                GH_ParamAccess.item
            );
            pManager.AddPlaneParameter(
                "Plane",
                "P",
                "Плоскость вставки",
                GH_ParamAccess.item
            );
            pManager.AddCurveParameter(
                "Boundary",
                "B",
                "Контур",
                GH_ParamAccess.item
            );
            pManager.AddGenericParameter(
                "Levels",
                "L",
                "Уровни",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "Windows",
                "W",
                "Окна",
                GH_ParamAccess.list
            );
            pManager.AddIntegerParameter(
                "Total Floors",
                "TF",
                "Количество этажей",
                GH_ParamAccess.item
            );
            // Size is passed on as a raw string; nothing in this component parses or checks the
            // step format described here.
            pManager.AddTextParameter(
                "Size",
                "S",
                "Количество шагов. Для рядовых секций формата \"8\", для угловых - \"5х9L\", для башен - \"6x12T\", для угловых башен - \"12LT\"",
                GH_ParamAccess.item
            );
            pManager.AddNumberParameter(
                "Steps Width",
                "SW",
                "Ширина шага",
                GH_ParamAccess.item
            );
            pManager.AddIntegerParameter(
                "HBlock Type",
                "HT",
                "Тип секции: 0 - не определено, 1 - прямоугольные, 2 - угловые, 3 - башни, 4 - угловые башни",
                GH_ParamAccess.item
            );
            pManager.AddGenericParameter(
                "Facades",
                "F",
                "Фасады",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "Elements",
                "El",
                "Элементы",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "Properties",
                "Pr",
                "Свойства",
                GH_ParamAccess.item
            );

            // Inputs from index 3 (Levels) onward are made optional, which leaves Id, Plane and
            // Boundary required. A new input inserted before index 3 would shift which inputs this
            // loop covers.
            for (int i = 3; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        #endregion

        #region Outputs

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "HBlock",
                "HB",
                "HBlock",
                GH_ParamAccess.item
            );
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These are the defaults used when an optional input is left empty. GetData leaves the
            // ref variable untouched when it finds no item, so an unconnected Total Floors yields
            // 0 and an unconnected HBlock Type yields 0.
            var id = string.Empty;
            var plane = Plane.Unset;
            Curve boundary = null;
            var ghLevels = new List<GH_Level>();
            var ghWindows = new List<GH_Window>();
            var totalFloors = 0;
            var size = string.Empty;
            var stepsWidth = 0.0;
            var hBlockType = 0;
            var ghFacades = new List<GH_Facade>();
            var ghElements = new List<GH_Element>();
            // Created up front so that ghProperties.Value can be read when the HBlock is built,
            // even when the Properties input is empty.
            GH_Properties ghProperties = new GH_Properties();

            // Входные параметры
            if (!DA.GetData(0, ref id) || string.IsNullOrEmpty(id))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ID is null or empty");
                return;
            }

            if (!DA.GetData(1, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid plane");
                return;
            }

            // A failed GetData leaves boundary null, and the || short-circuit keeps
            // boundary.IsValid from being called on it.
            if (!DA.GetData(2, ref boundary) || !boundary.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid boundary curve");
                return;
            }

            if (!boundary.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Контур не замкнут");
                return;
            }
            
            // These reads use parameter names, which have to match the names registered in
            // RegisterInputParams.
            DA.GetDataList("Levels", ghLevels);
            DA.GetDataList("Windows", ghWindows);
            DA.GetData("Total Floors", ref totalFloors);
            DA.GetData("Size", ref size);
            DA.GetData("Steps Width", ref stepsWidth);
            DA.GetData("HBlock Type", ref hBlockType);
            // Any integer with no named HBlockType member ends the solve here, so the cast in the
            // initializer below only ever sees a defined value.
            if (!Enum.IsDefined(typeof(HBlockType), hBlockType))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Тип HBlock может быть только 0, 1, 2, 3 или 4");
                return;
            }

            DA.GetDataList("Facades", ghFacades);
            DA.GetDataList("Elements", ghElements);
            // In the HBlock built next, null goos and goos whose Value is null are dropped from
            // each list. For example, three Levels items of which one is empty become a two-item
            // Levels list. Properties is passed as whatever ghProperties holds.
            DA.GetData("Properties", ref ghProperties);

            // Логика скрипта
            var hBlock = new HBlock(id, plane, boundary, totalFloors)
            {
                Levels = ghLevels.Where(l => l != null && l.Value != null).Select(l => l.Value).ToList(),
                Windows = ghWindows.Where(w => w != null && w.Value != null).Select(w => w.Value).ToList(),
                Size = size,
                StepsWidth = stepsWidth,
                HBlockType = (HBlockType)hBlockType,
                Facades = ghFacades.Where(f => f != null && f.Value != null).Select(f => f.Value).ToList(),
                Elements = ghElements.Where(e => e != null && e.Value != null).Select(e => e.Value).ToList(),
                Properties = ghProperties.Value,
            };

            // Выходные параметры
            DA.SetData(0, new GH_HBlock(hBlock));
        }

        #endregion

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so it has to
        /// stay constant for existing files to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9fa0c115-d97a-493e-b43a-d775738ca589");
    }
}
