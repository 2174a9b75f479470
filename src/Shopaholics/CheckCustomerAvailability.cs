/*
 * Registration form model whose data annotations drive MVC validation, with Name also checked
 * remotely against existing user names.
 */
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Shopaholics.Models
{
    public class CheckCustomerAvailability
    {
        public int Id { get; set; }

        [Required(ErrorMessage = "PLease enter valid email")]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// Remote makes client-side validation POST the typed name to the Usernameexist action of
        /// Home; that action's answer decides whether ErrorMessage shows.
        /// </summary>
        [Display(Name = "UserName"), Required(ErrorMessage = "PLease enter name"),
            Remote(
                "Usernameexist",
                "Home",
                HttpMethod = "POST",
                ErrorMessage = "User name already exists. Please enter another username. "
                )]
        public string Name { get; set; }

        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Please confirm password")]

        public string ConfirmPassword { get; set; }
    }
}
