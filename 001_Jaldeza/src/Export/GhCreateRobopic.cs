/*
 * Collects a picture path, a placement plane, a width, a height and three boolean flags, and packs
 * them into a VelviNix Robopic emitted through Goo.GH_Robopic. The path and plane are checked
 * first, and a missing or empty path or an invalid plane stops the solve with an error and no
 * output. The other five inputs are read without checks and passed to the Robopic constructor in
 * input order, so the indexes used in SolveInstance must stay in step with RegisterInputParams.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using VelviNix;

namespace Jaldeza.Export
{
    public class GhCreateRobopic : GH_Component
    {
        public GhCreateRobopic()
          : base("Create Robopic", "CrePic",
              "Создает изображения",
              "Jaldeza-new", "Export")
        { }

        /// <summary>
        /// Регистрирует все входные параметры.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Pic Path", "PP", "Picture path", GH_ParamAccess.item);
            // This is input 1. It has a WorldXY default but, unlike inputs 2 to 6, is not marked
            // optional.
            pManager.AddPlaneParameter("Plane", "Pl", "Plane. Bottom left corner of picture will be at plane's origin.", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Width", "W", "Width of picture. If 0.0, the width of the picture frame is the width of the image if height is also 0.0 or calculated from the height and aspect ratio of the image if height is not 0.0.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Height", "H", "Height of picture. If 0.0, the height of the picture frame is the height of the image if width is also 0.0 or calculated from the width and aspect ratio of the image if width is not 0.0.", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("As Mesh", "M", "If true, the function will make a MeshObject rather than a surface", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Self Illum", "S", "Self Illuminated. If true, the image mapped to the picture frame plane always displays at full intensity and is not affected by light or shadow.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Embeded", "E", "If true, the funtion adds the the image to the bitmaptable of the document to which the PictureFrame will be added", GH_ParamAccess.item, false);

            // Необязательные параметры
            for (int i = 2; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        /// <summary>
        /// Регистрирует все выходные параметры.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Picture", "P", "Picture", GH_ParamAccess.item);
        }

        /// <summary>
        /// Основной метод компонента. Сюда помещается вся логика.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string picPath = string.Empty;
            Plane plane = Plane.Unset;
            double picWidth = 0;
            double picHeight = 0;
            bool isMesh = false;
            bool isSelfIllum = false;
            bool embeded = false;

            // Only a missing or empty string is rejected here; whether the path points to an
            // existing file is not checked in this method.
            if (!DA.GetData(0, ref picPath) || string.IsNullOrEmpty(picPath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Picture path is null or empty");
                return;
            }

            // A plane that is read but is not valid is rejected the same way as a missing one.
            // Short-circuiting means IsValid is only tested after a successful read.
            if (!DA.GetData(1, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid plane");
                return;
            }

            // Return values are ignored here. If a read fails, the local keeps its initialiser, so
            // width and height fall back to 0.0 and all three flags to false. This includes Self
            // Illum, even though its input default is true.
            DA.GetData(2, ref picWidth);
            DA.GetData(3, ref picHeight);
            DA.GetData(4, ref isMesh);
            DA.GetData(5, ref isSelfIllum);
            DA.GetData(6, ref embeded);

            // The argument order mirrors input indexes 0 to 6. Several arguments share the type
            // double or bool, so reordering inputs without updating this call would swap values
            // without any compile error.
            Robopic picture = new Robopic(picPath, plane, picWidth, picHeight, isMesh, isSelfIllum, embeded);
            DA.SetData(0, new Goo.GH_Robopic(picture));
        }

        /// <summary>
        /// Иконка компонента.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Уникальный код компонента.
        /// </summary>
        public override Guid ComponentGuid => new Guid("b3cc09e3-2044-4847-8366-26eebcd16f63");
    }
}
