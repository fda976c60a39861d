/*
 * Grasshopper component that gathers one or more HBlocks, optional elements and optional
 * properties under an id and an insertion plane. It outputs the resulting UBlock wrapped in
 * GH_UBlock. A missing id or an invalid plane produces an error message, while a missing or fully
 * empty HBlocks list ends the solve silently with no output. Goo wrappers are unwrapped by hand
 * into plain lists before the UBlock is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Extensions;

namespace Jaldeza.Construct
{
    public class GhConstructUBlock : GH_Component
    {
        #region Constructors

        public GhConstructUBlock()
            : base(
                "Construct UBlock",
                "ConUBlock",
                "Создает урбанблок",
                "Jaldeza-new",
                "Construct"
            )
        {
        }

        #endregion

        #region Inputs

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(
                "Id",
                "Id",
                "Id",
                GH_ParamAccess.item
            );
            pManager.AddPlaneParameter(
                "Plane",
                "P",
                "Плоскость вставки",
                GH_ParamAccess.item
            );
            pManager.AddGenericParameter(
                "HBlocks",
                "HB",
                "Секции",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "Elements",
                "El",
                "Элементы",
                GH_ParamAccess.list
            );
            pManager.AddGenericParameter(
                "Properties",
                "Pr",
                "Свойства",
                GH_ParamAccess.item
            );

            // Only Elements and Properties may be left empty; Id, Plane and HBlocks stay required.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        #endregion

        #region Outputs

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "UBlock",
                "U",
                "Урбанблок",
                GH_ParamAccess.item
            );
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = string.Empty;
            var plane = Plane.Unset;
            var ghHBlocks = new List<GH_HBlock>();
            var hBlocks = new List<HBlock>();
            var ghElements = new List<GH_Element>();
            var elements = new List<Element>();
            // Pre-made so that ghProperties.Value can be read when the Properties input is empty.
            var ghProperties = new GH_Properties();

            // Входные параметры
            if (!DA.GetData(0, ref id) || string.IsNullOrEmpty(id))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ID is null or empty");
                return;
            }

            if (!DA.GetData(1, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid plane");
                return;
            }

            // Null wrappers are skipped, so a list made only of nulls leaves hBlocks empty. The
            // check below then returns before any UBlock is made, without a runtime message.
            if (!DA.GetDataList(2, ghHBlocks)) return;
            foreach (var hBlock in ghHBlocks)
            {
                if (hBlock != null)
                {
                    hBlocks.Add(hBlock.Value);
                }
            }
            if (!hBlocks.Any()) return;

            // The return value is ignored because Elements is optional. An empty input leaves
            // elements empty, and null wrappers are skipped as for HBlocks.
            DA.GetDataList(3, ghElements);
            foreach (var element in ghElements)
            {
                if (element != null)
                {
                    elements.Add(element.Value);
                }
            }
            // Index 4 is Properties; when it is empty, the pre-made ghProperties stays in place.
            DA.GetData(4, ref ghProperties);

            // Логика скрипта
            var uBlock = new UBlock(id, plane, hBlocks)
            {
                Elements = elements,
                Properties = ghProperties.Value,
            };

            // Выходные параметры
            DA.SetData(0, new GH_UBlock(uBlock));
        }

        #endregion

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so it has to
        /// stay constant for existing files to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("c01ec812-d9dd-483f-9964-3ad769419441");
    }
}
