/*
 * Plain data class for an admin account: id, name, email and password.
 */
namespace Shopaholics.Models
{
    public class Admin
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }
    }
}
