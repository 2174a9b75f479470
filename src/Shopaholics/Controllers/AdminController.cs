/*
 * Admin pages for catalogue upkeep. A session check in OnActionExecuting sends every action except
 * SignIn to SignIn until SignIn sets Session["Admin"]. Categories, orders and customers are read
 * and written through new ShopaholicsEntities3 contexts. Item add, search, update and delete go
 * through the injected repository. Most write actions redirect to Index, and each "1"-suffixed
 * action handles the form shown by the action of the same name without it.
 */
using Shopaholics.Models;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Shopaholics.Controllers
{
    public class AdminController : Controller
    {
        IItemRepository rep;
        public AdminController(IItemRepository r)
        {
            rep = r;
        }
        /// <summary>
        /// Setting filterContext.Result stops the requested action from running and returns the
        /// redirect instead.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (Session["Admin"] == null && filterContext.ActionDescriptor.ActionName != "SignIn")
                filterContext.Result = RedirectToAction("SignIn");
        }
        public ActionResult Index()
        {
            var k = from x in new ShopaholicsEntities3().Categories select x;

            return View(k.ToList());
        }
        /// <summary>
        /// Looks the admin up by email and compares the stored password with the submitted one. On
        /// a match it fills the session, including the Admin flag the filter checks. Otherwise it
        /// shows the sign-in form again.
        /// </summary>
        public ActionResult SignIn(Admin a)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            Admin a2 = s.Admins.FirstOrDefault(x => x.Email == a.Email);
            if (a2 != null && a2.Password == a.Password)
            {
                Session["Password"] = a.Password;
                Session["Email"] = a.Email;
                Session["Name"] = a.Name;
                Session["Admin"] = true;
                return RedirectToAction("Index");
            }
            return View();
        }
        public ActionResult Category()
        {
            return View();
        }
        /// <summary>
        /// Shows the items whose Category equals the given name.
        /// </summary>
        public ActionResult Category1(string CategoryName)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            var k = from x in s.Items select x;
            var k2 = from y in k where y.Category == CategoryName select y;
            if (k2 != null)
                return View(k2.ToList());
            return View("Empty");
        }
        public ActionResult Empty()
        {
            return View();
        }
        public ActionResult Cat(Category c)
        {
            ShopaholicsEntities3 s = new ShopaholicsEntities3();
            s.Categories.Add(c);
            s.SaveChanges();
            return RedirectToAction("Index");
        }
        public ActionResult Add()
        {
            return View();
        }
        /// <summary>
        /// The first loop keeps only the name of the last uploaded file, and splitting that name on
        /// '.' gives the extension reused below. For example, "shoe.jpg" yields words[1] = "jpg".
        /// </summary>
        public ActionResult Add1(Item i)
        {
            string filename = "";
            for (var n = 0; n < Request.Files.Count; n++)
            {
                var hpf = Request.Files[n];
                filename = hpf.FileName;
            }
            string[] words = filename.Split('.');
            for(int n=0;n<Request.Files.Count;n++)
            {
                var hpf = Request.Files[n];
                // Only the first file becomes the item's Image and causes rep.Add. Every later
                // file is saved as Name + "_." + words[1], for example "Boot_.jpg", and no further
                // item is added.
                if (n == 0)
                {
                    i.Image = Path.GetFileName(hpf.FileName);
                    hpf.SaveAs(Server.MapPath("~/Images/" + i.Image));
                    rep.Add(i);
                }
                else
                {
                    hpf.SaveAs(Server.MapPath("~/Images/" + i.Name + "_." + words[1]));
                }
            }
            return RedirectToAction("Index");
        }

        public ActionResult Search()
        {
            return View();
        }

        public ActionResult Search1(string name)
        {
            Item i = rep.Search(name);
            return View(i);
        }

        public ActionResult Update(Item i)
        {
            return View(i);
        }

        public ActionResult Update1(Item i)
        {
            rep.Update(i);
            return RedirectToAction("Index");
        }

        public ActionResult Delete(Item i)
        {            
            return View(i);
        }

        public ActionResult Delete1(Item i)
        {
            rep.Delete(i);
            return RedirectToAction("Index");
        }
        public ActionResult Order()
        {
            var k = from x in new ShopaholicsEntities3().Orders select x;
            return View(k.ToList());
        }
        public ActionResult DelOrder()
        {
            return View("Index");
        }
        public ActionResult Customers()
        {
            var k = from x in new ShopaholicsEntities3().Customers select x;
            return View(k.ToList());
        }
        public ActionResult DelCustomers()
        {
            return View("Index");
        }
        
    }
}
