// Small replacement for EntityFramework6.Npgsql, EF6's PostgreSQL provider (not served here): EF6's own SQL Server
// generator (SqlProviderServices, shipped in the EntityFramework package) writes the SQL and its provider manifest is
// used; the text is requoted for PostgreSQL and runs through Npgsql. It covers queries (SELECT), not SaveChanges.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;
using System.Text.RegularExpressions;

namespace Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        // A string literal (N'..' loses its N) or a [bracketed] name (becomes "quoted").
        static readonly Regex Token = new Regex(@"N?'(?:[^']|'')*'|\[((?:[^\]]|\]\])*)\]");

        protected override string GetDbProviderManifestToken(DbConnection connection) => "2008";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) =>
            SqlProviderServices.Instance.GetProviderManifest(manifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var sql = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var cmd = new NpgsqlCommand(ToPostgres(sql.CommandText)) { CommandType = sql.CommandType };
            foreach (DbParameter p in sql.Parameters)
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = p.ParameterName, DbType = p.DbType, Direction = p.Direction, IsNullable = p.IsNullable });
            return CreateCommandDefinition(cmd);
        }

        internal static string ToPostgres(string sql) => Token.Replace(sql, m => m.Groups[1].Success
            ? "\"" + m.Groups[1].Value.Replace("]]", "]").Replace("\"", "\"\"") + "\""
            : m.Value.TrimStart('N'));
    }
}
