/*
 * Adds no members to CellLayoutDbMongo; both constructors only forward to the base class.
 */
using MongoDB.Bson;

namespace VelviNix.Kvartirografiya
{
    public class CellLayoutDbMongoCorner10 : CellLayoutDbMongo
    {
        public CellLayoutDbMongoCorner10()
        {

        }
        public CellLayoutDbMongoCorner10(CellLayoutDb cellLayout) : base(cellLayout)
        {

        }

    }
}
