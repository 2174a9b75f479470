using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Shopaholics.Tests
{
    // Runs the README's start command, waits for the first page, signs in an admin, and ends it with its whole process tree.
    public class Shop : IDisposable
    {
        /// <summary>
        /// Five levels up from the test output folder is the repository root that holds start and
        /// src.
        /// </summary>
        private static readonly string Root = System.IO.Path.GetFullPath(AppContext.BaseDirectory + "../../../../..");
        public static readonly Uri Address = new Uri("http://127.0.0.1:8080");
        /// <summary>
        /// A single client for all tests keeps the admin's sign-in cookie between requests.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { BaseAddress = Address, Timeout = TimeSpan.FromMinutes(3) };
        private readonly Process start = Process.Start("bash", Root + "/start");

        public Shop()
        {
            // While the server is still starting, requests fail; this retries once a second for
            // about five minutes.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    Send("/");
                    Sql("INSERT INTO Admins (Email, Password) VALUES ('admin', 'pw')");
                    Send("/Admin/SignIn", "Email", "admin", "Password", "pw");
                    return;
                }
                catch (HttpRequestException) when (tries < 300)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        // Where the redirects of the last request ended.
        public static string Path { get; private set; }

        public void Dispose()
        {
            // Kill(true) ends the whole tree; killing only bash would leave the server it started
            // running.
            start.Kill(true);
            start.WaitForExit();
        }

        public static string Unique(string prefix)
        {
            // Eight hex digits, e.g. "Cat3f9a0c12", keep names apart on the database that all runs
            // share.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        // GETs the path, or POSTs the form (name, value, ...) when one is given; answers the page.
        public static string Send(string path, params string[] form)
        {
            // Pairs are (name, value); an odd last entry is dropped, and a repeated name throws.
            var fields = new FormUrlEncodedContent(Enumerable.Range(0, form.Length / 2).ToDictionary(i => form[2 * i], i => form[2 * i + 1]));
            return Read(form.Length == 0 ? Client.GetAsync(path) : Client.PostAsync(path, fields));
        }

        // Adds an item, with two images, through the admin's form; answers its Id.
        public static string AddItem(string name, string category, int price, int stock)
        {
            var form = new MultipartFormDataContent();
            foreach (var field in new[] { "Name", name, "Category", category, "Price", "" + price, "Stock", "" + stock, "Description", name + " described" }.Chunk(2))
            {
                form.Add(new StringContent(field[1]), field[0]);
            }
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "image", name + ".png");
            form.Add(new ByteArrayContent(new byte[] { 4 }), "image", "b.png");
            Read(Client.PostAsync("/Admin/Add1", form));
            // The Id comes from the item's AddtoCart link on its category page.
            return Find(Send("/Home/Category?CategoryName=" + category), name + ":.*?AddtoCart\\?Id=(\\d+)");
        }

        // The first group of the pattern in the page, or the whole match when it has none.
        public static string Find(string page, string pattern)
        {
            var match = Regex.Match(page, pattern, RegexOptions.Singleline);
            // With no match this gives an empty string.
            return match.Groups[match.Groups.Count - 1].Value.Replace("&amp;", "&");
        }

        public static void Sql(string command)
        {
            Process.Start("sqlite3", new[] { Root + "/src/Shopaholics/App_Data/Shopaholics.sqlite", command }).WaitForExit();
        }

        private static string Read(Task<HttpResponseMessage> request)
        {
            // A failure status throws HttpRequestException, which the constructor's retry loop
            // catches.
            var response = request.GetAwaiter().GetResult().EnsureSuccessStatusCode();
            // This is the request after all redirects, so Path names the page that was finally
            // shown.
            Path = response.RequestMessage.RequestUri.PathAndQuery;
            return response.Content.ReadAsStringAsync().Result;
        }
    }

    /// <summary>
    /// Tests in this collection share one server and do not run in parallel.
    /// </summary>
    [CollectionDefinition("Shop")]
    public class ShopCollection : ICollectionFixture<Shop>
    {
    }
}
