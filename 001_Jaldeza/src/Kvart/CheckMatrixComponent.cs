/*
 * Checks a set of level codes against a required unit mix by handing both to CheckMatrix, and
 * returns two of its values as text. SolveInstance converts each goo level code into a LevelCode
 * and stops silently when no codes or no requirement arrive. Otherwise it sets the first output
 * from cm.Result and the second from cm.CountGoodVar.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using Jaldeza.Goo;
using VelviNix.Kvartirografiya;

namespace Jaldeza.Kvart
{
    public class CheckMatrixComponent : GH_Component
    {
        public CheckMatrixComponent() : base("CheckMatrix", "Nickname", "Description", "Jaldeza-new", "Kvartirografiya")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Level Code", "LC", "Список кодов квартирографии с размерами", GH_ParamAccess.list);
            pManager.AddGenericParameter("reqKvartirografia", "K", "Квартирография из таблицы", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Procentage", "P", "Процент подходящих уровней", GH_ParamAccess.item);
            pManager.AddTextParameter("BrokeFlat", "BF", "Непрошедшая квартира", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<GH_LevelCode> lcode = new List<GH_LevelCode>();
            // The return value is not checked. A missing input leaves the list empty, and the Any
            // test below then ends the solve without output.
            DA.GetDataList(0, lcode);

            if (!lcode.Any())
                return;

            Kvartirografiya reqKvartirografia = new Kvartirografiya();
            if (!DA.GetData(1, ref reqKvartirografia))
                return;


            // The unwrapped level codes and the requirement both go to the CheckMatrix
            // constructor, and the outputs read only its Result and CountGoodVar.
            CheckMatrix cm = new CheckMatrix(lcode.Select(l => new LevelCode(l.Value)).ToList(), reqKvartirografia);


            DA.SetData(0, cm.Result.ToString());
            DA.SetData(1, cm.CountGoodVar.ToString());
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("7E791D36-EA8A-491C-B58B-5F45347851B8");
    }
}
