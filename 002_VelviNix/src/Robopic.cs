/*
 * Holds the settings for placing an image: file path, plane, width and height, plus flags for mesh
 * output, self-illumination and embedding. The copy constructor copies each property. Every
 * property is a string, a struct or a plain value, so the copy shares nothing mutable with its
 * source.
 */
using Newtonsoft.Json.Converters;
using Rhino.Geometry;
using Rhino.FileIO;
using Rhino.Render;  
using Rhino.Runtime;

namespace VelviNix
{
    public class Robopic
    {
        public string PicPath { get; set; }
        public Plane Plane { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool AsMesh { get; set; }
        public bool IsSelfIllum { get; set; }
        public bool IsEmbeded { get; set; }

        public Robopic()
        {
        }

        public Robopic(Robopic robopic)
        {
            // A null source leaves every property at its default value, giving an empty Robopic
            // instead of throwing.
            if (robopic == null) return;
            PicPath = robopic.PicPath;
            Plane = robopic.Plane;
            Width = robopic.Width;
            Height = robopic.Height;
            AsMesh = robopic.AsMesh;
            IsSelfIllum = robopic.IsSelfIllum;
            IsEmbeded = robopic.IsEmbeded;
        }

        /// <summary>
        /// The arguments are stored exactly as given. Width and height are not checked for sign or
        /// size.
        /// </summary>
        public Robopic(string picPath, Plane plane, double width, double height, bool asMesh, bool isSelfIllum, bool isEmbeded)
        {
            PicPath = picPath;
            Plane = plane;
            Width = width;
            Height = height;
            AsMesh = asMesh;
            IsSelfIllum = isSelfIllum;
            IsEmbeded = isEmbeded;
        }

    }

}
