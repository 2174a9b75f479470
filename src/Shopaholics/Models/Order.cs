/*
 * Entity Framework entity for an order that links a customer and an item by id; virtual navigation
 * properties allow lazy loading.
 */
using System;
using System.Data.Entity;
using System.Web;

namespace Shopaholics.Models
{
    public class Order
    {
        public int Id { get; set; }

        public int CustId { get; set; }

        public int ItemId { get; set; }

        public int Quantity { get; set; }

        public DateTime Date { get; set; }

        public virtual CustDetail CustDetail { get; set; }

        public virtual Item Item { get; set; }
    }
}
