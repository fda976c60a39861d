/*
 * Grasshopper component that breaks a floor layout item into eleven outputs: identity, plane,
 * boundary, level code, apartments, LLU, corridor distance and width, walls, properties and
 * elements. Unlike the other deconstruct components, it writes outputs by parameter name rather
 * than by index. Each SetData string must therefore equal a Name registered in
 * RegisterOutputParams. Nested objects are wrapped in their goo types so they can feed the
 * matching deconstruct components downstream.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructFloorLayout : GH_Component
    {
        public GhDeconstructFloorLayout() : base("DeconstructFloorLayout", "DeFloorLayout",
            "Разбирает существующий этаж", "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Floor Layout", "FL", "Floor Layout", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для этажа", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Контур этажа", GH_ParamAccess.item);
            pManager.AddTextParameter("Level Code", "LC", "Код этажа", GH_ParamAccess.item);
            pManager.AddGenericParameter("Apartments", "A", "Квартиры", GH_ParamAccess.list);
            pManager.AddGenericParameter("LLU", "L", "Лестнично-лифтовой узел", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corridor Distance", "CD",
                "Расстояние от верхнего края секции до корридора.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corridor Width", "CW", "Ширина коридора", GH_ParamAccess.item);
            pManager.AddGenericParameter("Walls", "W", "Стены", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "P", "Свойства", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "Элементы", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_FloorLayout floorLayout = null;
            if (!DA.GetData(0, ref floorLayout) || floorLayout.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.FloorLayout resFloorLayout = floorLayout.Value;
            // Name lookups match the Name argument, not the nickname. If an output above is
            // renamed without changing the string here, that string no longer addresses the
            // output.
            DA.SetData("Id", resFloorLayout.Id);
            DA.SetData("Plane", resFloorLayout.Plane);
            DA.SetData("Boundary", resFloorLayout.Boundary);
            DA.SetData("Level Code", resFloorLayout.LevelCode);
            // Each apartment is wrapped in GH_Apartment, the type GhDeconstructApartment reads
            // back. ToList materialises the wrappers before they are handed to Grasshopper.
            DA.SetDataList("Apartments",
                resFloorLayout.Apartments.Select(a => new GH_Apartment(a)).ToList());
            // LLU and Properties are wrapped directly, giving the single-item outputs
            // GhDeconstructLLU and GhDeconstructProperties accept.
            DA.SetData("LLU", new GH_LLU(resFloorLayout.LLU));
            DA.SetData("Corridor Distance", resFloorLayout.CorridorDistance);
            DA.SetData("Corridor Width", resFloorLayout.CorridorWidth);
            // Walls and Elements use ?., which short-circuits the whole Select and ToList chain. A
            // null collection therefore passes null instead of throwing.
            DA.SetDataList("Walls", resFloorLayout.Walls?.Select(w => new GH_Wall(w)).ToList());
            DA.SetData("Properties", new GH_Properties(resFloorLayout.Properties));
            DA.SetDataList("Elements", resFloorLayout.Elements?.Select(e => new GH_Element(e)).ToList());
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("12a9d751-a24a-42a4-8248-d437486cd1b8");
    }
}
