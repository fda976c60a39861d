/*
 * Text fields of a drawing stamp: header data (contract code, project, stage, designer, drawing
 * and page names, serial number) and the names for the signature rows. The constructor gives every
 * string field a default text and sets SerialNumber to 0, so a stamp can be filled before any
 * configuration is loaded.
 */
namespace VelviNix.SheetConfigurator
{
    public class StampElements
    {
        //Шапка
        public string ContractCode { get; set; }
        public string ProjectName { get; set; }
        public string Stage { get; set; }
        public string Designer { get; set; }
        public string DrawingName { get; set; }
        public string PageName { get; set; }
        public int SerialNumber { get; set; }

        //Подписи
        public string Razrabotal { get; set; }
        public string Proveril { get; set; }
        public string ChiefArchitect { get; set; }
        public string Normokontrol { get; set; }
        public string GIP { get; set; }

        public StampElements()
        {
            ContractCode = "contract_code - АР";
            ProjectName = "nameless_project";
            Stage = "ЭП";
            Designer = "Sample Design Bureau";
            DrawingName = "some_scheme";
            PageName = "some_page";
            SerialNumber = 0;
            Razrabotal = "Alex Example";
            Proveril = "Sam Sample";
            ChiefArchitect = "Sam Sample";
            Normokontrol = "Sam Sample";
            GIP = "Sam Sample";
        }
    }
}
