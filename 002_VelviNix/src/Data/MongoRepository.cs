/*
 * Static MongoDB access for any type that exposes an Id. Each closed generic type, such as
 * MongoRepository<UnitMixDB, ObjectId>, gets its own static fields, so the collection is cached
 * per T and named after T's class name, here "UnitMixDB". The database handle comes from
 * MongoRepositoryClient, whose static constructor runs on first use. Overloads that take a
 * collection name bypass the cache and open that collection on each call.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using VelviNix.Data.MongoDb;

namespace VelviNix.Data
{
    public static class MongoRepository<T, TId> where T : IStoreableElement<TId>
    {
        /// <summary>
        /// Opened on first access and reused afterwards; the name is the simple class name without
        /// its namespace.
        /// </summary>
        private static IMongoCollection<T> Collection => _collection ??
                                                         (_collection = DataBase.GetCollection<T>(
                                                             typeof(T).Name));

        private static IMongoCollection<T> _collection { get; set; } = null;

        private static IMongoDatabase DataBase { get; } = MongoRepositoryClient.DataBase;

        public static void Create(T element)
        {
            Collection.InsertOne(element);
        }

        public static void CreateMany(List<T> elements)
        {
            Collection.InsertMany(elements);
        }

        public static void CreateMany(List<T> elements, string collectionName)
        {
            // Null or empty names are rejected before any database call.
            if (string.IsNullOrEmpty(collectionName))
                throw new ArgumentException($"\"{nameof(collectionName)}\" не может быть неопределенным или пустым.", nameof(collectionName));

            var collection = DataBase.GetCollection<T>(collectionName);
            collection.InsertMany(elements);

        }


        public static bool Delete(T element)
        {
            // Matches on Id alone; returns true only when exactly one document was removed, so an
            // unknown Id gives false.
            return Collection.DeleteOne(Builders<T>.Filter.Eq(c => c.Id, element.Id)).DeletedCount == 1;
        }

        public static long DeleteMany()
        {
            // An empty BsonDocument filter matches every document, so this clears the whole
            // collection.
            FilterDefinition<T> filter = new BsonDocument();

            return Collection.DeleteMany(filter).DeletedCount;
        }


        public static long DeleteMany(FilterDefinition<T> filter)
        {
            return Collection.DeleteMany(filter).DeletedCount;
        }


        public static T Get(TId objectId)
        {
            FilterDefinition<T> filter = Builders<T>.Filter.Eq(c => c.Id, objectId);
            // Queries twice, once for Any and once for First; no match returns default(T), which
            // is null for reference types.
            if (Collection.Find(filter).Any())
                return Collection.Find(filter).First();
            else
                return default(T);
        }

        public static List<T> Get(FilterDefinition<T> filter)
        {
            return GetElementsFromCollection(filter, Collection);
        }


        public static List<T> Get(FilterDefinition<T> filter, string collectionName)
        {
            if (string.IsNullOrEmpty(collectionName))
                throw new ArgumentException($"\"{nameof(collectionName)}\" не может быть неопределенным или пустым.", nameof(collectionName));

            IMongoCollection<T> collection = DataBase.GetCollection<T>(collectionName);

            return GetElementsFromCollection(filter, collection);
        }

        private static List<T> GetElementsFromCollection(FilterDefinition<T> filter, IMongoCollection<T> collection)
        {

            var findDatas = collection.Find(filter);

            // No matches yields a new empty list, never null.
            if (findDatas.Any())
            {

                return findDatas.ToList();
            }
            else
            {

                return new List<T>();
            }

        }

        public static List<T> GetAsync(FilterDefinition<T> filter)
        {
            // Unlike Get(filter), this returns null when nothing matches, and it runs
            // synchronously.
            if (Collection.Find(filter).Any().Equals(true))
                return Collection.Find(filter).ToList();
            else
                return null;
        }


        public static List<T> Get()
        {
            return Collection.Find(_ => true).ToList();
        }


        public static List<T> Get(string collectionName)
        {
            IMongoCollection<T> collection = DataBase.GetCollection<T>(collectionName);

            return collection.Find(_ => true).ToList();
        }

        public static bool Update(T element)
        {
            UpdateDefinition<T> updateDefinition = null;
            // Reads the runtime type's public properties, so every one except Id is overwritten,
            // null values included.
            foreach (var property in new List<System.Reflection.PropertyInfo>(element.GetType().GetProperties()))
            {
                if (property.Name != "Id")
                {
                    var value = property.GetValue(element);
                    if (updateDefinition == null)
                    {
                        updateDefinition = Builders<T>.Update.Set(property.Name, value);
                    }
                    else
                    {
                        updateDefinition = updateDefinition.Set(property.Name, value);
                    }
                }
            }

            // False when the type has no property besides Id, or when ModifiedCount is not 1,
            // which includes a matched document whose stored values already equal the new ones.
            return updateDefinition != null &&
                   Collection.UpdateOne(Builders<T>.Filter.Eq(c => c.Id, element.Id), updateDefinition).ModifiedCount == 1;
        }
    }
}
