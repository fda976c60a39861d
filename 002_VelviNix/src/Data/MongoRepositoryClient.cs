/*
 * Holds one MongoDB client and the JaldeZaDb database handle for the process, both set once by the
 * static constructor and read by MongoRepository.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace VelviNix.Data
{
    public static class MongoRepositoryClient
    {
        public static readonly IMongoClient Client;

        public static readonly IMongoDatabase DataBase;


        static MongoRepositoryClient()
        {
            // The setting JALDEZA_MONGO_URL, when present, replaces the built-in connection string.
            Client = new MongoClient(System.Environment.GetEnvironmentVariable("JALDEZA_MONGO_URL") ?? "mongodb://<user>:<password>@mongo.example:27017/?compressors=disabled&gssapiServiceName=mongodb");
            // Every MongoRepository collection lives in this database.
            DataBase = Client.GetDatabase("JaldeZaDb");
        }

    }
}
