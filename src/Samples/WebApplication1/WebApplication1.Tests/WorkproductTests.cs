/*
 * Starts the sample site through serve.sh on a free loopback port, once for the whole test class
 * as an xUnit class fixture, and waits until the workproduct page answers. Tests then drive that
 * page with a Browser that runs no script: it replays the grids' post backs and calls a JSON page
 * method. Each PostBack rebuilds its form from the page the same Browser fetched last. xUnit
 * builds a new test class, and so a new Browser and cookie session, for each test. The assertions
 * expect every session to start with the two seeded products and no materials.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace WebApplication1.Tests
{
    // The site as the README starts it, on a free loopback port; stopped after the tests.
    public class Site : IDisposable
    {
        public readonly string Url;
        readonly Process server;

        public Site()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped so that the server can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/client/workproduct.aspx";
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds serve.sh. TrimEnd is needed
            // because BaseDirectory ends in '/', so "/r/bin/Debug/" becomes "/r/bin/Debug" and
            // then "/r/bin"; without it GetDirectoryName would return the same folder.
            while (!File.Exists(Path.Combine(root, "serve.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            var start = new ProcessStartInfo("bash", "serve.sh") { WorkingDirectory = root, UseShellExecute = false };
            // serve.sh gets the chosen port only through the PORT variable.
            start.EnvironmentVariables["PORT"] = port.ToString();
            server = Process.Start(start);
            // Polls up to 120 times, one second apart, and returns on the first page that loads.
            // If none loads, the constructor still returns and the tests fail on their own
            // requests.
            for (int second = 0; second < 120; second++)
            {
                try { new WebClient().DownloadString(Url); return; }
                catch (WebException) { Thread.Sleep(1000); }
            }
        }

        public void Dispose()
        {
            // Sends the default kill signal to the bash process, then waits for it to exit.
            Process.Start("kill", server.Id.ToString()).WaitForExit();
            server.WaitForExit();
        }
    }

    // A browser without script: its own session cookie, and the page it got last.
    public class Browser
    {
        /// <summary>
        /// The cookie container keeps the session cookie, so every post back reaches the same
        /// server-side session as the first GET.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        readonly string url;
        public string Page;

        public Browser(string url)
        {
            this.url = url;
            Page = client.GetStringAsync(url).Result;
        }

        // Posts the form back to the grid, as its Add, Update and Delete buttons do.
        public void PostBack(string grid, string action, string data)
        {
            // Copies every hidden input, matched only in the attribute order name, id, value, and
            // HTML-decodes each value. A repeated name makes ToDictionary throw.
            var form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // Takes the post back target from the first __doPostBack call whose target ends with
            // the grid name.
            form["__EVENTTARGET"] = Regex.Match(Page, "__doPostBack\\('([^']*" + grid + ")'").Groups[1].Value;
            // The data is inserted as it stands, so callers must pass valid JSON.
            form["__EVENTARGUMENT"] = "{\"action\": \"" + action + "\", \"data\": " + data + "}";
            // The response replaces Page, so the next PostBack sends the fresh hidden fields.
            Page = client.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        public string Call(string method, string json)
        {
            // Returns the raw response body, which is JSON such as {"d":[...]}.
            return client.PostAsync(url + "/" + method, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        // The listed values of a field of the grid, comma-separated, the empty row for Add left out.
        public string Column(string grid, string field)
        {
            // '.' does not match line breaks, so this finds the table only when it is written on
            // one line. The lazy match stops at the first closing tag.
            string table = Regex.Match(Page, "<table id=\"[^\"]*" + grid + "\".*?</table>").Value;
            // Only non-empty values count, which drops the Add row and blank fields. After the
            // edit below, Type gives "x,y" because ANATR's Type is empty.
            return string.Join(",", Regex.Matches(table, "data-f=\"" + field + "\"[^>]*value=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }

    public class WorkproductTests : IClassFixture<Site>
    {
        const string Steel = "{\"Materialcode\": 1, \"Materialname\": \"Steel\", \"Productcode\": 10001, \"Productname\": \"ALFKI\"}";
        const string Wood = "{\"Materialcode\": 2, \"Materialname\": \"Wood\", \"Productcode\": 10002, \"Productname\": \"ANATR\"}";
        readonly Browser browser;

        public WorkproductTests(Site site)
        {
            browser = new Browser(site.Url);
        }

        [Fact]
        public void PageListsTheSeededProducts()
        {
            Assert.Contains("id=\"ctl00_form1\"", browser.Page);
            Assert.Equal("10001,10002", browser.Column("ProductGrid", "Productcode"));
            Assert.Equal("ALFKI,ANATR", browser.Column("ProductGrid", "Productname"));
        }

        [Fact]
        public void ProductAddEditAndDeleteChangeTheList()
        {
            browser.PostBack("ProductGrid", "endAdd", "{\"Productcode\": 10003, \"Productname\": \"BLAUS\", \"Type\": \"x\"}");
            // A new product is listed ahead of the seeded ones.
            Assert.Equal("10003,10001,10002", browser.Column("ProductGrid", "Productcode"));
            browser.PostBack("ProductGrid", "endEdit", "{\"Productcode\": 10001, \"Productname\": \"ALFKI2\", \"Type\": \"y\"}");
            Assert.Equal("BLAUS,ALFKI2,ANATR", browser.Column("ProductGrid", "Productname"));
            Assert.Equal("x,y", browser.Column("ProductGrid", "Type"));
            browser.PostBack("ProductGrid", "endDelete", "{\"Productcode\": 10002, \"Productname\": \"ANATR\", \"Type\": \"\"}");
            Assert.Equal("10003,10001", browser.Column("ProductGrid", "Productcode"));
        }

        [Fact]
        public void DeletingAnUnlistedProductLeavesTheList()
        {
            browser.PostBack("ProductGrid", "endDelete", "{\"Productcode\": 99999, \"Productname\": \"NONE\", \"Type\": \"\"}");
            Assert.Equal("10001,10002", browser.Column("ProductGrid", "Productcode"));
        }

        [Fact]
        public void MaterialsStayAndAreEditedAndDeletedByCode()
        {
            browser.PostBack("MaterialGrid", "endAdd", Steel);
            browser.PostBack("MaterialGrid", "endAdd", Wood);
            // Materials are listed newest first, and each shows its product's code.
            Assert.Equal("2,1", browser.Column("MaterialGrid", "Materialcode"));
            Assert.Equal("10002,10001", browser.Column("MaterialGrid", "Productcode"));
            browser.PostBack("MaterialGrid", "endEdit", Steel.Replace("Steel", "Iron"));
            Assert.Equal("Wood,Iron", browser.Column("MaterialGrid", "Materialname"));
            // The edit is matched by Materialcode, so Iron keeps code 1 and its place in the list.
            Assert.Equal("2,1", browser.Column("MaterialGrid", "Materialcode"));
            browser.PostBack("MaterialGrid", "endDelete", Wood);
            Assert.Equal("1", browser.Column("MaterialGrid", "Materialcode"));
        }

        [Fact]
        public void ButtonQueriesReturnsTheSelectedProductsMaterials()
        {
            browser.PostBack("MaterialGrid", "endAdd", Steel);
            browser.PostBack("MaterialGrid", "endAdd", Wood);
            // Selects product 10001, so only the Steel material is expected back.
            string answer = browser.Call("ButtonQueries", "{\"currentTarget\": \"Materials\", \"selectedRecord\": [{\"Productcode\": 10001, \"Productname\": \"ALFKI\", \"Type\": \"\"}], \"selectedIndex\": 0}");
            // The server serializes the result without spaces, hence the spaces are stripped from
            // Steel.
            Assert.Equal("{\"d\":[" + Steel.Replace(" ", "") + "]}", answer);
        }
    }
}
