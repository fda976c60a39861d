/*
 * Adds no members to CellLayoutDbMongo; both constructors only forward to the base class.
 */
using MongoDB.Bson;

namespace VelviNix.Kvartirografiya
{
    public class CellLayoutDbMongoCorner : CellLayoutDbMongo
    {
        public CellLayoutDbMongoCorner()
        {

        }
        public CellLayoutDbMongoCorner(CellLayoutDb cellLayout) : base(cellLayout)
        {

        }

    }
}
