/*
 * MongoDB-storable record of a minimum and maximum area for an apartment code, standard and HBlock
 * type.
 */
using MongoDB.Bson;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya
{
    public class AreaRange: IStoreableElement<ObjectId>
    {
        public ObjectId Id { get; set; }
        public string AptCode { get; set; }
        public string Standard { get; set; }
        public string HBlockType { get; set; }
        public double MinArea { get; set; }
        public double MaxArea { get; set; }
    }
}
