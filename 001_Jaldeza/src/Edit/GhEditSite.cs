/*
 * Takes a Site and outputs a new Site built from it, replacing the id, urban block list, element
 * list or properties when the matching optional input supplies them. A missing site input, or one
 * with a null Value, stops the solve with an error. Inputs are read by index 0 to 4 in
 * registration order. List inputs drop null entries and then replace the whole collection, while
 * unconnected inputs keep the source site's values.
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
    public class GhEditSite : GH_Component
    {
        public GhEditSite() : base("Edit Site", "EdSite",
              "Редактирование сайта",
              "Jaldeza-new", "Edit")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Site", "S", "Сайт", GH_ParamAccess.item);
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddGenericParameter("UBlocks", "UB", "Кварталы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
            // Starting the loop at 1 leaves only the Site input required.
            for (int i = 1; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Site", "S", "Сайт", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Site siteGoo = null;
            string id = string.Empty;
            
            List<GH_UBlock> ublocksGoo = new List<GH_UBlock>();

            List<UBlock> ublocks = new List<UBlock>();
            List<GH_Element> elementsGoo = new List<GH_Element>();
            List<Element> elements = new List<Element>();
            // A placeholder that is only read after GetData has filled it from the Properties
            // input.
            GH_Properties propertyGoo = new GH_Properties();

            if (!DA.GetData(0, ref siteGoo) || siteGoo.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null in U input");
                return;
            }

            // Setters below act on this new Site, not on siteGoo.Value.
            var site = new Site(siteGoo.Value);

            if (DA.GetData(1, ref id))
            {
                // An empty id is ignored, so the Id input cannot clear the existing id.
                if (!string.IsNullOrEmpty(id))
                {
                    site.Id = id;
                }
            }
            // An unconnected input keeps the site's urban blocks. A connected one replaces them
            // after dropping nulls: [A, null, B] becomes [A, B], and all nulls give an empty list.
            if (DA.GetDataList(2, ublocksGoo))
            {
                foreach (var ubGoo in ublocksGoo)
                {
                    if (ubGoo == null || ubGoo.Value == null) continue;
                    ublocks.Add(ubGoo.Value);
                }
                site.UBlocks = ublocks;
            }
            if (DA.GetDataList(3, elementsGoo))
            {
                foreach (var elGoo in elementsGoo)
                {
                    if (elGoo == null || elGoo.Value == null) continue;
                    elements.Add(elGoo.Value);
                }
                site.Elements = elements;
            }
            if (DA.GetData(4, ref propertyGoo))
            {
                // Properties goo that is not valid is skipped, so the site keeps its own
                // properties.
                if (propertyGoo.IsValid)
                {
                    site.Properties = propertyGoo.Value;
                }
            }

            // The edited site is wrapped in fresh goo for the output.
            DA.SetData(0, new GH_Site(site));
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
                return new Guid("140ed886-4969-4de7-8576-4ac8d54a3874");
            }
        }
    }
}
