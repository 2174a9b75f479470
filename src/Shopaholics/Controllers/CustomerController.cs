/*
 * Runs the customer ordering flow. Index shows one item, and the posted Order saves the customer
 * details and builds an unsaved Order for that item. Order1 checks the quantity against stock,
 * then stores the order and lowers the stock. Cart shows the total price.
 */
using Shopaholics.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Shopaholics.Controllers
{
    public class CustomerController : Controller
    {
        // GET: Customer
        public ActionResult Index(int ItemId)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            // First throws when no item has this id.
            Item i=s.Items.First(x => x.Id == ItemId);
            return View(i);
        }
        [HttpPost]
        public ActionResult Order(CustDetail c)
        {
            ShopaholicsEntities3 context = new ShopaholicsEntities3();
            context.CustDetails.Add(c);
            // Saving before c.Id is read lets the new Order refer to the stored customer detail.
            context.SaveChanges();
            int ItemId = int.Parse(Request["ItemId"]);
            Item i = context.Items.First(x => x.Id == ItemId);
            ViewBag.Stock = i.Stock.ToString();
            ViewBag.Item = i;
            Order o = new Order();
            o.CustId = c.Id;
            o.ItemId = i.Id;
            o.Date = DateTime.Today;
            ViewBag.Order = o;
            return View(o);
        }
        public ActionResult Order1(Order a)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            int Stock = int.Parse(Request["Stock"]);
            Item i = s.Items.First(x => x.Id == a.ItemId);
            ViewBag.Item = i;
            // The quantity must satisfy 0 < Quantity ≤ Stock. For example, with stock 5 an order
            // of 3 is saved and the stock becomes 2, while an order of 0 or 6 shows the Order2
            // view.
            if (a.Quantity > 0 && a.Quantity <= i.Stock)
            {
                // The order is saved first. The stock decrease is then marked Modified and saved
                // in a second SaveChanges.
                s.Orders.Add(a);
                s.SaveChanges();
                i.Stock = i.Stock - a.Quantity;
                s.Entry(i).State = System.Data.Entity.EntityState.Modified;
                s.SaveChanges();
                return View(a);
            }
            else
                return View("Order2", a);
        }
        public ActionResult Order2(Order a)
        {
            return View(a);
        }
        public ActionResult Cart(Order a)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            Item i = s.Items.First(x => x.Id == a.ItemId);
            ViewBag.Item = i;
            CustDetail c = s.CustDetails.First(x => x.Id == a.CustId);
            ViewBag.Customer = c;
            // The total is unit price times quantity, for example 250 × 2 = 500.
            ViewBag.Price = i.Price*a.Quantity;
            return View(a);
        }
    }
}
