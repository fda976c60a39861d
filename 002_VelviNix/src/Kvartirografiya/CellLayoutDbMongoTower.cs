/*
 * Adds no members to CellLayoutDbMongo; both constructors only forward to the base.
 */
using MongoDB.Bson;

namespace VelviNix.Kvartirografiya
{
    public class CellLayoutDbMongoTower : CellLayoutDbMongo
    {
        public CellLayoutDbMongoTower()
        {

        }
        public CellLayoutDbMongoTower(CellLayoutDb cellLayout) : base(cellLayout)
        {

        }

    }
}
