/*
 * Grasshopper component that unpacks one wrapped HBlock into its id, insertion plane, boundary,
 * counts, type code, nested collections and properties. Like the element component, it reads a
 * single goo item and reports an error if the item or its value is missing. Unlike that component,
 * it addresses outputs by parameter name. Nested levels, windows, facades and elements are each
 * wrapped in their own goo type, so downstream components can take them apart in turn.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructHBlock : GH_Component
    {
        public GhDeconstructHBlock() : base("Deconstruct HBlock", "DeHBlock", "Разбирает секцю",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость вставки", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур", GH_ParamAccess.item);
            // Levels, windows, facades and elements go out as generic lists because their items
            // are wrapped goo objects rather than native Grasshopper types.
            pManager.AddGenericParameter("Levels", "L", "Уровни", GH_ParamAccess.list);
            pManager.AddGenericParameter("Windows", "W", "Окна", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Total Floors", "TF", "Количество этажей", GH_ParamAccess.item);
            pManager.AddTextParameter("Size", "S", "Количество шагов", GH_ParamAccess.item);
            pManager.AddNumberParameter("Steps Width", "SW", "Ширина шага", GH_ParamAccess.item);
            // The type code is registered as a number, so values 0 to 4 reach downstream
            // components as floating-point numbers.
            pManager.AddNumberParameter("HBlock Type", "HT", "Тип секции: 0 - не определено, 1 - прямоугольные, 2 - угловые , 3 - башни, 4 - угловые башни", GH_ParamAccess.item);
            pManager.AddGenericParameter("Facades", "F", "Фасады", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock hBlock_goo = null;
            // When GetData fails, hBlock_goo stays null and the short-circuit stops before Value
            // is read.
            if (!DA.GetData(0, ref hBlock_goo) || hBlock_goo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in input");
                return;
            }
            
            var hBlock = hBlock_goo.Value;
            // Each name passed to SetData must match exactly the name registered in
            // RegisterOutputParams. Renaming an output there means renaming it here as well.
            DA.SetData("Id", hBlock.Id);
            DA.SetData("Plane", hBlock.Plane);
            DA.SetData("Boundary", hBlock.Boundary);
            // The null-conditional makes a null collection produce a null list instead of an empty
            // one; the same applies to windows, facades and elements below.
            DA.SetDataList("Levels", hBlock.Levels?.Select(l => new GH_Level(l)).ToList());
            DA.SetDataList("Windows", hBlock.Windows?.Select(w => new GH_Window(w)).ToList());
            DA.SetData("Total Floors", hBlock.TotalFloors);
            DA.SetData("Size", hBlock.Size);
            DA.SetData("Steps Width", hBlock.StepsWidth);
            DA.SetData("HBlock Type", hBlock.HBlockType);
            DA.SetDataList("Facades", hBlock.Facades?.Select(f => new GH_Facade(f)).ToList());
            DA.SetDataList("Elements", hBlock.Elements?.Select(e => new GH_Element(e)).ToList());
            // Properties is wrapped directly as a single goo item, without the null-conditional
            // used for the collections.
            DA.SetData("Properties", new GH_Properties(hBlock.Properties));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("1d4a4f9f-9541-4e79-bf81-06f1cfc6bddb"); }
        }
    }
}
