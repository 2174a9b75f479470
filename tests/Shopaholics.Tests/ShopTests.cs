/*
 * End-to-end xUnit tests that drive the running shop over HTTP through the Shop fixture's static
 * helpers, checking pages by their HTML and by Path, where the redirects ended. All tests in the
 * collection share one Shop, so they use one server and one database. Each test therefore makes
 * its names unique with Unique and asserts only on its own rows. The fixture has already signed in
 * an admin on the shared client, so admin pages answer directly.
 */
using System.Net.Http;
using Xunit;
using static Shopaholics.Tests.Shop;

namespace Shopaholics.Tests
{
    [Collection("Shop")]
    public class ShopTests
    {
        [Fact]
        public void HomePageListsEveryCategoryButDeals()
        {
            var name = Unique("Cat");
            // A category named Deals may already exist from an earlier run; adding it must still
            // lead back to /Admin, and the loop then checks that no listed page links to it.
            Send("/Admin/Cat", "Name", "Deals");
            Assert.Equal("/Admin", Path);
            Send("/Admin/Cat", "Name", name);
            foreach (var page in new[] { "/", "/Home/Home", "/Home/Empty", "/Home/Category?CategoryName=" + name })
            {
                var body = Send(page);
                Assert.Contains("href=\"/Home/Category?CategoryName=" + name + "\"", body);
                Assert.DoesNotContain("CategoryName=Deals", body);
            }
        }

        [Fact]
        public void CategoryPagesListTheirItems()
        {
            var name = Unique("Item");
            AddItem(name, Unique("Cat"), 12, 4);
            // AddItem uploads a 3-byte first image and a 1-byte second one; the answers' lengths
            // show that the first is served as name.png and the second as name_.png.
            Assert.Equal(3, Send("/Images/" + name + ".png").Length);
            Assert.Single(Send("/Images/" + name + "_.png"));
            // Each of the four fixed categories has its own page under /Home, named as the
            // category is.
            foreach (var page in new[] { "Men", "Women", "Kids", "HouseHold" })
            {
                AddItem(name = Unique(page), page, 1, 1);
                Assert.Contains(name, Send("/Home/" + page));
            }
        }

        [Fact]
        public void SearchesFindItemsByDescriptionAndPrice()
        {
            var name = Unique("Item");
            AddItem(name, Unique("Cat"), 876543, 1);
            // The search text is a prefix of the description AddItem sets, name + " described", so
            // this checks a match by description, shown through the item's image.
            Assert.Contains("src=\"/Images/" + name + ".png\"", Send("/Home/SearchItem", "search", name + " desc"));
            Send("/Home/SearchItem", "search", "");
            Assert.Equal("/Home/Empty", Path);
            // The range is inclusive: 876543 to 876543 finds the item, a range starting at 876544
            // does not, and an empty or non-numeric bound lists nothing for it.
            Assert.Contains(name, Send("/Home/SearchPrice", "price_from", "876543", "price_to", "876543"));
            Assert.DoesNotContain(name, Send("/Home/SearchPrice", "price_from", "876544", "price_to", "900000"));
            Assert.DoesNotContain(name, Send("/Home/SearchPrice", "price_from", "", "price_to", "x"));
        }

        [Fact]
        public void RegisterChecksNamesAndPasswordsThenSignsIn()
        {
            var name = Unique("Ann");
            Assert.Contains("data-val-remote-url=\"/Home/Usernameexist\"", Send("/Home/Register"));
            // A ConfirmPassword that differs from Password gives back the registration form.
            Assert.Contains("action=\"/Home/Register1\"", Send("/Home/Register1", "Name", name, "Email", name, "Password", "pw", "ConfirmPassword", "x"));
            // Before registering, Usernameexist answers "true" for a free name while CheckUserName
            // answers "false"; after registering, both flip.
            Assert.Equal("true", Send("/Home/Usernameexist", "Name", name));
            Assert.Equal("false", Send("/Home/CheckUserName?Name=" + name));
            Assert.Contains("Welcome", Send("/Home/Register1", "Name", name, "Email", name, "Password", "pw", "ConfirmPassword", "pw"));
            Assert.Equal("false", Send("/Home/Usernameexist", "Name", name));
            Assert.Equal("true", Send("/Home/CheckUserName?Name=" + name));
            // The same name again, even with another email, shows the form again instead of
            // signing in.
            Assert.Contains("action=\"/Home/Register1\"", Send("/Home/Register1", "Name", name, "Email", "b", "Password", "pw", "ConfirmPassword", "pw"));
            // The admin's customer list shows name and email, and both are the name here.
            Assert.Contains(name + ", " + name, Send("/Admin/Customers"));

            Assert.Contains("href=\"/Home/SignIn1\"", Send("/Home/Login"));
            Assert.Contains("action=\"/Home/SignIn\"", Send("/Home/SignIn1"));
            Send("/Home/SignIn", "Email", name, "Password", "pw");
            Assert.Equal("/Home/SignedIn", Path);
            // A wrong password stays on the sign-in page with an error, and signing out lands on
            // "/".
            Assert.Contains("Wrong email or password", Send("/Home/SignIn", "Email", name, "Password", "bad"));
            Send("/Home/SignOut");
            Assert.Equal("/", Path);
        }

        [Fact]
        public void TextPagesShow()
        {
            foreach (var page in new[] { "About", "Contact", "Services" })
            {
                Assert.Contains("<h1>" + page + "</h1>", Send("/Home/" + page));
            }
        }

        [Fact]
        public void OrdersLowerTheStockUntilTheAdminDeletesTheItem()
        {
            var category = Unique("Cat");
            var name = Unique("Item");
            var id = AddItem(name, category, 7, 5);
            var page = Send("/Home/AddtoCart?Id=" + id);
            Assert.Equal("/Customer?ItemId=" + id, Path);
            page = Send("/Customer/Order", "Name", "Bob", "Address", "Street", "Phone", "5", "ItemId", Find(page, "ItemId\" value=\"(\\d+)"));
            Assert.Contains(name + ": 5 in stock", page);
            // Field names and values in pairs; index 7 is the Quantity value, which the steps
            // below change.
            var order = new[] { "CustId", Find(page, "CustId\" type=\"hidden\" value=\"(\\d+)"), "ItemId", id, "Stock", "5", "Quantity", "6" };
            // 6 is more than the 5 in stock, so it is refused.
            Assert.Contains("not that many", Send("/Customer/Order1", order));
            order[7] = "2";
            // 2 of 5 at price 7 succeeds, and the cart page linked from the answer shows the total
            // 2 × 7 = 14.
            Assert.Contains("Bob, Street: 2 of " + name + ", total price 14", Send(Find(Send("/Customer/Order1", order), "/Customer/Cart[^\"]*")));
            order[7] = "4";
            // Stock is still posted as 5, yet 4 is refused, so the form's Stock field alone does
            // not decide; 5 − 2 = 3 are left.
            Assert.Contains("not that many", Send("/Customer/Order1", order));
            order[7] = "-1";
            // A negative quantity is refused too.
            Assert.Contains("not that many", Send("/Customer/Order1", order));
            // The category page shows the stock lowered from 5 to 3.
            Assert.Contains("Price 7, 3 in stock", Send("/Home/Category?CategoryName=" + category));
            Assert.Contains("not that many", Send("/Customer/Order2"));
            Assert.Contains("Bob: 2 of " + name, Send("/Admin/Order"));

            // Deleting goes through a confirm page found on the admin's category page, then a POST
            // of the Id; afterwards the category is empty and the item's order is gone.
            Assert.Contains("Delete " + name, Send(Find(Send("/Admin/Category1?CategoryName=" + category), "/Admin/Delete/[^\"]*")));
            Send("/Admin/Delete1", "Id", id);
            Assert.Contains("No items", Send("/Admin/Category1?CategoryName=" + category));
            Assert.DoesNotContain(name, Send("/Admin/Order"));
        }

        [Fact]
        public void AdminSignsInWithTheRightPasswordOnly()
        {
            var category = Unique("Cat");
            Send("/Admin/Cat", "Name", category);
            // A fresh HttpClient has no sign-in cookie, so /Admin shows the sign-in form instead
            // of the admin page.
            Assert.Contains("action=\"/Admin/SignIn\"", new HttpClient { BaseAddress = Address }.GetStringAsync("/Admin").Result);
            // A wrong password gives the form back; the right one shows the admin page, with a
            // link to the new category.
            Assert.Contains("action=\"/Admin/SignIn\"", Send("/Admin/SignIn", "Email", "admin", "Password", "bad"));
            Assert.Contains("href=\"/Admin/Category1?CategoryName=" + category + "\"", Send("/Admin/SignIn", "Email", "admin", "Password", "pw"));
            Assert.Equal("/Admin", Path);
            Assert.Contains("href=\"/Admin/Customers\"", Send("/Admin/DelOrder"));
            Assert.Contains("action=\"/Admin/Cat\"", Send("/Admin/Category"));
        }

        [Fact]
        public void AdminAddsUpdatesAndFindsItems()
        {
            var category = Unique("Cat");
            var name = Unique("Item");
            Assert.Contains("enctype=\"multipart/form-data\"", Send("/Admin/Add"));
            var id = AddItem(name, category, 9, 6);
            // The update form reached from the category page is filled in with the item's current
            // description.
            Assert.Contains("value=\"" + name + " described\"", Send(Find(Send("/Admin/Category1?CategoryName=" + category), "/Admin/Update/[^\"]*")));
            Send("/Admin/Update1", "Id", id, "Name", name, "Category", category, "Price", "11", "Stock", "6", "Description", "new", "Image", "i.png");
            // The search shows the posted values, price 11 and description "new", with stock left
            // at 6.
            Assert.Contains(name + " (" + category + "): new. Price 11, 6 in stock.", Send("/Admin/Search1", "name", name));
            Assert.Contains("No item has that name", Send("/Admin/Search1", "name", Unique("none")));
            Assert.Contains("action=\"/Admin/Search1\"", Send("/Admin/Search"));
            Assert.Contains("Nothing here", Send("/Admin/Empty"));
        }
    }
}
