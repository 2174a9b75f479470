/*
 * Shop item; Category holds a category's name as text rather than a key, and Price and Stock are
 * whole numbers.
 */
namespace Shopaholics.Models
{
    public class Item
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public int Price { get; set; }

        public int Stock { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }
    }
}
