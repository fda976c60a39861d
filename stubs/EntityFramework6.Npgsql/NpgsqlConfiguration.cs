// Small replacement for EntityFramework6.Npgsql: registers the provider in code, since a plug-in's app.config is
// never read by its host. Apply with [DbConfigurationType(typeof(Npgsql.NpgsqlConfiguration))] on the context.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Npgsql
{
    public class NpgsqlConfiguration : DbConfiguration
    {
        public NpgsqlConfiguration()
        {
            SetProviderServices("Npgsql", NpgsqlServices.Instance);
            SetProviderFactory("Npgsql", NpgsqlFactory.Instance);
            SetDefaultConnectionFactory(new NpgsqlConnectionFactory());
        }
    }

    /// <summary>Makes an NpgsqlConnection from the context's connection string.</summary>
    public class NpgsqlConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString) => new NpgsqlConnection(nameOrConnectionString);
    }
}
