using Xunit;

namespace Shopaholics.Tests
{
    [Collection("Shop")]
    public class HomeTests
    {
        [Fact]
        public void HomePageListsEveryCategoryButDeals()
        {
            var name = Shop.Unique("Cat");
            Assert.Equal("/Admin", Shop.Send("/Admin/Cat", "Name", "Deals").Path);
            Shop.Send("/Admin/Cat", "Name", name);
            foreach (var page in new[] { "/", "/Home/Index", "/Home/Home", "/Home/Empty" })
            {
                var body = Shop.Send(page).Body;
                Assert.Contains("href=\"/Home/Category?CategoryName=" + name + "\"", body);
                Assert.DoesNotContain("CategoryName=Deals", body);
            }
        }
    }
}
