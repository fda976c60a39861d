/*
 * Takes a UBlock and outputs a new UBlock, letting optional inputs override its id, insertion
 * plane, section (HBlock) list, element list and properties. A missing UBlock input, or one with a
 * null Value, stops the solve with an error. Inputs are read by index 0 to 5 in registration
 * order. Single values are applied only when non-empty or valid, and lists are filtered for nulls
 * before they replace the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza.Edit
{
    public class GhEditUBlock : GH_Component
    {
        public GhEditUBlock() : base("Edit UBlock", "EdUBlock",
              "Редактирование урбанблока",
              "Jaldeza-new", "Edit")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("UBlock", "U", "Урбанблок", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость вставки", GH_ParamAccess.item);
            pManager.AddGenericParameter("HBlocks", "HB", "Секции", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);

            // Every input except the UBlock is optional.
            for (int i = 1; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("UBlock", "U", "Урбанблок", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_UBlock uBlockGoo = null;
            string id = string.Empty;
            // Plane.Unset is only a placeholder; a plane is used once GetData overwrites it and
            // the IsValid check accepts it.
            Plane plane = Plane.Unset;
            
            List<GH_HBlock> hblocksGoo = new List<GH_HBlock>();

            List<HBlock> hblocks = new List<HBlock>();
            List<GH_Element> elementsGoo = new List<GH_Element>();
            List<Element> elements = new List<Element>();
            GH_Properties propertyGoo = new GH_Properties();

            if (!DA.GetData(0, ref uBlockGoo) || uBlockGoo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in U input");
                return;
            }

            // Setters below act on this new UBlock, not on uBlockGoo.Value.
            var uBlock = new UBlock(uBlockGoo.Value);

            if (DA.GetData(1, ref id))
            {
                if (!string.IsNullOrEmpty(id))
                {
                    uBlock.Id = id;
                }
            }
            if (DA.GetData(2, ref plane))
            {
                // An invalid plane leaves the original insertion plane in place.
                if (plane.IsValid)
                {
                    uBlock.Plane = plane;
                }
            }
            // A connected list replaces all sections: [H1, null] yields [H1], and an input of only
            // nulls gives an empty list.
            if (DA.GetDataList(3, hblocksGoo))
            {
                foreach (var hbGoo in hblocksGoo)
                {
                    if (hbGoo == null || hbGoo.Value == null) continue;
                    hblocks.Add(hbGoo.Value);
                }
                uBlock.HBlocks = hblocks;
            }
            // Elements follow the same rule as the sections above.
            if (DA.GetDataList(4, elementsGoo))
            {
                foreach (var elGoo in elementsGoo)
                {
                    if (elGoo == null || elGoo.Value == null) continue;
                    elements.Add(elGoo.Value);
                }
                uBlock.Elements = elements;
            }
            // Properties are applied only when the goo reports IsValid.
            if (DA.GetData(5, ref propertyGoo))
            {
                if (propertyGoo.IsValid)
                {
                    uBlock.Properties = propertyGoo.Value;
                }
            }

            DA.SetData(0, new GH_UBlock(uBlock));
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
                return new Guid("c074cbac-ebd1-4f1d-8892-1cea868e8df5");
            }
        }
    }
}
