/*
 * MongoDB-storable copy of an AptContainerArea record with an ObjectId key; the location code is
 * carried over as SimpleAptCode.
 */
using MongoDB.Bson;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya
{
    public class AptContainerAreaMongo : IStoreableElement<ObjectId>
    {
        public string SimpleAptCode { get; set; }
        public double MaxArea { get; set; }
        public double MinArea { get; set; }
        public double K { get; set; }
        public string DefaultModuleCode { get; set; }
        public ObjectId Id { get; set; }

        /// <summary>
        /// Copies only the code, both areas and K; Id and DefaultModuleCode keep their default
        /// values.
        /// </summary>
        public AptContainerAreaMongo(AptContainerArea aptArea)
        {
            SimpleAptCode = aptArea.AptLocationCode;
            MaxArea = aptArea.MaxArea;
            MinArea = aptArea.MinArea;
            K = aptArea.K;
        }
    }
}
