/*
 * Display style for one drawing element, in four groups: fill, boundary, lines and text. Each
 * group has its own Show flag and System.Drawing colours. The constructor turns all four groups
 * on, with a solid Gainsboro fill at pattern scale 1, a Gray boundary of weight 0.3, DarkGray
 * lines and DimGray text.
 */
using System.Drawing;
namespace VelviNix.SheetConfigurator
{
    public class DrawingElement
    {
        #region Свойства

        public string Id { get; set; }
        //Заливка
        public bool ShowFill { get; set; }
        public string FillPatternName { get; set; }
        public Color FillColor { get; set; }
        public double PatternRotationDeg { get; set; }
        public double PatternScale { get; set; }
        //Граница
        public bool ShowBoundary { get; set; }
        public Color BoundaryColor { get; set; }
        public double BoundaryWeight { get; set; }
        //Линии
        public bool ShowLines { get; set; }
        public Color LinesColor { get; set; }
        public double LinesWeight { get; set; }
        //Текст
        public bool ShowText { get; set; }
        public Color TextColor { get; set; }

        #endregion


        public DrawingElement()
        {
            //Значения по умолчанию
            ShowFill = true;
            FillPatternName = "Solid";
            FillColor = Color.Gainsboro;
            // Not set here, so these keep their type defaults: Id is null, PatternRotationDeg is 0
            // and LinesWeight is 0.
            PatternScale = 1;
            
            ShowBoundary = true;
            BoundaryColor = Color.Gray;
            BoundaryWeight = 0.3;
            
            ShowLines = true;
            LinesColor = Color.DarkGray;
            
            ShowText = true;
            TextColor = Color.DimGray;
        }
    }
}
