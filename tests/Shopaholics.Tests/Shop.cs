using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Shopaholics.Tests
{
    // Runs the README's start command, waits for the first page, and ends it with its whole process tree.
    public class Shop : IDisposable
    {
        public static readonly string Root = FindRoot();
        private static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080"), Timeout = TimeSpan.FromMinutes(3) };
        private readonly Process start = Process.Start("bash", Path.Combine(Root, "start"));

        public Shop()
        {
            for (var tries = 0; ; tries++)
            {
                try
                {
                    Send("/");
                    return;
                }
                catch (HttpRequestException) when (tries < 300)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        public void Dispose()
        {
            start.Kill(true);
            start.WaitForExit();
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        // GETs the path, or POSTs the form when one is given (name, value, name, value...); answers the page that the
        // redirects end on.
        public static (string Path, string Body) Send(string path, params string[] form)
        {
            var fields = new List<KeyValuePair<string, string>>();
            for (var i = 0; i < form.Length; i += 2)
            {
                fields.Add(new KeyValuePair<string, string>(form[i], form[i + 1]));
            }
            var response = (form.Length == 0 ? Client.GetAsync(path) : Client.PostAsync(path, new FormUrlEncodedContent(fields))).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return (response.RequestMessage.RequestUri.PathAndQuery, response.Content.ReadAsStringAsync().Result);
        }

        public static void Sql(string command)
        {
            Process.Start("sqlite3", new[] { Path.Combine(Root, "src/Shopaholics/App_Data/Shopaholics.sqlite"), command }).WaitForExit();
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    [CollectionDefinition("Shop")]
    public class ShopCollection : ICollectionFixture<Shop>
    {
    }
}
