/*
 * Contact details (name, address, phone) that each Order points to through its CustId.
 */
namespace Shopaholics.Models
{
    public class CustDetail
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }
    }
}
