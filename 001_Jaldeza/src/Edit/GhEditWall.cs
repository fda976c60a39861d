/*
 * Takes a Wall and outputs a new Wall with optional overrides for its id, reference plane, base
 * curve and height. A missing wall input, or one with a null Value, stops the solve with an error.
 * Each override is applied only if its input has data and passes its check, so unconnected or
 * rejected inputs keep the source wall's values.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using System.Drawing;

namespace Jaldeza.Edit
{
    public class GhEditWall : GH_Component
    {
        public GhEditWall() : base("Edit Wall", "EdWall",
              "Редактирует стену",
              "Jaldeza-new", "Edit")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Wall", "W", "Стена для редактирования", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость привязки стены", GH_ParamAccess.item);
            pManager.AddCurveParameter("Base Curve", "B", "Базовая кривая стены", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Высота стены", GH_ParamAccess.item);

            // Input 0, the wall, stays required.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Wall", "W", "Стена", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Wall wallGoo = null;
            string id = string.Empty;
            Plane plane = Plane.Unset;
            Curve curve = null;
            double height = 0.0;
            if (!DA.GetData(0, ref wallGoo) || wallGoo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in W input");
                return;
            }
            // Setters below act on this new Wall, not on wallGoo.Value.
            var wall = new Wall(wallGoo.Value);

            if(DA.GetData(1, ref id))
            {
                if (!string.IsNullOrEmpty(id))
                {
                    wall.Id = id;
                }
            }
            if (DA.GetData(2, ref plane))
            {
                if(plane.IsValid)
                {
                    wall.Plane = plane;
                }
            }
            if(DA.GetData(3, ref curve))
            {
                // Unlike the courtyard and block boundaries, the base curve only has to be valid,
                // so an open curve is accepted.
                if(curve.IsValid)
                {
                    wall.BaseCurve = curve;
                }
            }
            if(DA.GetData(4, ref height))
            {
                // Only exactly 0.0 counts as no change; a negative height such as -3.0 is applied
                // as given.
                if(height != 0.0)
                {
                    wall.Height = height;
                }
            }

            DA.SetData(0, new GH_Wall(wall));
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
                return new Guid("d390b2ff-0ad5-4538-9659-1639372741ca");
            }
        }
    }
}
