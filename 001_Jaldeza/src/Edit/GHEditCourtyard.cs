/*
 * Takes a courtyard and outputs a new one built from it, replacing the id, plane, boundary or
 * element list only where the matching optional input supplies a usable value. SolveInstance reads
 * the required courtyard first and stops with an error if it is absent or has a null Value. Each
 * later input is read on its own, so any subset can be connected, and the rest keep the source
 * courtyard's values.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using System.Drawing;

namespace Jaldeza.Edit
{
    public class GHEditCourtyard : GH_Component
    {
        public GHEditCourtyard() : base("Edit Courtyard", "EdCourtyard",
              "Редактирует двор",
              "Jaldeza-new", "Edit")
        {
        }

        /// <summary>
        /// SolveInstance reads these inputs by index, so this order fixes indexes 0 to 4.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Courtyard", "C", "Courtyard to edit", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость для двора", GH_ParamAccess.item);
            pManager.AddCurveParameter("Boundary", "B", "Внешний периметр двора", GH_ParamAccess.item);
            pManager.AddGenericParameter("Elements", "E", "Элементы двора", GH_ParamAccess.list);

            // Index 0, the courtyard, stays required, so the component does not solve without it.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Courtyard", "C", "Courtyard", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Courtyard cGoo = null;
            string id = string.Empty;
            // Only read after GetData has overwritten it from the Plane input.
            Plane plane = new Plane();
            Curve boundary = null;
            List<GH_Element> elementsGoo = new List<GH_Element>();
            List<Element> elements = new List<Element>();

            if (!DA.GetData(0, ref cGoo) || cGoo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in C input");
                return;
            }
            // Builds a new Courtyard from the incoming one; every setter below acts on this new
            // instance, not on cGoo.Value.
            var courtyard = new Courtyard(cGoo.Value);
            if (DA.GetData(1, ref id))
            {
                if (!string.IsNullOrEmpty(id))
                {
                    courtyard.Id = id;
                }
            }
            if (DA.GetData(2, ref plane))
            {
                if (plane.IsValid)
                {
                    courtyard.Plane = plane;
                }
            }
            // An open or invalid curve is skipped without a message, and the original boundary
            // stays in place.
            if(DA.GetData(3, ref boundary))
            {
                if(boundary.IsValid && boundary.IsClosed)
                {
                    courtyard.Boundary = boundary;
                }
            }
            // When nothing is connected, GetDataList returns false and the existing elements stay.
            // When something is connected, the whole list is replaced: for example, three items
            // with one null give a two-element list, and only nulls give an empty list.
            if(DA.GetDataList(4, elementsGoo))
            {
                foreach(var el in elementsGoo)
                {
                    // Null goo and goo whose Value is null are skipped, as in the other edit nodes.
                    if (el != null && el.Value != null)
                    {
                        elements.Add(el.Value);
                    }
                        
                }
                courtyard.Elements = elements;
            }
            // The edited courtyard is wrapped in fresh goo for downstream components.
            DA.SetData(0, new GH_Courtyard(courtyard));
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
                return new Guid("97cf5091-ee2a-4a78-a220-f1dbc4dc65a3");
            }
        }
    }
}
