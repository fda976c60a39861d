/*
 * Stored project record that links a standard name, a Kvartirografiya unit mix and a list of block
 * sections. It implements IStoreableElement<ObjectId> so MongoRepository can address it by Id, and
 * unknown stored fields are skipped on load.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using VelviNix.Data.MongoDb;
using VelviNix.Data.Models;

using System.Collections.Generic;
using VelviNix.Kvartirografiya;

namespace VelviNix.Data.Models
{
    [BsonIgnoreExtraElements]
    public class ProjectBlocks : IStoreableElement<ObjectId>
    {
        public ObjectId Id { get; set; }

        public string Standard { get; set; }

        public Kvartirografiya.Kvartirografiya UnitMix { get; set; }

        public List<BlockSectionDB> BlockSectionDBs { get; set; }

        public ProjectBlocks() { }

        /// <summary>
        /// Copies Id, Standard and the UnitMix reference, so both objects share one
        /// Kvartirografiya; BlockSectionDBs is not copied and stays null.
        /// </summary>
        public ProjectBlocks(ProjectBlocks projKvart)
        {
            this.Id = projKvart.Id;
            this.Standard = projKvart.Standard;
            this.UnitMix = projKvart.UnitMix;
        }

        public ProjectBlocks(Kvartirografiya.Kvartirografiya kvart, bool check , string standartName) 
        {
            UnitMix = kvart;
            Standard = standartName;
        }
    }
}
