/*
 * MongoDB-storable form of CellLayoutDb with an ObjectId key, holding the same step strings,
 * lengths, HBlock type and size.
 */
using MongoDB.Bson;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya
{
    public class CellLayoutDbMongo : IStoreableElement<ObjectId>
    {
        public string HorizontalSteps { get; set; }
        public string VerticalSteps { get; set; }
        public double HorizontalLength { get; set; }
        public double VerticalLength { get; set; }
        public string HblockType { get; set; }
        public string HblockSize { get; set; }
        public ObjectId Id { get; set; }

        public CellLayoutDbMongo()
        { }

        /// <summary>
        /// Copies every field from the CellLayoutDb as is; Id keeps its default value.
        /// </summary>
        public CellLayoutDbMongo(CellLayoutDb cellLayout)
        {
            HorizontalSteps = cellLayout.HorizontalSteps;
            VerticalSteps = cellLayout.VerticalSteps;
            HorizontalLength = cellLayout.HorizontalLength;
            VerticalLength = cellLayout.VerticalLength;
            HblockType = cellLayout.HblockType;
            HblockSize = cellLayout.HblockSize;
        }
    }
}
