/*
 * Lists the unit mixes stored for one standard and fetches that standard's own record.
 * SolveInstance reads the standard name and queries every UnitMixDB whose Standard field equals
 * it. It formats each result as its name, a hyphen and the text of its unit mix, then looks up the
 * first Standard document with the same name.
 */
using Grasshopper.Kernel;
using VelviNix.Data.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MongoDB.Driver;
using VelviNix.Data;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Kvart
{
    public class GetUnitMixNamesFromDB : GH_Component
    {
        public GetUnitMixNamesFromDB() : base("GetUnitMixesFromDB", "UnitMixDB", "Description", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Standart", "S", "Стандарт", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("ProjectNames", "N", "Названия проектов", GH_ParamAccess.list);
            pManager.AddGenericParameter("StandardDB", "S", "Стандарт из базы данных", GH_ParamAccess.list);
            
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> projectNames = new List<string>();
            string standard = string.Empty;
            if (!DA.GetData(0, ref standard))  return;
            // The filter compares the standard text exactly. With no match, projectNames becomes
            // an empty list rather than staying unset.
            projectNames = MongoRepository<UnitMixDB, MongoDB.Bson.ObjectId>.Get(Builders<UnitMixDB>.Filter.Eq(a => a.Standard, standard)).Select(p => p.Name+"-"+p.UnitMix.ToString()).ToList();
            
            
            // FirstOrDefault leaves standartDB null when no standard has this name, and that null
            // is what the second output receives.
            var standartDB = MongoRepository<VelviNix.Kvartirografiya.Standard, MongoDB.Bson.ObjectId>.Get(Builders<VelviNix.Kvartirografiya.Standard>.Filter.Eq(a=>a.Name, standard)).FirstOrDefault();
            
            DA.SetDataList(0, projectNames);
            DA.SetData(1, standartDB);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("CA318290-9F23-4A7F-9C0E-2917EB581745");
    }
}
