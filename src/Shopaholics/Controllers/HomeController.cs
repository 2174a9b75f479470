/*
 * Serves the shop's public pages, with each action opening its own ShopaholicsEntities3 context
 * and querying Categories, Items or Customers. Category menus exclude the category named "Deals",
 * while Deals items are listed by the post-registration view and by SignedIn. Register1 stores the
 * new customer's fields under five Session keys, and Index clears those same keys, so any visit to
 * Index drops that state. Two JSON actions report user-name availability, but true means "taken"
 * in one and "free" in the other. Adding to the cart hands the item's Id to the Customer
 * controller's Index action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Shopaholics.Models;
namespace Shopaholics.Controllers
{
    public class HomeController : Controller
    {
      
        public ActionResult Index()
        {
         
            // Home and SignOut both redirect here, so they also end up clearing these keys.
            Session["Id"] = null;
            Session["Name"] = null;
            Session["Password"] = null;
            Session["Email"] = null;
            Session["ConfirmPassword"] = null;

            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            try
            {
                var cat = c.Categories
                .Select(x => x)
                .Where(y => y.Name != "Deals");

                // ToList runs the query inside the try, so a database failure during enumeration
                // is caught and the user is sent to Empty.
                return View(cat.ToList());
            }
            catch (Exception e)
            {
                return RedirectToAction("Empty");
            }
           
        }
        /// <summary>
        /// Repeats Index's category query without a try block, so a database failure here is not
        /// turned into a redirect.
        /// </summary>
        public ActionResult Empty()
        {
          
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            
            var cat = c.Categories
                .Select(x => x)
                .Where(y => y.Name != "Deals");
            return View(cat.ToList());
        }
        public ActionResult Home()
        {

            return RedirectToAction("Index");
        }
        
        public ActionResult About()
        {
            return View();
        }
        
        public ActionResult Contact()
        {


            return View();
        }
        
        public ActionResult Services()
        {
            
            return View();
        }
        
        /// <summary>
        /// Fills ViewBag.List with the menu categories and passes the items whose Category string
        /// equals CategoryName exactly; for example, "Kids" matches items stored as "Kids", and an
        /// unknown name yields an empty list.
        /// </summary>
        public ActionResult Category(string CategoryName)
        {

            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var cat = c.Categories
                .Select(x => x)
                .Where(y => y.Name != "Deals");
            ViewBag.List = cat.ToList();

            var i = c.Items
                .Select(x => x)
                .Where(y => y.Category == CategoryName);
            if (i != null)
            {
                return View(i.ToList());
            }
            return RedirectToAction("Empty");
        }

        /// <summary>
        /// Men, Women, Kids and HouseHold are fixed-name versions of Category that do not set
        /// ViewBag.List.
        /// </summary>
        public ActionResult Men()
        {
        
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var i = c.Items
                .Select(x => x)
                .Where(y => y.Category == "Men");
            return View(i.ToList());
        }

        public ActionResult Women()
        {
       
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var i = c.Items
                .Select(x => x)
                .Where(y => y.Category == "Women");
            return View(i.ToList());
        }

        public ActionResult Kids()
        {
            
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var i = c.Items
                .Select(x => x)
                .Where(y => y.Category == "Kids");
            return View(i.ToList());
        }

        public ActionResult HouseHold()
        {
          
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var i = c.Items
                .Select(x => x)
                .Where(y => y.Category == "HouseHold");
            return View(i.ToList());
        }

        public ActionResult Register()
        {
            return View();
        }

        public JsonResult CheckUserName()
        {
            bool IsUserNameTaken = false;
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            string userName = Request["Name"];
            try
            {
                // First throws when no customer has this name, and the catch turns that into
                // false, so the JSON true here means the name is already taken.
                var user = c.Customers.Where(x => x.Name == userName).First();

                if (user != null)
                {
                    IsUserNameTaken = true;
                }
            }
            catch (Exception e) {
                IsUserNameTaken = false;
            }

            return Json(IsUserNameTaken, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Uses the exception from First as the "name is free" signal, so an existing name returns
        /// the Register view and a new one continues inside the catch block.
        /// </summary>
        public ActionResult Register1(Customer c)
        {
            ShopaholicsEntities3 Shopaholics= new ShopaholicsEntities3();
            string userName = c.Name;
            try
            {
                var user = Shopaholics.Customers.Where(x => x.Name == userName).First();

                if (user != null)
                {
                    return View("Register");
                }
            }
            catch (Exception e) {
                // Saves only when both password fields match; on a mismatch the Register view is
                // shown again and nothing is stored.
                if (c.Password == c.ConfirmPassword)
                {
                    Shopaholics.Customers.Add(c);
                    Shopaholics.SaveChanges();

                    var i = Shopaholics.Items
                        .Select(x => x)
                        .Where(y => y.Category == "Deals");
                    // These values are read after SaveChanges and stay in Session until Index
                    // clears them.
                    Session["Id"] = c.Id;
                    Session["Name"] = c.Name;
                    Session["Password"] = c.Password;
                    Session["Email"] = c.Email;
                    Session["ConfirmPassword"] = c.ConfirmPassword;
                    return View(i.ToList());
                }
                else
                {
                    return View("Register");
                }
            }

            
            return View("Register");         
        }

        [HttpPost]
        public ActionResult SearchItem()
        {
          
            ShopaholicsEntities3 Shopaholics = new ShopaholicsEntities3();
            var cat = Shopaholics.Categories
                .Select(x => x)
                .Where(y => y.Name != "Deals");
            ViewBag.List = cat.ToList();

            // An empty search string skips the results and redirects to Empty, even though the
            // query has already been built.
            string search = Request["search"];
            var i = Shopaholics.Items
                .Select(x => x)
                .Where(y => y.Description.Contains(search));
            if (i != null && search != "")
            {
                return View(i.ToList());
            }
            return RedirectToAction("Empty");
        }

        [HttpPost]
        public ActionResult SearchPrice()
        {
         
            ShopaholicsEntities3 Shopaholics = new ShopaholicsEntities3();
            var cat = Shopaholics.Categories
                .Select(x => x)
                .Where(y => y.Name != "Deals");
            ViewBag.List = cat.ToList();

            // A value that fails to parse leaves its bound at 0; for example, price_from "10" with
            // price_to "abc" gives 10 <= Price <= 0, which matches nothing.
            int.TryParse(Request["price_from"], out int f);
            int.TryParse(Request["price_to"], out int t);

            var i = Shopaholics.Items
                .Select(x => x)
                .Where(y => y.Price >= f && y.Price <= t);
            if (i != null)
            {
                // Shares the SearchItem view, so both searches render the same way.
                return View("SearchItem",i.ToList());
            }
            return RedirectToAction("Empty");
        }
        
        public ActionResult SignIn1()
        {
            return View();
        }

        [HttpPost]
        public JsonResult Usernameexist(string Name)
        {
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var customers = c.Customers.Where(x => x.Name.Equals(Name));

            var count = customers.Count();
            // True when no customer has this name, that is, when the name is free, which is the
            // opposite of CheckUserName's meaning.
            bool b = (count == 0 ? true : false); 

            return Json(b, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SignIn(Customer c)
        {
            ShopaholicsEntities3 Shopaholics = new ShopaholicsEntities3();

            
            // Matches on Email rather than Name, and FirstOrDefault returns null for an unknown
            // email, so null is checked before the passwords are compared.
            var i = Shopaholics.Customers.Where(x => x.Email == c.Email).FirstOrDefault();

            if(i != null && i.Password == c.Password)
            {
                // On a match the user is redirected to the Deals listing; otherwise the SignIn
                // view is redisplayed.
                return RedirectToAction("SignedIn");
            }
            return View();
        }
        
        public ActionResult SignedIn()
        {
           
            ShopaholicsEntities3 c = new ShopaholicsEntities3();
            var i = c.Items
                    .Select(x => x)
                    .Where(y => y.Category == "Deals");
            if (i == null)
            {
                return View("Index");
            }
            return View(i.ToList());
        }
        
        public ActionResult SignOut()
        {
            return RedirectToAction("Index");
        }
        
        public ActionResult AddtoCart(Item i)
        {
            // Only the item's Id is passed on, as the ItemId route value to the Customer
            // controller's Index action.
            return RedirectToAction("Index", "Customer", new { ItemId = i.Id });
        }

        
        public ActionResult Login()
        {
            return View();
        }
    }
}
