using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace VelviNix.Data
{
    public static class MongoRepositoryClient
    {
        public static readonly IMongoClient Client;

        public static readonly IMongoDatabase DataBase;


        /// <summary>
        /// Runs once per process; every repository shares this one client and database.
        /// </summary>
        static MongoRepositoryClient()
        {
            // Connection details are fixed here, so changing server or credentials needs a
            // rebuild.
            Client = new MongoClient("mongodb://<user>:<password>@mongo.example:27017/?compressors=disabled&gssapiServiceName=mongodb");
            DataBase = Client.GetDatabase("JaldeZaDb");
        }

    }
}
