using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>The site started by scripts/start.sh on its own port with a fresh data file, shared by the tests.</summary>
    public class Site : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly int Port = FreePort();
        public readonly string Dir;

        public Site()
        {
            Dir = Path.Combine(Path.GetTempPath(), "webdisk-test-" + Port);
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
            string output = Run("bash", Root + "/scripts/start.sh " + Port + " " + Dir);
            Assert.Contains("running", output);
        }

        /// <summary>A port free on 127.0.0.1 whose FastCGI twin (port + 10000, see scripts/start.sh) is free too.</summary>
        static int FreePort()
        {
            for (int port = 18000 + Process.GetCurrentProcess().Id % 1000; ; port++)
            {
                try
                {
                    foreach (int p in new[] { port, port + 10000 })
                    {
                        var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, p);
                        l.Start();
                        l.Stop();
                    }
                    return port;
                }
                catch (System.Net.Sockets.SocketException) { }
            }
        }

        static string FindRoot()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "Webdisk.csproj"))) d = Path.GetDirectoryName(d);
            return d;
        }

        public static string Run(string file, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>Runs SQL against the site's data file and returns sqlite3's output.</summary>
        public string Sql(string sql)
        {
            return Run("sqlite3", Dir + "/App_Data/webdisk.db \"" + sql.Replace("\"", "\\\"") + "\"").Trim();
        }

        public Browser Browser() { return new Browser("http://127.0.0.1:" + Port + "/"); }

        /// <summary>Logs in at admin/index.aspx. The captcha picture's code travels in the CheckCode cookie, encrypted as
        /// Tools.Encrypt does; the test reads it from there as a person reads it from the picture.</summary>
        public Browser Admin(string name = "admin", string password = "admin888")
        {
            Browser b = Browser();
            b.Get("admin/index.aspx");
            b.GetBytes("ValidateCode.aspx");
            b.Post(new Dictionary<string, string> { { "username", name }, { "Password", password }, { "ValidateCode", Des(b.Cookie("CheckCode"), false) } }, "Button");
            return b;
        }

        /// <summary>Tools.Encrypt / Tools.Decrypt of the site: DES with key and IV "CHANGEME", as hex.</summary>
        public static string Des(string text, bool encrypt)
        {
            var des = new System.Security.Cryptography.DESCryptoServiceProvider { Key = System.Text.Encoding.ASCII.GetBytes("CHANGEME"), IV = System.Text.Encoding.ASCII.GetBytes("CHANGEME") };
            if (encrypt)
            {
                byte[] b = System.Text.Encoding.UTF8.GetBytes(text);
                return BitConverter.ToString(des.CreateEncryptor().TransformFinalBlock(b, 0, b.Length)).Replace("-", "");
            }
            byte[] h = new byte[text.Length / 2];
            for (int i = 0; i < h.Length; i++) h[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return System.Text.Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(h, 0, h.Length));
        }

        /// <summary>Registers a user through reg.aspx and returns a browser logged in as that user.</summary>
        public Browser NewUser(string name, string password = "secret1")
        {
            Browser b = Browser();
            b.Get("reg.aspx");
            b.Post(new Dictionary<string, string> { { "username", name }, { "Password1", password }, { "Password2", password }, { "uquestion", "q" }, { "uanswer", "a" }, { "email", name + "@example.com" }, { "sex", "男" } }, "Submit1");
            Assert.Contains("注册成功", b.Html);
            Assert.True(b.Login(name, password), b.Html);
            return b;
        }

        public void Dispose() { Run("bash", Root + "/scripts/start.sh stop " + Port); }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    /// <summary>A browser: keeps cookies, GETs pages and posts their forms back with their hidden fields.</summary>
    public class Browser
    {
        readonly HttpClient http;
        readonly CookieContainer cookies = new CookieContainer();
        public string Html = "";
        public string Url = "";

        /// <summary>A new browser that carries over only the named cookies of this one (a browser coming back later).</summary>
        public Browser WithCookies(params string[] names)
        {
            Browser b = new Browser(http.BaseAddress.ToString());
            foreach (string n in names) b.cookies.Add(http.BaseAddress, new Cookie(n, Cookie(n)));
            return b;
        }

        public Browser(string baseUrl)
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = true }) { BaseAddress = new Uri(baseUrl) };
        }

        public string Get(string url)
        {
            HttpResponseMessage r = http.GetAsync(url).Result;
            Url = r.RequestMessage.RequestUri.ToString();
            return Html = r.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the current page's form back with its hidden fields, the given fields and the named button.</summary>
        public string Post(Dictionary<string, string> fields, string button = null)
        {
            return Send(new FormUrlEncodedContent(Form(fields, button)));
        }

        /// <summary>Posts the current page's form back as multipart/form-data, with the given files (name, bytes) under fileField.</summary>
        public string PostFiles(Dictionary<string, string> fields, string fileField, Dictionary<string, byte[]> files)
        {
            var content = new MultipartFormDataContent();
            foreach (var f in Form(fields, null)) content.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files) content.Add(new ByteArrayContent(f.Value), fileField, f.Key);
            return Send(content);
        }

        /// <summary>GETs a URL and returns its body as bytes (downloads), sending the referer when given.</summary>
        public byte[] GetBytes(string url, string referer = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (referer != null) request.Headers.Referrer = new Uri(http.BaseAddress, referer);
            return http.SendAsync(request).Result.Content.ReadAsByteArrayAsync().Result;
        }

        Dictionary<string, string> Form(Dictionary<string, string> fields, string button)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attr(m.Value, "name"), value = Attr(m.Value, "value");
                if (name != null) form[name] = HttpUtility.HtmlDecode(value ?? "");
            }
            foreach (var f in fields) form[f.Key] = f.Value;
            if (button != null) form[button] = "submit";
            return form;
        }

        string Send(HttpContent content)
        {
            Match action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            Uri target = new Uri(new Uri(Url), action.Success ? HttpUtility.HtmlDecode(action.Groups[1].Value) : Url);
            HttpResponseMessage r = http.PostAsync(target, content).Result;
            Url = r.RequestMessage.RequestUri.ToString();
            return Html = r.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The fields the current page's form sends as a browser would: text, the ticked radio (the last one
        /// ticked in a group) and check boxes, text areas, the selected option.</summary>
        public Dictionary<string, string> Fields()
        {
            var f = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower(), value = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
                if (name == null) continue;
                if (type == "text" || type == "password" || type == "hidden") f[name] = value;
                else if ((type == "radio" || type == "checkbox") && m.Value.Contains("checked")) f[name] = value == "" ? "on" : value;
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                f[m.Groups[1].Value] = Regex.Replace(HttpUtility.HtmlDecode(m.Groups[2].Value), "^\r?\n", "");
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                Match o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!o.Success) o = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
                if (o.Success) f[m.Groups[1].Value] = HttpUtility.HtmlDecode(o.Groups[1].Value);
            }
            return f;
        }

        /// <summary>Logs in through the login box of index.aspx; true when the site goes on to the workspace.</summary>
        public bool Login(string name, string password, string save = "30")
        {
            Get("index.aspx");
            Post(new Dictionary<string, string> { { "login1$username", name }, { "login1$Password", password }, { "login1$save", save }, { "login1$ImageButton1.x", "1" }, { "login1$ImageButton1.y", "1" } });
            return Html.Contains("window.parent.location='webfile.aspx'");
        }

        public string Cookie(string name)
        {
            Cookie c = cookies.GetCookies(http.BaseAddress)[name];
            return c == null ? null : c.Value;
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
