using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Linq;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;

namespace Jaldeza.Kvart
{
    public class StringToLevelCodeGH : GH_Component
    {
        public StringToLevelCodeGH()
          : base("StringToLevelCodeGH", "StrToLvlCode",
              "Создает из строки левел кода левел код гоо",
              "Jaldeza-new", "Kvartirografiya")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Simple Level Code", "SLC", "", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            // The output is declared as a list, yet a single level code is set.
            pManager.AddGenericParameter("GHLevelCode", "L", "Левел-код", GH_ParamAccess.list);        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string code = string.Empty;
            
            // The return value is ignored; an unset input leaves the code empty, and the check
            // below catches that.
            DA.GetData(0, ref code);
            if(string.IsNullOrEmpty(code))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Null or empty string in SLC input");
                return;
            }

            // Parsing of the text is left to the LevelCode constructor; a malformed code fails
            // there.
            var result = new GH_LevelCode(new LevelCode(code));
            DA.SetData(0, result);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("AB655683-BD81-469D-9126-AFE53CADA018"); }
        }
    }
}
