using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;

using MongoDB.Bson;
using MongoDB.Driver;
using VelviNix.Data;

namespace Jaldeza.Kvart
{
    public class ApproximateArea_Component : GH_Component
    {
        public ApproximateArea_Component():
            base("ApproximateArea", "ApproximateArea",
              "Calculate Apartment's approximate area",
              "Jaldeza-new", "Kvartirografiya")
        {
        }

        List<AptContainerAreaMongo> aptAreasDb;


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Список кодов квартирографии с размерами", GH_ParamAccess.tree);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Коды квартирографии с площадьми", GH_ParamAccess.tree);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> arrangementGoo = new GH_Structure<IGH_Goo>();
            if (!DA.GetDataTree(0, out arrangementGoo))
                return;
            // The coefficient table is loaded once and kept for the life of the component; later
            // database changes are not picked up.
            if(aptAreasDb == null)
                 aptAreasDb = MongoRepository<AptContainerAreaMongo, ObjectId>.Get();
            var arrangement = new List<List<LevelCode>>();
            foreach (var item in arrangementGoo.Branches)
            {
                arrangement.Add(item.Select(b => (b as GH_LevelCode).Value).ToList());
            }
            var result = new GH_Structure<GH_LevelCode>();
            // Areas are cached by container Id across every branch in one solve, so containers
            // sharing an Id always get the same area, the one computed first.
            var calculatedAreas = new Dictionary<string, double> { };
            for (int i = 0; i < arrangement.Count; i++)
            {
                var branchCodes = arrangement[i];
                var correctLevels = new List<LevelCode> { };
                foreach (var lvlCode in branchCodes)
                {
                    var correctedConts = new List<PlacedAptContainer> { };
                    foreach (var cont in lvlCode.PlacedAptContainers)
                    {
                        //контейнер уже посчитан, берем его из словаря
                        if (calculatedAreas.ContainsKey(cont.AptContainer.Id))
                        {
                            // The placed container is copied before its area is set, so the input
                            // level codes are left unchanged.
                            var newCont = new PlacedAptContainer(cont);
                            newCont.AptContainer.Area = calculatedAreas[cont.AptContainer.Id];
                            correctedConts.Add(newCont);
                        }
                        else
                        {
                            //посчитать площадь контейнера и записать его в словарь
                            var aptPerimArea = AptContainer.CalculatePerimeterArea(cont.AptContainer);
                            var aptAreaCoeff = 1.00;
                            // для out квартир коэффициент равен 1
                            if (cont.AptContainer.CellsContainer.ApartmentLocation != ApartmentLocation.LLU)
                            {
                                var aptCode = cont.AptContainer.CellsContainer.GetSimpleId();
                                // Right-side codes are flipped before lookup, so an R apartment
                                // uses the coefficient stored for its mirrored counterpart.
                                if(aptCode.Contains("R"))
                                {
                                    var flippedContainer = new CellsContainer(cont.AptContainer.CellsContainer);
                                    flippedContainer.Flip();
                                    aptCode = flippedContainer.GetSimpleId();
                                }
                                var aptAreaRecord = aptAreasDb.Where(a => a.SimpleAptCode == aptCode).FirstOrDefault();
                                // A missing coefficient aborts the whole solve; the message shows
                                // the unflipped code, which can differ from the code actually
                                // searched.
                                if (aptAreaRecord == null)
                                    throw new Exception("В базе коэффициентов площадей отсутствует квартира " + cont.AptContainer.CellsContainer.GetSimpleId());
                                aptAreaCoeff = aptAreaRecord.K;
                            }
                            // Area is the perimeter area times the coefficient, for example 60.0 ×
                            // 0.85 = 51.0; LLU containers keep a coefficient of 1.
                            var apartmentAre = aptPerimArea * aptAreaCoeff;
                            var newCont = new PlacedAptContainer(cont);
                            newCont.AptContainer.Area = apartmentAre;
                            correctedConts.Add(newCont);

                            calculatedAreas.Add(cont.AptContainer.Id, apartmentAre);
                        }


                    }
                    correctLevels.Add(new LevelCode(lvlCode) { PlacedAptContainers = correctedConts } );
                }
                // Output branches reuse the input paths by index, so the tree keeps the same
                // structure as the input.
                result.AppendRange(correctLevels.Select(r => new GH_LevelCode(r)), arrangementGoo.Paths[i]);
            }
            DA.SetDataTree(0, result);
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
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9ca2237f-6187-4827-874a-698f9fff14a9"); }
        }

    }
}
