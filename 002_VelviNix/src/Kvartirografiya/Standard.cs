/*
 * A named standard stored through the MongoDB repository with an ObjectId key, grouping apartment
 * codes, block step descriptions, a filter and LLU configurations.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya {
    public class Standard : IStoreableElement<ObjectId> {
        public ObjectId Id { get; set; }
        public string Name { get; set; }
        public List<string> AptCodes { get; set; }
        public List<HBlockStepsDescription> HBlockStepsDescription { get; set; }
        public Filter Filter { get; set; }
        public List<LLUConfiguration> LLUConfigurations { get; set; }
    }
}
