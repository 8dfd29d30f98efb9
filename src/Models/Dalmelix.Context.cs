/*
 * Entity Framework database-first context that exposes one DbSet for each entity. The model comes
 * from the metadata in the named connection string, not from these classes.
 */
namespace Dalmelix.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// Connection settings come from the named DalmelixEntities connection string in configuration.
    /// </summary>
    public class DalmelixEntities : DbContext
    {
        public DalmelixEntities()
            : base("name=DalmelixEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here blocks code-first model building, so a connection string without model
            // metadata fails at once.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<admin> admins { get; set; }
        public virtual DbSet<consumer> consumers { get; set; }
        public virtual DbSet<post> posts { get; set; }
        public virtual DbSet<retailer> retailers { get; set; }
        public virtual DbSet<shop> shops { get; set; }
        public virtual DbSet<store> stores { get; set; }
        public virtual DbSet<subcription> subcriptions { get; set; }
        public virtual DbSet<note> notes { get; set; }
    }
}
