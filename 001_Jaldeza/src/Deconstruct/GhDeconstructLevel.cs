/*
 * Grasshopper component that takes one level object and splits it into seven outputs: id, plane,
 * height, floor number, floor layout, level type and properties. SolveInstance unwraps the
 * GH_Level goo, stops with an error when there is no level, and otherwise writes each field to the
 * output at the index it was registered in.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using VelviNix;

using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructLevel : GH_Component
    {
        public GhDeconstructLevel()
            : base("Deconstruct Level", "DeLvl", "Разбирает существующий этаж", "Jaldeza-new", "Deconstruct")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Level", "L", "Level", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для этажа", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Высота этажа", GH_ParamAccess.item);
            pManager.AddNumberParameter("Floor Number", "N", "Номер этажа", GH_ParamAccess.item);
            pManager.AddGenericParameter("Floor Layout", "F", "Геометрия этажа", GH_ParamAccess.item);
            // The description appends Level.LevelTypesDescription, so the meaning of each integer
            // code comes from the level type itself.
            pManager.AddIntegerParameter("Level Type", "T", "Тип этажа: " + Level.LevelTypesDescription, GH_ParamAccess.item);
            pManager.AddGenericParameter("Properties", "Pr", "Параметры", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Level ghLvl = null;
            // Covers an empty or unconvertible input as well as goo that holds no level; in either
            // case no output is set.
            if (!DA.GetData(0, ref ghLvl) || ghLvl.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Nulls in input");
                return;
            }

            Level lvl = ghLvl.Value;

            DA.SetData(0, lvl.Id);
            DA.SetData(1, lvl.Plane);
            DA.SetData(2, lvl.Height);
            DA.SetData(3, lvl.FloorNumber);
            // Layout and properties are wrapped again in the plugin's own goo types, unlike the
            // plain values above.
            DA.SetData(4, new GH_FloorLayout(lvl.FloorLayout));
            DA.SetData(5, lvl.LvlType);
            DA.SetData(6, new GH_Properties(lvl.Properties));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("aed2b7fd-d9ea-4d4f-931d-694d22d35509"); }
        }
    }
}
