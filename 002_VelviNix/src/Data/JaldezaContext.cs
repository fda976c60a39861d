using System.Data.Entity;
using VelviNix.Kvartirografiya;

namespace VelviNix.Data
{
    /// <summary>
    /// Entity Framework context for the apartment layout tables in the PostgreSQL database.
    /// </summary>
    [DbConfigurationType(typeof(Npgsql.NpgsqlConfiguration))]
    public class JaldezaContext : DbContext
    {

        public DbSet<AptContainerDb> AptContainerDb { get; set; }
        public DbSet<CellLayoutDb> CellLayoutDb { get; set; }
        public DbSet<AptContainerArea> AptContainerArea { get; set; }
        public DbSet<CellLayoutHash> CellLayoutHash { get; set; }
        public DbSet<DbCellLayout> DbCellLayout { get; set; }

     

        public JaldezaContext() : base(System.Environment.GetEnvironmentVariable("JALDEZA_PG_CONNECTION") ?? "Server=db.example;Port=5432;Database=modul_2;User Id=<user>;Password=<password>;SSL Mode=Prefer;")
        {
            // The tables exist already (schema.sql): EF6 neither checks nor creates the database.
            Database.SetInitializer<JaldezaContext>(null);



        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables are named exactly as the entity classes, without plural forms.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();

            // Set the default schema.
            modelBuilder.HasDefaultSchema("public");

            // DbCellLayout is a MongoDB record (ObjectId id): EF6 finds no key in it, so it stays out of the model.
            modelBuilder.Ignore<DbCellLayout>();

            // Called last so the settings above apply before the base model is built.
            base.OnModelCreating(modelBuilder);
        }
    }
}
