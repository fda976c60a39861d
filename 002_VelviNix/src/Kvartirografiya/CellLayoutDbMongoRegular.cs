/*
 * Adds no members to CellLayoutDbMongo; both constructors only forward to the base class.
 */
using MongoDB.Bson;

namespace VelviNix.Kvartirografiya
{
    public class CellLayoutDbMongoRegular : CellLayoutDbMongo
    {
        public CellLayoutDbMongoRegular()
        {

        }
        public CellLayoutDbMongoRegular(CellLayoutDb cellLayout) : base(cellLayout)
        {

        }

    }
}
