/*
 * Implements the item contract with Entity Framework, making a new context in each method, so an
 * item passed in is not tracked by that context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.Entity;

namespace Shopaholics.Models
{
    public class ItemRepository:IItemRepository
    {
        public void Add(Item i)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            s.Items.Add(i);
            s.SaveChanges();
        }

        public Item Search(string name)
        {
            using (ShopaholicsEntities3 se= new ShopaholicsEntities3())
            {
                try
                {
                    // First throws when no name matches; the catch turns that, and any other query
                    // error, into null.
                    return se.Items.First(x => x.Name == name);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public void Update(Item i)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            // Setting the state attaches the passed item and marks every property modified, so all
            // its columns are written.
            s.Entry(i).State = EntityState.Modified;
            s.SaveChanges();
        }

        public void Delete(Item i)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            Item i1 = s.Items.First(x => x.Id == i.Id);
            var v = from x in s.Orders
                    select x ;
            v = v.Where(y => y.ItemId == i1.Id);
            foreach (Order o in v)
            {
                s.Orders.Remove(o);
            }
            // Orders that reference the item are deleted and saved before the item itself is
            // removed.
            s.SaveChanges();
            s.Items.Remove(i1);
            s.SaveChanges();
        }
    }
}
