/*
 * Takes an HBlock and outputs a new HBlock built from it, letting any of twelve optional inputs
 * override the matching property. Only the HBlock input is required; if it is missing or its Value
 * is null, the solve stops with an error. Each optional input is applied only when it has data and
 * passes its own check: a valid plane, a valid closed curve, a positive floor count or width, or
 * non-empty text. List inputs drop null items and then replace the whole collection. Inputs are
 * fetched partly by index and partly by parameter name, so the names registered in
 * RegisterInputParams must stay in step with SolveInstance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

using VelviNix;
using Jaldeza.Goo;

namespace Jaldeza.Edit
{
    public class GhEditHBlock : GH_Component
    {
        public GhEditHBlock() : base("Edit HBlock", "EdHBlock",
              "Разбирает секцию",
              "Jaldeza-new", "Edit")
        {
        }

        /// <summary>
        /// Registration order fixes indexes 0 to 3 used below; the later inputs are looked up by
        /// these exact names.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "Секция", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость вставки", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур", GH_ParamAccess.item);
            pManager.AddGenericParameter("Levels", "L", "Уровни", GH_ParamAccess.list);
            pManager.AddGenericParameter("Windows", "W", "Окна", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Total Floors", "TF", "Количество этажей", GH_ParamAccess.item);
            pManager.AddTextParameter("Size", "S", "Количество шагов", GH_ParamAccess.item);
            pManager.AddNumberParameter("Steps Width", "SW", "Ширина шага", GH_ParamAccess.item);
            // The description maps 0 to 4 onto undefined, rectangular, corner, tower and
            // corner-tower sections.
            pManager.AddIntegerParameter("HBlock Type", "HT", "Тип секции: 0 - не определено, 1 - прямоугольные, 2 - угловые , 3 - башни, 4 - угловые башни", GH_ParamAccess.item);
            pManager.AddGenericParameter("Facades", "F", "Фасады", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);

            // Starting at 1 keeps the HBlock input required and makes every later input optional.
            for (int i = 1; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock hBlockGoo = null;
            string id = string.Empty;
            // A placeholder until GetData fills it; a connected plane must then pass the IsValid
            // check below.
            Plane plane = Plane.Unset;

            Curve boundary = null;
            List<GH_Level> levelsGoo = new List<GH_Level>();
            List<Level> levels = new List<Level>();

            List<GH_Window> windowsGoo = new List<GH_Window>();
            List<Window> windows = new List<Window>();

            int totalFloors = 0;
            string size = string.Empty;
            double stepWidth = 0.0;
            int buldingType = 0;

            List<GH_Facade> facadesGoo = new List<GH_Facade>();
            List<Facade> facades = new List<Facade>();

            List<GH_Element> elementsGoo = new List<GH_Element>();
            List<Element> elements = new List<Element>();

            // Replaced by GetData when Properties has data; otherwise it is never read.
            GH_Properties propertyGoo = new GH_Properties();

            if (!DA.GetData(0, ref hBlockGoo) || hBlockGoo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in HB input");
                return;
            }
            // Setters below act on this new HBlock, not on hBlockGoo.Value.
            var hBlock = new HBlock(hBlockGoo.Value);
            if (DA.GetData(1, ref id))
            {
                if (!string.IsNullOrEmpty(id))
                {
                    hBlock.Id = id;
                }
            }
            if (DA.GetData(2, ref plane))
            {
                if (plane.IsValid)
                {
                    hBlock.Plane = plane;
                }
            }
            if(DA.GetData(3, ref boundary))
            {
                // The boundary must be both valid and closed; anything else is ignored without a
                // message.
                if(boundary.IsValid && boundary.IsClosed)
                {
                    hBlock.Boundary = boundary;
                }
            }
            // From here on, inputs are fetched by name, so each string must match a name
            // registered above.
            if (DA.GetDataList("Levels", levelsGoo))
            {
                // Null goo and goo with a null Value are dropped; an input holding only nulls
                // still replaces Levels with an empty list.
                foreach (var lvlGoo in levelsGoo)
                {
                    if (lvlGoo == null || lvlGoo.Value == null) continue;
                    levels.Add(lvlGoo.Value);
                }
                hBlock.Levels = levels;
            }
            if (DA.GetDataList("Windows", windowsGoo))
            {
                foreach (var winGoo in windowsGoo)
                {
                    if (winGoo == null || winGoo.Value == null) continue;
                    windows.Add(winGoo.Value);
                }
                hBlock.Windows = windows;
            }
            if (DA.GetData("Total Floors", ref totalFloors))
            {
                // A zero or negative floor count leaves TotalFloors unchanged, so 0 cannot be used
                // to clear it.
                if(totalFloors > 0)
                {
                    hBlock.TotalFloors = totalFloors;
                }
            }
            if (DA.GetData("Size", ref size))
            {
                if (!string.IsNullOrEmpty(size))
                {
                    hBlock.Size = size;
                }
            }
            if (DA.GetData("Steps Width", ref stepWidth))
            {
                // Step width follows the same rule: 0 or -3.0 keeps the original, while 3.3
                // replaces it.
                if(stepWidth > 0)
                {
                    hBlock.StepsWidth = stepWidth;
                }
            }
            if (DA.GetData("HBlock Type", ref buldingType))
            {
                // Unlike the other scalar inputs, this one is applied whenever it has data; the
                // integer is cast directly to HBlockType.
                hBlock.HBlockType = (HBlockType)buldingType;
            }
            if (DA.GetDataList("Facades", facadesGoo))
            {
                foreach (var facGoo in facadesGoo)
                {
                    if (facGoo == null || facGoo.Value == null) continue;
                    facades.Add(facGoo.Value);
                }
                hBlock.Facades = facades;
            }
            if (DA.GetDataList("Elements", elementsGoo))
            {
                foreach (var elGoo in elementsGoo)
                {
                    if (elGoo == null || elGoo.Value == null) continue;
                    elements.Add(elGoo.Value);
                }
                hBlock.Elements = elements;
            }
            // Properties are taken only when the goo reports IsValid; otherwise the source HBlock
            // keeps its own.
            if (DA.GetData("Properties", ref propertyGoo))
            {
                if (propertyGoo.IsValid)
                {
                    hBlock.Properties = propertyGoo.Value;
                }
            }

            DA.SetData(0, new GH_HBlock(hBlock));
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
            get
            {
                return new Guid("a8752b05-298a-4710-b247-109dc74d1a06");
            }
        }
    }
}
