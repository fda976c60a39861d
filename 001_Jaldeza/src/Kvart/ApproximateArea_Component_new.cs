using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;
using Grasshopper.Kernel.Data;
using MongoDB.Bson;
using VelviNix.Data;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Jaldeza.Kvart
{
    /// <summary>
    /// Component to set apartment area to an LLU apartment
    /// </summary>
    public class ApproximateArea_Component_new : GH_Component
    {
        /// <summary>
        /// Reference areas are loaded from MongoDB on the first solve and cached on the component
        /// instance, so later solves reuse them and database changes are not seen until a new
        /// instance is created.
        /// </summary>
        List<AptContainerAreaMongo> aptAreasDb;

        public ApproximateArea_Component_new() : base("ApproximateAreaNew", "ApproximateAreaNew",
                "Calculate Apartment's approximate area",
                "Jaldeza-new", "Kvartirografiya")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Список кодов квартирографии с размерами",
                                                            GH_ParamAccess.tree); //0
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Коды квартирографии с площадьми",
                                                            GH_ParamAccess.tree); //0
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> levCodesInput = new GH_Structure<IGH_Goo>();
            

            // The tree is read whole; each branch becomes one list of LevelCode, kept in branch
            // order.
            if (!DA.GetDataTree(0, out levCodesInput)) return;
            if (aptAreasDb == null)
            {
                aptAreasDb = MongoRepository<AptContainerAreaMongo, ObjectId>.Get();
            }

            List<List<LevelCode>> levelCodes = new List<List<LevelCode>>();
            foreach (var item in levCodesInput.Branches)
            {
                // Every item must be a GH_LevelCode; any other goo becomes null through the "as"
                // cast, and reading Value then throws.
                levelCodes.Add(item.Select(b => (b as GH_LevelCode).Value).ToList());
            }

            GH_Structure<GH_LevelCode> output = new GH_Structure<GH_LevelCode>();

            var approximateAreaObj = new ApproximateArea(levelCodes, aptAreasDb);

            var result = approximateAreaObj.LevelCodesWithArea;

            // Output branch i is written under input path i, which assumes ApproximateArea returns
            // one list per input branch in the same order.
            for (int i = 0; i < result.Count; i++)
            {
                output.AppendRange(result[i].Select(r => new GH_LevelCode(r)), levCodesInput.Paths[i]);
            }
            

            DA.SetDataTree(0, output);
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

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it disconnects existing documents.
            get { return new Guid("45E64CE6-9A26-40D3-8D1B-DDC772C53606"); }
        }



    }
}
