/*
 * Describes facade blocks by name, size and file path, and FacadeBlock extends that with placement
 * (location and bottom-left corner) and X/Y scale. Copy constructors let a plain BlockName become
 * a FacadeBlock or let a FacadeBlock be duplicated. None of them copies the FacadeModule
 * collection, so every copy starts with it unset.
 */
using System.Collections.Generic;
using System.Drawing;
using VelviNix.Data.Models;

namespace VelviNix.Facades
{
    /// <summary>
    /// Класс описывает блок фасада: имя, размеры, модули и путь к файлу
    /// </summary>
    public class BlockName
    {
        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ICollection<FacadeModule> FacadeModule { get; set; }
        public string FilePath { get; set; }

        public BlockName()
        {
        }

        public BlockName(string name, double width, double height)
        {
            Name = name;
            Width = width;
            Height = height;
            // Only this constructor sets FilePath to an empty string; the parameterless one leaves
            // it null.
            FilePath = string.Empty;
        }

        public BlockName(BlockName other)
        {
            Name = other.Name;
            Width = other.Width;
            Height = other.Height;
            FilePath = other.FilePath;
        }
    }

    public class FacadeBlock : BlockName
    {
        public PointF Location { get; set; }
        public Point BottomLeftCorner { get; set; }
        public double XScale { get; set; }
        public double YScale { get; set; }

        public FacadeBlock()
        {
        }


        public FacadeBlock(FacadeBlock other)
        {
            // A null source gives a block with all default values instead of an exception.
            if (other == null)
            {
                return;
            }

            Name = other.Name;
            Width = other.Width;
            Height = other.Height;
            Location = other.Location;
            BottomLeftCorner = other.BottomLeftCorner;
            XScale = other.XScale;
            YScale = other.YScale;
            FilePath = other.FilePath;
        }

        /// <summary>
        /// Carries over only the BlockName fields, so Location, BottomLeftCorner and both scales
        /// keep their defaults; for example, XScale and YScale stay 0.
        /// </summary>
        public FacadeBlock(BlockName blockName)
        {
            if (blockName == null)
            {
                return;
            }

            Name = blockName.Name;
            Width = blockName.Width;
            Height = blockName.Height;
            FilePath = blockName.FilePath;
        }
    }
}
