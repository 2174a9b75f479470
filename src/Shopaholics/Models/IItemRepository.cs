/*
 * Contract for adding, finding by name, updating and deleting items.
 */
using System.Web;

namespace Shopaholics.Models
{
    public interface IItemRepository
    {
        void Add(Item i);
        Item Search(string name);

        void Update(Item i);
        void Delete(Item i);
    }
}
