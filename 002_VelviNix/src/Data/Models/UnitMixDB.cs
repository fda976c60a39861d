/*
 * Stored unit-mix record: a named Kvartirografiya for a standard, with its author, apartment
 * codes, an edit flag and an optional AdvancedParametries. Implementing
 * IStoreableElement<ObjectId> lets MongoRepository address it by Id, and BsonIgnoreExtraElements
 * lets it load stored documents that carry fields it lacks.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson;
using VelviNix.Kvartirografiya;
using VelviNix.Data.MongoDb;

namespace VelviNix.Data.Models
{
    [BsonIgnoreExtraElements]
    public class UnitMixDB : IStoreableElement<ObjectId>
    {
        public UnitMixDB() { }

        public ObjectId Id { get; set; }
        public string Name { get; set; }
        public string Standard { get; set; }
        public Kvartirografiya.Kvartirografiya UnitMix { get; set; }
        public string CreatedBy { get; set; }
        public List<string> AptCodes { get; set; }
        public bool Edit { get; set; }

        public string Message { get; set; }
        public string IdProjectBlocks { get; set; }

        public AdvancedParametries AdvanceParametries { get; set; }

        /// <summary>
        /// Id, AptCodes, Message, IdProjectBlocks and AdvanceParametries are left unset here, and
        /// Edit starts false.
        /// </summary>
        public UnitMixDB(string name, string standardName, VelviNix.Kvartirografiya.Kvartirografiya unMix, string createdBy)
        {
            Name = name;
            Standard = standardName;
            UnitMix = unMix;
            Edit = false;
            CreatedBy = createdBy;
        }


    }
}
