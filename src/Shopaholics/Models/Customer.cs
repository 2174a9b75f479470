/*
 * Customer account data; as an entity of a DbSet, every property maps to a column by EF
 * convention, ConfirmPassword included.
 */
namespace Shopaholics.Models
{
    public class Customer
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }
    }
}
