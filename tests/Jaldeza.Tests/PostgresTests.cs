/*
 * Checks that JaldezaContext reads the AptContainerDb and CellLayoutHash tables by writing rows
 * straight through Npgsql and finding them again through the context. Each test instance marks its
 * rows with a random Id prefix, a random steps string and a negative hash. Dispose deletes by
 * those marks only.
 */
using System;
using System.Linq;
using Npgsql;
using VelviNix.Data;
using Xunit;

namespace Jaldeza.Tests
{
    // JaldezaContext against the PostgreSQL server that .ci/postgres starts (tables of 002_VelviNix/src/Data/schema.sql).
    public class PostgresTests : IDisposable
    {
        readonly string _id = "pgtest-" + Guid.NewGuid().ToString("N");
        readonly string _hor = "1.5," + new Random().Next(100000, 999999);   // steps no other test stores
        readonly long _hash = -new Random().Next(1, int.MaxValue);          // a hash no other test stores

        static PostgresTests()
        {
            // A connection string already in the environment is kept; the local default is set
            // only when there is none.
            if (Environment.GetEnvironmentVariable("JALDEZA_PG_CONNECTION") == null)
                Environment.SetEnvironmentVariable("JALDEZA_PG_CONNECTION", "Server=127.0.0.1;Port=5432;Database=modul_2;User Id=jaldeza;Password=jaldeza;");
        }

        internal static void Sql(string text, params object[] values)
        {
            using (var con = new NpgsqlConnection(Environment.GetEnvironmentVariable("JALDEZA_PG_CONNECTION")))
            using (var cmd = new NpgsqlCommand(text, con))
            {
                // Values bind by position to @p0, @p1 and so on in the SQL text.
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("p" + i, values[i]);
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The INSERT gives no column list, so the values go in table column order;
        /// FullTableReadMapsEveryColumn checks that order against the entity's properties.
        /// </summary>
        void Store(string suffix, string hor, string vert) =>
            Sql("INSERT INTO \"AptContainerDb\" VALUES (@p0, 2, 'CL', true, 'B', 55.5, @p1, @p2, 'm', 1, 'a.rvt', 3, 1)", _id + suffix, hor, vert);

        public void Dispose()
        {
            // LIKE with the prefix and % removes every row Store wrote, whatever its suffix.
            Sql("DELETE FROM \"AptContainerDb\" WHERE \"Id\" LIKE @p0", _id + "%");
            Sql("DELETE FROM \"CellLayoutHash\" WHERE \"CellHash\" = @p0", _hash);
        }

        [Fact]
        public void FullTableReadMapsEveryColumn()
        {
            Store("a", _hor, "6,3.3");

            using (var db = new JaldezaContext())
            {
                // ToList reads the whole table before filtering, so every row must map, not just
                // this one.
                var row = db.AptContainerDb.ToList().Single(r => r.Id == _id + "a");
                Assert.Equal(("CL", 2, true, "B", 55.5, _hor, "6,3.3", "m", 1, "a.rvt", 3, 1),
                    (row.AptLocationCode, row.RoomCount, row.Euro, row.Class, row.Area, row.HorisontalStepsString, row.VerticalStepsString,
                     row.ModuleCodeString, row.LayoutType, row.RevitFileName, row.TopSteps, row.BottomSteps));
            }
        }

        [Fact]
        public void HashTableReadsTheStoredHashes()
        {
            Sql("INSERT INTO \"CellLayoutHash\" VALUES (@p0)", _hash);

            using (var db = new JaldezaContext())
                Assert.Single(db.CellLayoutHash.ToList(), h => h.CellHash == _hash);
        }
    }
}
