/*
 * Sheet settings: stamp fields, lists of scales and sheet formats, and drawing element styles.
 * Only StampElements is created by the constructor; the lists stay null.
 */
using System.Collections.Generic;
namespace VelviNix.SheetConfigurator
{
    public class SheetConfiguration
    {
        public StampElements StampElements { get; set; }
        public List<int> Scale { get; set; }
        public List<string> SheetFormat { get; set; }
        public List<DrawingElement> DrawingElements { get; set; }

        public SheetConfiguration()
        {
            StampElements = new StampElements();
        }
    }
}
