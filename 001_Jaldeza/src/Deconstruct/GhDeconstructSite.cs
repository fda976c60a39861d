/*
 * Grasshopper component that splits a site item into its id, urban blocks, elements and
 * properties. It reads one wrapped item and warns and stops if that item is absent or empty.
 * Otherwise it writes the members by output index, wrapping nested objects in goo types.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructSite : GH_Component
    {
        public GhDeconstructSite() : base("Deconstruct Site", "DeSite", "Разбирает сайт", "Jaldeza-new", "Deconstruct")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Site", "S", "Site", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddGenericParameter("UBlocks", "UB", "Кварталы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Site site = null;
            if (!DA.GetData(0, ref site) || site.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.Site resSite = site.Value;
            DA.SetData(0, resSite.Id);
            // Each urban block is wrapped in GH_UBlock, the input type GhDeconstructUBlock reads,
            // so a site can be unpacked level by level. A null UBlocks collection passes null
            // rather than raising an exception.
            DA.SetDataList(1, resSite.UBlocks?.Select(u => new GH_UBlock(u)));
            DA.SetDataList(2, resSite.Elements?.Select(e => new GH_Element(e)));
            DA.SetData(3, new GH_Properties(resSite.Properties));
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("f2485d43-6957-47bc-9b62-d773cb3c6499");
    }
}
