/*
 * Grasshopper component that turns an id and an insertion plane into a Facade and sends it out
 * wrapped in GH_Facade. Both inputs are required: an empty id or an invalid plane stops the solve
 * with an error message and leaves the output empty.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Jaldeza.Goo;
using VelviNix;
using VelviNix.Extensions;

namespace Jaldeza.Construct
{
    public class GhConstructFacade : GH_Component
    {
        #region Constructors

        /// <summary>
        /// Registers the display name, nickname and description, plus the tab and panel where the
        /// component appears in the Grasshopper toolbar.
        /// </summary>
        public GhConstructFacade()
            : base(
                "Construct Facade",
                "ConFacade",
                "Создает новый фасадный элемент",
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
        }

        #endregion

        #region Outputs

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Facade",
                "F",
                "Facade",
                GH_ParamAccess.item
            );
        }

        #endregion

        #region Solution

        /// <summary>
        /// The checks stop at the first failure, so the Facade is built only when the id is
        /// non-empty and the plane is valid. A GetData that finds no item returns false and is
        /// reported the same way as bad data.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = string.Empty;
            var plane = Plane.Unset;
            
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
            
            // Логика скрипта
            var facade = new Facade(id, plane);

            // Выходные параметры
            DA.SetData(0, new GH_Facade(facade));
        }

        #endregion

        protected override Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so it has to
        /// stay constant for existing files to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("573eb700-53ed-4bfe-8d93-f52bb1b08a80");
    }
}
