/*
 * Loads a stored unit mix by its exact name from MongoDB and outputs it together with the block
 * sections of its linked project. When no record has that name, the solve ends with no outputs
 * set. If the record links project blocks, each block section adds its name, a boundary curve from
 * Util.GetCurveFromBlockSection and its properties, so the three lists stay aligned by index. Once
 * a record is found, the unit mix, its percentage and the record itself are output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MongoDB.Driver;
using VelviNix.Data;
using VelviNix.Kvartirografiya;
using Jaldeza.Goo;
using VelviNix.Data.Models;
using VelviNix;

namespace Jaldeza.Kvart
{
    public class GetUnitMixFromName : GH_Component
    {
        public GetUnitMixFromName() : base("GetUnitMixFromName", "UnitMixFromName", "Description", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("UnitMixName", "N", "Название квартирографии", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Ids", "Id", "Id", GH_ParamAccess.list);
            pManager.AddCurveParameter("Boundary", "B", "Контур", GH_ParamAccess.list);
            pManager.AddGenericParameter("Properties", "Pr", "Свойства", GH_ParamAccess.item);
            pManager.AddGenericParameter("Kvartirografiya", "K", "Наиболее подходящая квартирография.",
                GH_ParamAccess.item);
            pManager.AddTextParameter("Percentage", "P", "Процент", GH_ParamAccess.item);
            pManager.AddGenericParameter("UnitMixDB", "UBD", "Квартирография из базы данных", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string inputStr = string.Empty;
            if (!DA.GetData(0, ref inputStr))
                return;


            // The filter matches the name exactly. When several records share it, FirstOrDefault
            // takes the first one the query returns, and null means there was no match.
            UnitMixDB unitMixDb = MongoRepository<UnitMixDB, MongoDB.Bson.ObjectId>.Get(Builders<UnitMixDB>.Filter.Eq(a => a.Name, inputStr)).FirstOrDefault();
            if (unitMixDb == null) { return; }


            List<string> Ids = new List<string>();
            List<Curve> Boundaries = new List<Curve>();
            List<GH_Properties> Properties = new List<GH_Properties>();

            if (unitMixDb.IdProjectBlocks != null)
            {
                // The linked project is fetched by the ObjectId built from the stored id. A
                // missing project, or one without block sections, leaves the three lists empty.
                ProjectBlocks pb = MongoRepository<ProjectBlocks, MongoDB.Bson.ObjectId>.Get(new MongoDB.Bson.ObjectId(unitMixDb.IdProjectBlocks));
                if (pb?.BlockSectionDBs != null)
                    foreach (var blockSectionDB in pb.BlockSectionDBs)
                    {
                        Ids.Add(blockSectionDB.Name);
                        Boundaries.Add(Util.GetCurveFromBlockSection(blockSectionDB));
                        Properties.Add(new GH_Properties(blockSectionDB.Prop));
                    }
            }
           

            // Outputs are addressed by name, so these strings must match the names registered
            // above. When no project blocks are linked, the first three outputs are empty lists.
            DA.SetDataList("Ids", Ids);
            DA.SetDataList("Boundary", Boundaries);
            DA.SetDataList("Properties", Properties);
            DA.SetData("Kvartirografiya", unitMixDb.UnitMix);
            DA.SetDataList("Percentage", unitMixDb.UnitMix.Percentage);
            DA.SetData("UnitMixDB", unitMixDb);

        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("A3E53CB8-9C43-422C-A1E3-1FDCB3CD2E84");
    }
}
