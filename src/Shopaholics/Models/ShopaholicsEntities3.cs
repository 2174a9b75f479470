/*
 * Entity Framework context over the shop's tables, whose schema it neither creates nor checks.
 */
using System.Data.Entity;

namespace Shopaholics.Models
{
    public class ShopaholicsEntities3 : DbContext
    {
        static ShopaholicsEntities3()
        {
            Database.SetInitializer<ShopaholicsEntities3>(null);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Each Order must have a CustDetail, joined on Order.CustId; CustDetail gets no list
            // of its orders back.
            modelBuilder.Entity<Order>().HasRequired(o => o.CustDetail).WithMany().HasForeignKey(o => o.CustId);
        }

        public DbSet<Item> Items { get; set; }

        public DbSet<Category> Categories { get; set; }

        public DbSet<Admin> Admins { get; set; }

        public DbSet<Customer> Customers { get; set; }

        public DbSet<CustDetail> CustDetails { get; set; }

        public DbSet<Order> Orders { get; set; }
    }
}
