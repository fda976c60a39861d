/*
 * Builds a Site from an Id, a list of UBlock wrappers and optional element and property wrappers,
 * and emits it wrapped in a GH_Site. Unlike the other constructors here, it stops without any
 * runtime message when the Id or the block list cannot be read, or when no non-null block remains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using VelviNix;
using Jaldeza.Goo;

namespace Jaldeza.Construct
{
    public class GhConstructSite : GH_Component
    {

        /// <summary>
        ///     Инциализация компонента
        /// </summary>
        public GhConstructSite() : base("Construct Site", "ConSite",
            "Создает сайт", "Jaldeza-new", "Construct")
        {
        }

        /// <summary>
        ///     Регистрация входов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Id", "Id", "Id", GH_ParamAccess.item);
            pManager.AddGenericParameter("UBlocks", "UB", "Кварталы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "El", "Элементы", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        /// <summary>
        ///     Регистрация выходов
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Site", "S", "Сайт", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Решение кода внутри компонента
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = string.Empty;
            var uBlocksGh = new List<GH_UBlock>();
            var uBlocks = new List<UBlock>();
            var elementsGh = new List<GH_Element>();
            var elements = new List<Element>();
            var prop = new GH_Properties();

            // The Id only has to be read; an empty string is not rejected here.
            if (!DA.GetData(0, ref id)) return;
            if (!DA.GetDataList(1, uBlocksGh)) return;

            uBlocks = uBlocksGh.Where(ug => ug != null).Select(ug => ug.Value).ToList();
            // A site needs at least one block, so a list of only null items filters down to empty
            // and ends the solve with no output.
            if (!uBlocks.Any()) return;
            // Elements stays the empty list created above unless the read succeeds.
            if (DA.GetDataList(2, elementsGh))
                elements = elementsGh.Where(e => e != null).Select(e => e.Value).ToList();
            DA.GetData(3, ref prop);

            // prop?.Value guards against a null wrapper. With nothing connected, the default
            // GH_Properties created above is read instead.
            var site = new Site(id, uBlocks)
            {
                Elements = elements,
                Properties = prop?.Value
            };

            DA.SetData(0, new GH_Site(site));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("9d5da080-8709-40cc-83f7-917b66041b19");
    }
}
