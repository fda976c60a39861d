/*
 * Flattens an AptContainer into a string-keyed storable record. Step lists, the apartment location
 * and the module codes are turned into plain text, so the container can be saved as simple fields.
 */
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya
{
    public class AptContainerDb : IStoreableElement<string>
    {
        /// <summary>
        /// Для корректного дессериализатора MongoDB
        /// </summary>
        public string Id { get; set; }
        public int RoomCount { get; set; }
        public string AptLocationCode { get; set; }
        public bool Euro { get; set; }
        public string Class { get; set; }
        public double Area { get; set; }
        public string HorisontalStepsString { get; set; }
        public string VerticalStepsString { get; set; }
        public string ModuleCodeString { get; set; }
        public int LayoutType { get; set; }
        public string RevitFileName { get; set; }
        public int TopSteps { get; set; }
        public int BottomSteps { get; set; }


        public AptContainerDb()
        {
        }
        /// <summary>
        /// Step sequences are joined with commas, so steps 3, 4 and 3 become "3,4,3". Module codes
        /// come from CellsContainer.GetModuleCodeString. TopSteps and BottomSteps are not set here
        /// and stay 0.
        /// </summary>
        public AptContainerDb(AptContainer aptContainer)
        {
            Id = aptContainer.Id;
            RoomCount = aptContainer.RoomCount;
            AptLocationCode = aptContainer.CellsContainer.ApartmentLocation.ToString();
            Euro = aptContainer.Euro;
            Class = aptContainer.Class;
            Area = aptContainer.Area;
            HorisontalStepsString = string.Join(",", aptContainer.HorizontalSteps);
            VerticalStepsString = string.Join(",", aptContainer.VerticalSteps);
            ModuleCodeString = aptContainer.CellsContainer.GetModuleCodeString();
            LayoutType = aptContainer.LayoutType;
            RevitFileName = aptContainer.RevitFileName;
        }
    }


}
