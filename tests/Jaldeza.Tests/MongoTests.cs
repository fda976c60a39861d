/*
 * Runs the static MongoRepository API for DbCellLayout against the in-process server that
 * MongoFixture starts, and checks LevelCode's lookup of the AptContainerAreaMongo documents the
 * fixture stores. Tests share the default DbCellLayout collection and run one at a time in the
 * Mongo collection, so those that count documents empty it first. One test writes to a separately
 * named collection instead. Layout builds documents that differ only in VerticalMiddle, and
 * SizeFilter matches the fixed fields together with one exact VerticalMiddle array.
 */
using System;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using VelviNix.Data;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    [Collection(MongoFixture.Name)]
    public class MongoTests
    {
        static DbCellLayout Layout(params ushort[] verticalMiddle) => new DbCellLayout
        {
            HblockType = "Regular", HblockSize = "12", HorizontalLength = 42000, VerticalLength = 18000, VerticalMiddle = verticalMiddle
        };

        /// <summary>
        /// Every field is matched by equality and the parts are joined with &amp;, so all must
        /// hold; the ushort casts keep each value the same type as its property.
        /// </summary>
        static FilterDefinition<DbCellLayout> SizeFilter(ushort[] verticalMiddle)
        {
            var builder = new FilterDefinitionBuilder<DbCellLayout>();
            var filter = builder.Eq(c => c.HblockType, "Regular") & builder.Eq(c => c.HblockSize, "12")
                & builder.Eq(c => c.HorizontalLength, (ushort)42000) & builder.Eq(c => c.VerticalLength, (ushort)18000);
            // Equality on an array field matches only the whole array in order, so { 2100 } does
            // not find [6000, 2100], as the named-collection test checks.
            filter &= builder.Eq(c => c.VerticalMiddle, verticalMiddle);
            return filter;
        }

        [Fact]
        public void Create_CreateMany_and_Get_read_back_what_was_stored()
        {
            // Other tests leave documents in the default collection, so the count of 151 below
            // holds only after this clear.
            MongoRepository<DbCellLayout, ObjectId>.DeleteMany();
            var one = Layout(6000, 2100, 6000);
            MongoRepository<DbCellLayout, ObjectId>.Create(one);
            MongoRepository<DbCellLayout, ObjectId>.CreateMany(Enumerable.Range(0, 150).Select(i => Layout((ushort)i)).ToList());

            // Create fills in one.Id on the object passed to it, which is what lets it be read
            // back; a freshly generated id finds nothing and gives null.
            Assert.Equal(new ushort[] { 6000, 2100, 6000 }, MongoRepository<DbCellLayout, ObjectId>.Get(one.Id).VerticalMiddle);
            Assert.Null(MongoRepository<DbCellLayout, ObjectId>.Get(ObjectId.GenerateNewId()));
            Assert.Equal(151, MongoRepository<DbCellLayout, ObjectId>.Get().Count); // more than one batch
            // Of the 150 layouts only the one built from i = 149 has VerticalMiddle [149].
            Assert.Single(MongoRepository<DbCellLayout, ObjectId>.Get(SizeFilter(new ushort[] { 149 })));
        }

        [Fact]
        public void Named_collection_matches_several_fields_and_the_whole_array()
        {
            // Of these three arrays only [6000, 2100] equals the filter's array, so Single below
            // finds exactly one document.
            MongoRepository<DbCellLayout, ObjectId>.CreateMany(new[] { Layout(6000, 2100, 6000), Layout(6000, 2100), Layout(6000, 2100, 6000, 100) }.ToList(), "DbCLRegularMongoTests");

            var found = MongoRepository<DbCellLayout, ObjectId>.Get(SizeFilter(new ushort[] { 6000, 2100 }), "DbCLRegularMongoTests");

            Assert.Equal(new ushort[] { 6000, 2100 }, found.Single().VerticalMiddle);
            Assert.Empty(MongoRepository<DbCellLayout, ObjectId>.Get(SizeFilter(new ushort[] { 2100 }), "DbCLRegularMongoTests"));
            // An empty collection name on Get, and a null one on CreateMany, are both refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => MongoRepository<DbCellLayout, ObjectId>.Get(SizeFilter(new ushort[0]), ""));
            Assert.Throws<ArgumentException>(() => MongoRepository<DbCellLayout, ObjectId>.CreateMany(found, null));
        }

        [Fact]
        public void Update_stores_the_properties_and_reports_false_when_nothing_changed()
        {
            var layout = Layout(6000);
            MongoRepository<DbCellLayout, ObjectId>.Create(layout);
            layout.HblockSize = "14";

            Assert.True(MongoRepository<DbCellLayout, ObjectId>.Update(layout));
            // The stored document already holds HblockSize 14, so the second call changes nothing
            // and reports false.
            Assert.False(MongoRepository<DbCellLayout, ObjectId>.Update(layout));
            Assert.Equal("14", MongoRepository<DbCellLayout, ObjectId>.Get(layout.Id).HblockSize);
        }

        [Fact]
        public void Delete_removes_one_and_DeleteMany_removes_by_filter_or_all()
        {
            MongoRepository<DbCellLayout, ObjectId>.DeleteMany();
            var layouts = new[] { Layout(1), Layout(2), Layout(2), Layout(3) }.ToList();
            MongoRepository<DbCellLayout, ObjectId>.CreateMany(layouts);

            // Delete relies on the Id that CreateMany set on layouts[0]; once that document is
            // gone, a second Delete finds nothing and returns false.
            Assert.True(MongoRepository<DbCellLayout, ObjectId>.Delete(layouts[0]));
            Assert.False(MongoRepository<DbCellLayout, ObjectId>.Delete(layouts[0]));
            // Two layouts were built from [2], so the filtered delete counts 2; the unfiltered one
            // then removes the last document, Layout(3), and returns 1.
            Assert.Equal(2, MongoRepository<DbCellLayout, ObjectId>.DeleteMany(SizeFilter(new ushort[] { 2 })));
            Assert.Equal(1, MongoRepository<DbCellLayout, ObjectId>.DeleteMany());
            Assert.Empty(MongoRepository<DbCellLayout, ObjectId>.Get());
        }

        [Fact]
        public void LevelCode_takes_module_code_and_area_ratio_from_stored_AptContainerAreaMongo()
        {
            // CL_1101 is stored with module code BL,BL and K 1.2, so the left container should
            // have 2 cells and an area ratio of 1.2.
            var stored = MongoFixture.AptAreas.Single(a => a.SimpleAptCode == "CL_1101");

            var level = new LevelCode("Regular_12:CL_1101,CR_0111");

            var left = level.PlacedAptContainers[0].AptContainer.CellsContainer;
            var right = level.PlacedAptContainers[1].AptContainer.CellsContainer; // mirrored, read from the same document
            Assert.Equal(stored.DefaultModuleCode.Split(',').Length, left.Cells.Count);
            Assert.Equal(stored.K, left.AreaRatio);
            Assert.Equal(stored.K, right.AreaRatio);
            Assert.Equal(ApartmentLocation.CR, right.ApartmentLocation);
            // CL_2101 has no stored document, so constructing the level code throws, and the
            // message names that code.
            var error = Assert.Throws<ArgumentException>(() => new LevelCode("Regular_12:CL_2101"));
            Assert.Contains("нет площади для квартиры CL_2101", error.Message);
        }
    }
}
