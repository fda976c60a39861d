using System;
using System.Collections.Generic;
using MongoDB.Bson;
using VelviNix.Data;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    /// <summary>
    /// One in-process MongoServer for the whole run: JALDEZA_MONGO_URL must point at it before
    /// MongoRepositoryClient's static client is first built. Test classes that touch MongoDB put
    /// [Collection(MongoFixture.Name)] on themselves.
    /// </summary>
    [CollectionDefinition(MongoFixture.Name)]
    public class MongoCollection : ICollectionFixture<MongoFixture> { }

    public class MongoFixture : IDisposable
    {
        public const string Name = "Mongo";

        /// <summary>
        /// Stored once before any test runs, because DefaultModuleCodeBase caches what it first
        /// reads for the whole process.
        /// </summary>
        public static readonly List<AptContainerAreaMongo> AptAreas = new List<AptContainerAreaMongo>
        {
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "CL_1101", MinArea = 30, MaxArea = 45, K = 1.2 }) { DefaultModuleCode = "BL,BL" },
            // a Regular_4 floor (KvartDbTests): CL and its mirror CR, and a two-step LLU
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "CL_1102", MinArea = 30, MaxArea = 50, K = 0.9 }) { DefaultModuleCode = "BL,BL" },
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "LLU_0200", MinArea = 0, MaxArea = 0, K = 0.5 }) { DefaultModuleCode = "TL,TL" },
            // a Regular_3 floor (KvartTests): one-step CL (and CR), MD below the corridor, MU and LLU above
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "CL_0001", MinArea = 36, MaxArea = 42, K = 2 }) { DefaultModuleCode = "BL" },
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "MD_0001", MinArea = 30, MaxArea = 34, K = 1.5 }) { DefaultModuleCode = "BR" },
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "MU_0100", MinArea = 50, MaxArea = 58, K = 2.5 }) { DefaultModuleCode = "TR" },
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "LLU_0100", MinArea = 0, MaxArea = 0, K = 1 }) { DefaultModuleCode = "TR" },
            // an L-shaped end flat whose default cells have a hole (KvartDbTests)
            new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = "BL_2002", MinArea = 50, MaxArea = 60, K = 1 }) { DefaultModuleCode = "BL,BL,BL,0" },
        };

        readonly MongoServer.Server _server = MongoServer.Server.Start(0);

        public MongoFixture()
        {
            Environment.SetEnvironmentVariable("JALDEZA_MONGO_URL", $"mongodb://127.0.0.1:{_server.Port}");
            MongoRepository<AptContainerAreaMongo, ObjectId>.CreateMany(AptAreas);
        }

        public void Dispose() => _server.Stop();
    }
}
