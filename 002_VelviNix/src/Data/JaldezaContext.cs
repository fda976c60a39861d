using System.Data.Entity;
using VelviNix.Kvartirografiya;

namespace VelviNix.Data
{
    /// <summary>
    /// Entity Framework context for the apartment layout tables in the PostgreSQL database.
    /// </summary>
    public class JaldezaContext : DbContext
    {

        public DbSet<AptContainerDb> AptContainerDb { get; set; }
        public DbSet<CellLayoutDb> CellLayoutDb { get; set; }
        public DbSet<AptContainerArea> AptContainerArea { get; set; }
        public DbSet<CellLayoutHash> CellLayoutHash { get; set; }
        public DbSet<DbCellLayout> DbCellLayout { get; set; }

     

        public JaldezaContext() : base("Server=db.example;Port=5432;Database=modul_2;User Id=<user>;Password=<password>;SSL Mode=Prefer;")
        {



        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables are named exactly as the entity classes, without plural forms.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();

            // Set the default schema.
            modelBuilder.HasDefaultSchema("public");

            // Called last so the settings above apply before the base model is built.
            base.OnModelCreating(modelBuilder);
        }
    }
}
