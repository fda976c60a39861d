/*
 * Grasshopper component that unwraps a wall from its generic input and outputs its id, reference
 * plane, base curve and height, in that order. When the input is missing or holds no wall, it
 * reports an error and sets no outputs.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using VelviNix;

using Jaldeza.Goo;


namespace Jaldeza.Deconstruct
{
    public class GhDeconstructWall : GH_Component
    {
        public GhDeconstructWall()
            : base("Deconstruct Wall", "DeWall", "Разбирает стену на составляющие данные", "Jaldeza-new", "Deconstruct")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Wall", "W", "Стена", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость привязки стены", GH_ParamAccess.item);
            pManager.AddCurveParameter("BaseCurve", "B", "Базовая кривая стены", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Высота стены", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Wall ghWall = null;
            // GetData returns false when nothing is connected or the item can't be cast to
            // GH_Wall, and the Value check catches goo that wraps no wall.
            if (!DA.GetData(0, ref ghWall) || ghWall.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in input");
                return;
            }
            Wall wall = ghWall.Value;
            // Output indices must match the order in RegisterOutputParams: 0 Id, 1 Plane, 2
            // BaseCurve, 3 Height.
            DA.SetData(0, wall.Id);
            DA.SetData(1, wall.Plane);
            DA.SetData(2, wall.BaseCurve);
            DA.SetData(3, wall.Height);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("cd0a777e-b770-40bd-b6d5-d1e54d9c3263"); }
        }
    }
}
