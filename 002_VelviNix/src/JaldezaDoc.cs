/*
 * Holds one shared object that groups four libraries: floor layouts, apartment geometries,
 * apartment containers and cell containers. GetInstance builds it through the private constructor
 * on its first call and returns that same object afterwards.
 */
using VelviNix.Kvartirografiya;

namespace VelviNix
{
    public class JaldezaDoc
    {
        static JaldezaDoc instance;
        public Library<FloorLayout> FloorLayouts { get; set; }
        public Library<AptGeometry> AptGeometries { get; set; }
        public Library<VelviNix.Kvartirografiya.AptContainer> AptContainers { get; set; }
        /// <summary>
        /// Unlike the other three, this library can only be reassigned from inside the class.
        /// </summary>
        public Library<VelviNix.Kvartirografiya.CellsContainer> CellContainers { get; private set; }
        private JaldezaDoc()
        {
            FloorLayouts = Library<FloorLayout>.GetInstance();
            AptGeometries = Library<AptGeometry>.GetInstance();
            AptContainers = Library<VelviNix.Kvartirografiya.AptContainer>.GetInstance();
            CellContainers = Library<VelviNix.Kvartirografiya.CellsContainer>.GetInstance();
        }
        public static JaldezaDoc GetInstance()
        {
            // Creation is lazy: nothing is built until GetInstance is first called.
            if (instance == null)
            {
                instance = new JaldezaDoc();
            }
            return instance;
        }
    }
}
