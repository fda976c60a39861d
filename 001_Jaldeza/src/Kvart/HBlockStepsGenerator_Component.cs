/*
 * Produces the step layouts (cell layouts) that fit a given HBlock by querying MongoDB, since the
 * non-database path only reports an error. SolveInstance first takes the drawing standard from the
 * active Rhino document and stores it in Settings.Standard, then builds a DbCellLayoutFilter
 * either from the block itself or from its "idSection" property together with its two sizes. That
 * filter both selects the collection and the matching documents and, through its string form, keys
 * a per-component cache. Finally, when the block size carries an L or R side letter, the results
 * are rebuilt for that side before they are output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;

using MongoDB.Driver;
using VelviNix.Data;

namespace Jaldeza.Kvart
{
    public class HBlockStepsGenerator_Component : GH_Component
    {
        List<CellLayoutDbMongo> cellLayoutDb;
        /// <summary>
        /// Cache of query results keyed by dbFilter.ToString(). It lives as long as this component
        /// instance, so each distinct filter hits the database once. Empty results are never
        /// stored, because they throw instead.
        /// </summary>
        Dictionary<string, List<GH_CellLayout>> cellLayoutDic = new Dictionary<string, List<GH_CellLayout>>();
        public HBlockStepsGenerator_Component()
          : base("HBlockStepsGenerator", "HBlockStepsGenerator",
              "Generates all possible step layouts within the bounds of the given hblock",
              "Jaldeza-new", "Kvartirografiya")
        {
        }

    
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("HBlock", "HB", "HBlock", GH_ParamAccess.item);
            pManager.AddBooleanParameter("FromDataBase", "DB", "Use cellLayouts from database", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Cell Layout", "CL", "CellLayoutd with acceptable horizontal and vertical sizes", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_HBlock hBlock = new GH_HBlock();
            if (!DA.GetData(0, ref hBlock))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "HBlock is null");
                return;
            }
            bool useDb = false;
            // A missing DB flag ends the solution without any runtime message, unlike a missing
            // HBlock.
            if (!DA.GetData(1, ref useDb))
            {
                return;
            }
            // The standard comes from the document's string table under the key "standart". It is
            // needed before dbName is built below, so a document without it throws here.
            var std = Rhino.RhinoDoc.ActiveDoc.Strings.GetValue("standart");
            if (std == null)
                throw new Exception("В файле не записан стандарт в свойство \"standart\"");
            Settings.Standard = std;
            var block = new HBlock(hBlock.Value);
            string idSection = "";
            // When the key is absent, TryGetValue leaves idSection null. IsNullOrEmpty therefore
            // sends both the missing and the empty case to the block-based filter.
            block.Properties.TryGetValue("idSection", out idSection);
            DbCellLayoutFilter dbFilter;
            if (string.IsNullOrEmpty(idSection))
            {
                dbFilter = new DbCellLayoutFilter(block);
            }
            else
            {
                // With an idSection, the filter carries the block's longitude and latitude sizes
                // as ushort values, which go into the HorizontalLength and VerticalLength
                // conditions of the query.
                dbFilter = new DbCellLayoutFilter(idSection)
                {
                    HorizontalLength = (ushort)block.GetLongitudeSize(),
                    VerticalLength = (ushort)block.GetLattitudeSize()
                };
            }
            List<GH_CellLayout> cellLayout = new List<GH_CellLayout>();
            // The side letters are removed, so an L block and an R block of otherwise equal size
            // query the same unsided HblockSize. The side is restored after the query.
            dbFilter.HblockSize = block.Size.Replace("L", string.Empty).Replace("R", string.Empty);
            // The collection name joins the hblock type and the standard. For example, type "T"
            // under standard "S" reads collection "DbCLTS".
            string dbName = "DbCL" + dbFilter.HblockType + Settings.Standard;


            if (useDb)
            {
                if (!cellLayoutDic.ContainsKey(dbFilter.ToString()))
                {
                    var builder = Builders<DbCellLayout>.Filter;
                    FilterDefinition<DbCellLayout> filter = builder.Eq(c => c.HblockType, dbFilter.HblockType)
                                                            & builder.Eq(c => c.HblockSize, dbFilter.HblockSize)
                                                            & builder.Eq(c => c.HorizontalLength, dbFilter.HorizontalLength)
                                                            & builder.Eq(c => c.VerticalLength, dbFilter.VerticalLength);
                    // VerticalMiddle is matched only when the filter has at least one entry, so a
                    // null or empty list leaves that field unconstrained.
                    if(dbFilter.VerticalMiddle != null && dbFilter.VerticalMiddle.Any())
                        filter &= builder.Eq(c => c.VerticalMiddle, dbFilter.VerticalMiddle);
                    var cL = MongoRepository<DbCellLayout, MongoDB.Bson.ObjectId>.Get(filter, dbName).Select(m => new GH_CellLayout(new CellLayout(m))).ToList();
                    if(cL.Any())
                    {                        
                        cellLayoutDic.Add(dbFilter.ToString(), cL);
                        cellLayout = cL;
                    }
                    else
                    {
                        // An empty result aborts the solution with an exception naming the filter,
                        // rather than outputting an empty list.
                        throw new Exception(string.Format("Нет размеров для секции {0}", dbFilter));
                    }
                }
                else
                {
                    cellLayout = cellLayoutDic[dbFilter.ToString()];
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Only cellLayouts from database are supported");
                return;
            }
            // The first L or R in the original block size decides the side. Only R layouts are
            // flipped, but both sides get the letter appended, so a stored size "X" becomes "XL"
            // or "XR".
            var sideMatch = Regex.Match(block.Size, "[LR]");
            if (sideMatch.Success)
            {
                List<GH_CellLayout> output = new List<GH_CellLayout>();
                foreach (var item in cellLayout)
                {
                    // A new CellLayout is built from each cached one before Flip and the
                    // HblockSize change are applied, and the results go into a separate list.
                    var tempValue = new CellLayout(item.Value);
                    if(sideMatch.Value == "R")
                        tempValue.Flip();
                    tempValue.HblockSize = string.Format("{0}{1}", tempValue.HblockSize, sideMatch.Value);
                    output.Add(new GH_CellLayout(tempValue));
                }
                cellLayout = output;
            }
            DA.SetDataList(0, cellLayout);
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
            get { return new Guid("69342f05-523b-4eec-a2f6-790eec011d5f"); }
        }
    }
}
