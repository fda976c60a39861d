/*
 * Drives the static DataBase class through database files in a temporary folder of its own. xUnit
 * makes a new instance per test, so each test gets a fresh folder, created in the constructor and
 * deleted with its contents in Dispose. Each test calls NewDb first, because the DataBase calls
 * act on whatever file was initialized last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DbConnector;
using DbConnector.Elements;
using Xunit;

namespace Jaldeza.Tests
{
    // DataBase is all static with one connection: every test using it belongs to this collection.
    [Collection("DataBase")]
    public class DbConnectorTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so folders from parallel or repeated
        /// runs do not collide.
        /// </summary>
        readonly DirectoryInfo _dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "jaldeza-db-" + Guid.NewGuid().ToString("N")));

        public DbConnectorTests() => _dir.Create();

        public void Dispose() => _dir.Delete(true);

        /// <summary>
        /// Creates and opens a file in the test folder; the first fact checks that the file exists
        /// afterwards.
        /// </summary>
        FileInfo NewDb(string name = "facade.db")
        {
            var file = new FileInfo(Path.Combine(_dir.FullName, name));
            DataBase.InitializeDataBase(file);
            return file;
        }

        static void AddDoorAndWindow() =>
            Assert.True(DataBase.AddElements(new List<FamilyInstanceParams> { new("Door", 900, 2100), new("Window", 1200, 1500) }));

        [Fact]
        public void InitializeCreatesEmptyElementsTable()
        {
            Assert.True(File.Exists(NewDb().FullName));
            Assert.Empty(DataBase.Collection);
        }

        [Fact]
        public void InitializeOpensExistingFileWithItsRows()
        {
            var first = NewDb();
            AddDoorAndWindow();
            // Switching to another file and then reopening the first shows the rows are read back
            // from the first file.
            NewDb("other.db");
            DataBase.InitializeDataBase(new FileInfo(first.FullName));
            Assert.Equal(new[] { "Door", "Window" }, DataBase.Collection.Select(x => x.Name));
        }

        [Fact]
        public void AddElementsWritesRowsReadBack()
        {
            NewDb();
            AddDoorAndWindow();
            var door = DataBase.Collection.Single(x => x.Name == "Door");
            // Rows added with AddElements start as not created.
            Assert.Equal((900.0, 2100.0, false), (door.Width, door.Height, door.IsCreated));
            Assert.True(DataBase.HasUncreatedTypes());
        }

        [Fact]
        public void MarkOneAndManyChangesStatus()
        {
            NewDb();
            AddDoorAndWindow();
            DataBase.MarkAsCreated(DataBase.Collection);
            Assert.False(DataBase.HasUncreatedTypes());

            DataBase.MarkAsNotCreated(DataBase.Collection.Single(x => x.Name == "Door"));
            // Only Door was marked back as not created, so the flags read false, true in Door,
            // Window order.
            Assert.Equal(new[] { false, true }, DataBase.Collection.Select(x => x.IsCreated));

            DataBase.MarkAsCreated(DataBase.Collection.Single(x => x.Name == "Door"));
            Assert.False(DataBase.HasUncreatedTypes());

            DataBase.MarkAsNotCreated(DataBase.Collection);
            Assert.All(DataBase.Collection, x => Assert.False(x.IsCreated));
        }

        [Fact]
        public void MissingFileIsReported()
        {
            // Deleting the file right after initializing makes the next call find it missing.
            NewDb().Delete();
            var error = Assert.Throws<FileNotFoundException>(() => DataBase.HasUncreatedTypes());
            Assert.StartsWith("База данных по указанному пути не найдена", error.Message);

            // A file that is no database fails every try: reading and marking report it too.
            var db = NewDb("other.db");
            AddDoorAndWindow();
            // The rows are captured before the file is overwritten, so MarkAsCreated has items to
            // write.
            var rows = DataBase.Collection;
            // 1024 'x' characters replace the file, so it no longer opens as a database.
            File.WriteAllText(db.FullName, new string('x', 1024));
            Assert.Throws<IOException>(() => DataBase.HasUncreatedTypes());
            Assert.Throws<IOException>(() => DataBase.MarkAsCreated(rows));
        }

        [Fact]
        public void DbChangedFiresWhenFileChanges()
        {
            NewDb();
            using (var changed = new ManualResetEventSlim())
            {
                // The event may fire on another thread; the Wait below has a 10-second timeout, so
                // the test fails instead of hanging.
                EventHandler handler = (s, e) => changed.Set();
                DataBase.DbChanged += handler;
                try
                {
                    AddDoorAndWindow();
                    Assert.True(changed.Wait(TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    // The event is static, so the handler is removed in finally to keep it from
                    // firing into later tests.
                    DataBase.DbChanged -= handler;
                }
            }
        }

        [Fact]
        public void InitializeWithFolderUsesLibraryDb()
        {
            var folder = new DirectoryInfo(Path.Combine(_dir.FullName, "library"));
            // The test does not create the folder; it expects a library.db inside it afterwards.
            DataBase.InitializeDataBase(folder);
            Assert.True(File.Exists(Path.Combine(folder.FullName, "library.db")));
            Assert.Empty(DataBase.Collection);
        }
    }
}
