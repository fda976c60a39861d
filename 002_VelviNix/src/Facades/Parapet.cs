using System.Collections.Generic;

namespace VelviNix.Facades
{
    /// <summary>
    /// Maps a top-floor block name to the parapet block placed above it; FacadeLayout compares
    /// BottomModuleName with block names, and copying a null Parapet leaves both names null.
    /// </summary>
    public class Parapet
    {
        public Parapet() { }

        public Parapet(Parapet other)
        {
            if (other != null)
            {
                BottomModuleName = other.BottomModuleName;
                ParapetModulName = other.ParapetModulName;
            }

        }

        public string BottomModuleName { get; set; }

        public string ParapetModulName { get; set; }

        public ICollection<FacadePattern> FacadePatterns { get; set; }
    }
}
