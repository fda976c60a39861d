/*
 * Grasshopper component that splits an urban block into its id, insertion plane, HBlocks, elements
 * and properties. A missing or empty input yields a warning and no outputs. Otherwise the members
 * go to the outputs at matching indices.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;

namespace Jaldeza.Deconstruct
{
    public class GhDeconstructUBlock : GH_Component
    {
        public GhDeconstructUBlock() : base("Deconstruct UBlock", "DecUBlock", "Разбирает урбанблок",
            "Jaldeza-new", "Deconstruct")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("UBlock", "U", "Урбанблок", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Плоскость вставки", GH_ParamAccess.item);
            pManager.AddGenericParameter("HBlocks", "HB", "Секции", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_UBlock uBlock = null;
            // The input is read as GH_UBlock, such as one item of the UBlocks list from
            // GhDeconstructSite. If GetData returns false, the solve ends with the warning.
            if (!DA.GetData(0, ref uBlock) || uBlock.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Null in input");
                return;
            }

            VelviNix.UBlock resBlock = uBlock.Value;
            DA.SetData(0, resBlock.Id);
            DA.SetData(1, resBlock.Plane);
            DA.SetDataList(2, resBlock.HBlocks?.Select(h => new GH_HBlock(h)));
            DA.SetDataList(3, resBlock.Elements?.Select(e => new GH_Element(e)));
            // Properties is wrapped without a null check, so output 4 always gets a GH_Properties
            // wrapper. GhDeconstructProperties tests that wrapper with IsValid before use.
            DA.SetData(4, new GH_Properties(resBlock.Properties));
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("36350957-b46e-4a27-8186-46dd037747ca");
    }
}
