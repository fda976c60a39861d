/*
 * Class with no members beyond its empty constructor; UnitMixDB stores an instance in
 * AdvanceParametries.
 */
using MongoDB.Bson;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VelviNix.Data.MongoDb;
using VelviNix.Kvartirografiya;

namespace VelviNix.Data.Models
{
    public class AdvancedParametries
    { 

        public AdvancedParametries()
        {
        }
    }
}
