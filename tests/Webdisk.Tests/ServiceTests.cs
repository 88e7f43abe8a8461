/*
 * Drives the SOAP services with a small hand-made client, Soap, and checks the answers against the
 * files under userfiles and the rows in the database. Soap posts SOAP 1.1 envelopes and keeps
 * cookies, so a UserLogin call's session authorizes the calls after it. An upload first calls
 * fileCreate, whose task id then goes with each fileUPLoad chunk. Paths, other users' files and
 * tasks, and admin tokens are tried in ways that must be refused. The administrator pages
 * (admin_clean) are driven through Browser, and the JSON page base through a copied page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Webdisk.Tests
{
    /// <summary>The web services (Service.asmx for the desktop client, ServiceOut.asmx for storage servers), admin_clean and the JSON page base.</summary>
    [Collection("site")]
    public class ServiceTests
    {
        readonly Site site;
        public ServiceTests(Site site) { this.site = site; }

        /// <summary>
        /// The namespace of each method element, its arguments and its result element. It also
        /// forms the SOAPAction header.
        /// </summary>
        static readonly XNamespace Ns = "webdisk Service";
        static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>A SOAP 1.1 client of one .asmx that keeps its cookies (the session and the login) between calls.</summary>
        class Soap
        {
            readonly HttpClient http;
            readonly string url;
            /// <summary>
            /// Public so the login cookies can be inspected after UserLogin and Exit.
            /// </summary>
            public readonly CookieContainer Cookies = new CookieContainer();
            public Soap(Site site, string asmx)
            {
                // Redirects are not followed, so an answer such as a move to a login page comes
                // back as a non-200 response and Call returns null instead of parsing HTML.
                http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
                url = "http://127.0.0.1:" + site.Port + "/" + asmx;
            }

            /// <summary>Calls method with (name, value) pairs; the result element, or null when the answer is no SOAP answer (a redirect, a fault).</summary>
            public XElement Call(string method, params object[] args)
            {
                XElement call = new XElement(Ns + method);
                // Arguments come in name, value pairs: ("path", "a/", "name", "docs") makes a
                // <path> and a <name> element.
                for (int i = 0; i < args.Length; i += 2)
                {
                    object v = args[i + 1];
                    // byte[] values are sent as base64 and bools as lower-case "true"/"false", the
                    // forms SOAP's base64Binary and boolean types expect.
                    call.Add(new XElement(Ns + (string)args[i], v is byte[] ? Convert.ToBase64String((byte[])v) : v is bool ? v.ToString().ToLower() : v.ToString()));
                }
                string body = new XDocument(new XElement(Env + "Envelope", new XElement(Env + "Body", call))).ToString();
                var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, "text/xml") };
                // SOAP 1.1 wants the action quoted: the namespace, a slash and the method.
                request.Headers.Add("SOAPAction", "\"webdisk Service/" + method + "\"");
                HttpResponseMessage r = http.SendAsync(request).Result;
                // Any status other than 200, a SOAP fault's 500 included, gives null.
                if (r.StatusCode != HttpStatusCode.OK) return null;
                // The result element is named after the method with "Result" appended. It is null
                // when the answer holds no such element.
                return XDocument.Parse(r.Content.ReadAsStringAsync().Result).Descendants(Ns + method + "Result").FirstOrDefault();
            }

            public string Text(string method, params object[] args)
            {
                XElement e = Call(method, args);
                return e == null ? null : e.Value;
            }

            /// <summary>fileSummary: name and size of each folder and file in path.</summary>
            public Dictionary<string, long> List(string path)
            {
                // Sizes are parsed as long, so files above 2 G still fit.
                return Call("fileSummary", "path", path).Descendants(Ns + "FileDetail")
                    .ToDictionary(d => d.Element(Ns + "FileName").Value, d => long.Parse(d.Element(Ns + "Size").Value));
            }

            /// <summary>The chunked upload: fileCreate, then the data in chunks of the given sizes; the task's id.</summary>
            public int Upload(string folder, string name, byte[] data, params int[] chunks)
            {
                // fileCreate announces the whole size and a single thread. Its answer carries the
                // new task's id in ResultElement/ID.
                int id = int.Parse(Call("fileCreate", "path", folder, "threads", 1, "name", name, "suffix", Path.GetExtension(name), "size", data.Length, "covert", false).Element(Ns + "ResultElement").Element(Ns + "ID").Value);
                int position = 0;
                foreach (int n in chunks)
                {
                    // Each chunk is sent at the running position: chunks 1000 and 2000 of 3000
                    // bytes send bytes 0–999 at 0, then 1000–2999 at 1000. Each must answer "0".
                    Assert.Equal("0", Text("fileUPLoad", "fileid", id, "position", position, "threadid", 0, "buffer", data.Skip(position).Take(n).ToArray()));
                    position += n;
                }
                return id;
            }
        }

        /// <summary>A user registered through the pages and logged in to Service.asmx.</summary>
        Soap Client(string name)
        {
            site.NewUser(name);
            Soap c = new Soap(site, "Service.asmx");
            // A successful login answers with the user's name followed by a backtick.
            Assert.StartsWith(name + "`", c.Text("UserLogin", "user", name, "pass", "secret1"));
            return c;
        }

        string Disk(string path) { return site.Dir + "/userfiles/" + path; }

        /// <summary>The administrator logged in through admin/index.aspx (the captcha read from its cookie).</summary>
        Browser Admin()
        {
            Browser a = site.Admin();
            Assert.Contains("admin_index.aspx", a.Html);
            return a;
        }

        [Fact]
        public void LoginListNewFolderAndExit()
        {
            site.NewUser("ws_login");
            Soap c = new Soap(site, "Service.asmx");
            // A wrong password answers "0" and sets no login.
            Assert.Equal("0", c.Text("UserLogin", "user", "ws_login", "pass", "wrong99"));
            Assert.StartsWith("ws_login``", c.Text("UserLogin", "user", "ws_login", "pass", "secret1"));
            Assert.Equal("1.4", c.Text("CheckVer"));
            Assert.Equal("0", c.Text("NewDir", "path", "ws_login/", "name", "docs"));
            Assert.True(Directory.Exists(Disk("ws_login/docs")));
            Assert.Equal(new[] { "docs" }, c.List("ws_login/").Keys);
            Assert.Equal("1", c.Text("Exit"));
            // After Exit, the same client gets no SOAP answer to a call that needs a login.
            Assert.Null(c.Call("fileSummary", "path", "ws_login/"));
        }

        [Fact]
        public void ExitRemovesTheLoginCookies()
        {
            Soap c = Client("ws_bye");
            Uri site1 = new Uri("http://127.0.0.1:" + site.Port + "/");
            // Login leaves the typassword cookie in the client's jar, and Exit must remove it
            // along with tyusername.
            Assert.NotNull(c.Cookies.GetCookies(site1)["typassword"]);
            Assert.Equal("1", c.Text("Exit"));
            Assert.Null(c.Cookies.GetCookies(site1)["typassword"]);
            Assert.Null(c.Cookies.GetCookies(site1)["tyusername"]);
        }

        [Fact]
        public void UploadInTwoChunksAndDownloadByteForByte()
        {
            Soap c = Client("ws_up");
            c.Text("NewDir", "path", "ws_up/", "name", "docs");
            // (byte)(i * 7) wraps modulo 256 (i = 37 gives 3), so the data is not a plain counting
            // pattern and misplaced chunks would show.
            byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            int id = c.Upload("ws_up/docs", "data.bin", data, 1000, 2000);
            // A finished upload's row is removed from UPTasks.
            Assert.Equal("0", site.Sql("select count(*) from UPTasks where ID=" + id));
            Assert.Equal(3000, c.List("ws_up/docs")["data.bin"]);
            // fileDownload answers in base64, which must equal the sent bytes.
            Assert.Equal(data, Convert.FromBase64String(c.Text("fileDownload", "fileid", "ws_up/docs/data.bin", "position", 0, "length", 3000)));
            Assert.Equal("3000", c.Text("GetDirSize", "path", "ws_up/docs"));
        }

        [Fact]
        public void UploadAFileWhoseNameHasNoDot()
        {
            Soap c = Client("ws_nodot");
            c.Text("NewDir", "path", "ws_nodot/", "name", "docs");
            // Path.GetExtension gives "" for README, so the suffix is sent empty.
            c.Upload("ws_nodot/docs", "README", Encoding.ASCII.GetBytes("read me"), 7);
            Assert.Equal("read me", File.ReadAllText(Disk("ws_nodot/docs/README")));
            Assert.Equal(7, c.List("ws_nodot/docs")["README"]);
        }

        [Fact]
        public void RenameAndCopy()
        {
            Soap c = Client("ws_ren");
            c.Text("NewDir", "path", "ws_ren/", "name", "docs");
            c.Text("NewDir", "path", "ws_ren/", "name", "keep");
            c.Upload("ws_ren/docs", "a.txt", Encoding.ASCII.GetBytes("hello"), 5);
            Assert.Equal("0", c.Text("RenameFile", "src", "ws_ren/docs/a.txt", "obj", "ws_ren/docs/b.txt"));
            Assert.Equal(new[] { "b.txt" }, c.List("ws_ren/docs").Keys);
            // Renaming also works on a folder, and its contents follow it.
            Assert.Equal("0", c.Text("RenameFile", "src", "ws_ren/docs", "obj", "ws_ren/papers"));
            Assert.Equal(new[] { "b.txt" }, c.List("ws_ren/papers").Keys);
            Assert.Equal("0", c.Text("CopyFile", "src", "ws_ren/papers/b.txt", "obj", "ws_ren/keep/b.txt"));
            Assert.Equal(new[] { "b.txt" }, c.List("ws_ren/keep").Keys);
            // A copy leaves the source in place.
            Assert.Equal(new[] { "b.txt" }, c.List("ws_ren/papers").Keys);
            Assert.Equal("hello", File.ReadAllText(Disk("ws_ren/keep/b.txt")));
        }

        [Fact]
        public void CopyAFileIntoAFolder()
        {
            Soap c = Client("ws_cpy");
            c.Text("NewDir", "path", "ws_cpy/", "name", "docs");
            c.Text("NewDir", "path", "ws_cpy/", "name", "keep");
            c.Upload("ws_cpy/docs", "a.txt", Encoding.ASCII.GetBytes("hello"), 5);
            // A target ending in "/" copies into that folder under the file's own name.
            Assert.Equal("0", c.Text("CopyFile", "src", "ws_cpy/docs/a.txt", "obj", "ws_cpy/keep/"));
            Assert.Equal("hello", File.ReadAllText(Disk("ws_cpy/keep/a.txt")));
            Assert.Equal(new[] { "a.txt" }, c.List("ws_cpy/keep").Keys);
            Assert.Equal("hello", File.ReadAllText(Disk("ws_cpy/docs/a.txt")));
            // the target's last part is dropped as the record's folder drops it: the listed copy is the one on disk
            c.Text("NewDir", "path", "ws_cpy/", "name", "more");
            Assert.Equal("0", c.Text("CopyFile", "src", "ws_cpy/docs/a.txt", "obj", "ws_cpy/more/b.txt"));
            // The target name b.txt is ignored, and the copy keeps the name a.txt.
            Assert.Equal(new[] { "a.txt" }, c.List("ws_cpy/more").Keys);
            Assert.Equal("hello", File.ReadAllText(Disk("ws_cpy/more/a.txt")));
        }

        [Fact]
        public void MoveAndDelete()
        {
            Soap c = Client("ws_mov");
            c.Text("NewDir", "path", "ws_mov/", "name", "docs");
            c.Text("NewDir", "path", "ws_mov/", "name", "arch");
            c.Upload("ws_mov/docs", "a.txt", Encoding.ASCII.GetBytes("one"), 3);
            c.Upload("ws_mov/docs", "b.txt", Encoding.ASCII.GetBytes("two"), 3);
            Assert.Equal("0", c.Text("MoveFile", "src", "ws_mov/docs/a.txt", "obj", "ws_mov/arch/"));
            Assert.Equal(new[] { "a.txt" }, c.List("ws_mov/arch").Keys);
            Assert.True(File.Exists(Disk("ws_mov/arch/a.txt")));
            // Moving a folder onto another folder's path, without a trailing slash, puts it inside
            // that folder.
            Assert.Equal("0", c.Text("MoveFile", "src", "ws_mov/arch", "obj", "ws_mov/docs"));
            Assert.Equal(new[] { "arch", "b.txt" }, c.List("ws_mov/docs").Keys);
            Assert.Equal(new[] { "a.txt" }, c.List("ws_mov/docs/arch").Keys);
            Assert.Equal("3", c.Text("filesDelete", "filesid", "ws_mov/docs/b.txt"));
            Assert.False(File.Exists(Disk("ws_mov/docs/b.txt")));
            Assert.Equal(new[] { "arch" }, c.List("ws_mov/docs").Keys);
        }

        [Fact]
        public void MovingAFolderOntoOneOfTheSameNameLeavesItAndItsRecords()
        {
            Soap c = Client("ws_same");
            c.Text("NewDir", "path", "ws_same/", "name", "docs");
            c.Text("NewDir", "path", "ws_same/", "name", "arch");
            c.Text("NewDir", "path", "ws_same/docs/", "name", "sub");
            c.Text("NewDir", "path", "ws_same/arch/", "name", "sub");
            c.Upload("ws_same/docs/sub", "a.txt", Encoding.ASCII.GetBytes("one"), 3);
            // A folder of the same name already exists at the target, so nothing moves and both
            // folders keep their files and records.
            c.Text("MoveFile", "src", "ws_same/docs/sub", "obj", "ws_same/arch");
            Assert.True(File.Exists(Disk("ws_same/docs/sub/a.txt")));
            Assert.Equal(new[] { "sub" }, c.List("ws_same/docs").Keys);
            Assert.Equal(new[] { "a.txt" }, c.List("ws_same/docs/sub").Keys);
            Assert.Equal(new[] { "sub" }, c.List("ws_same/arch").Keys);
            Assert.Empty(c.List("ws_same/arch/sub"));
        }

        [Fact]
        public void CallsWithoutLoginOrWithPathsOutsideTheSpaceAreRefused()
        {
            // Without a login there is no SOAP answer at all.
            Assert.Null(new Soap(site, "Service.asmx").Call("NewDir", "path", "ws_out/", "name", "docs"));
            Soap c = Client("ws_out");
            // A path leading out of the user's space with ".." answers "-1" and creates nothing.
            Assert.Equal("-1", c.Text("NewDir", "path", "ws_out/../", "name", "evil"));
            Assert.False(Directory.Exists(Disk("evil")));
            // A download from outside the space answers an empty string rather than file data.
            Assert.Equal("", c.Text("fileDownload", "fileid", "ws_out/../../Web.config", "position", 0, "length", 10));
            Assert.Equal("-1", c.Text("RenameFile", "src", "ws_out/..", "obj", "ws_out/x"));
        }

        [Fact]
        public void CallsOnAnotherUsersFilesOrUploadTasksAreRefused()
        {
            Soap owner = Client("ws_mine");
            owner.Text("NewDir", "path", "ws_mine/", "name", "docs");
            owner.Upload("ws_mine/docs", "a.txt", Encoding.ASCII.GetBytes("mine"), 4);
            // A second task is made and never uploaded, so another user can be tried against it.
            XElement task = owner.Call("fileCreate", "path", "ws_mine/docs", "threads", 1, "name", "b.txt", "suffix", ".txt", "size", 4, "covert", false);
            int id = int.Parse(task.Element(Ns + "ResultElement").Element(Ns + "ID").Value);

            Assert.Null(new Soap(site, "Service.asmx").Call("fileUPLoad", "fileid", id, "position", 0, "threadid", 0, "buffer", Encoding.ASCII.GetBytes("anon")));
            Soap other = Client("ws_other");
            // Another user's chunk is refused with "-1". No thread-0 part file appears, and Loaded
            // stays 0.
            Assert.Equal("-1", other.Text("fileUPLoad", "fileid", id, "position", 0, "threadid", 0, "buffer", Encoding.ASCII.GetBytes("othr")));
            Assert.False(File.Exists(Disk("ws_mine/docs/b.txt.thd0")));
            Assert.Equal("0", site.Sql("select Loaded from UPTasks where ID=" + id));

            Assert.Equal("", other.Text("fileDownload", "fileid", "ws_mine/docs/a.txt", "position", 0, "length", 4));
            other.Text("filesDelete", "filesid", "ws_mine/docs/a.txt");
            Assert.True(File.Exists(Disk("ws_mine/docs/a.txt")));
            Assert.Equal("-1", other.Text("RenameFile", "src", "ws_mine/docs/a.txt", "obj", "ws_mine/docs/c.txt"));
            Assert.Equal("-1", other.Text("MoveFile", "src", "ws_mine/docs/a.txt", "obj", "ws_other/"));
            Assert.Equal("-1", other.Text("NewDir", "path", "ws_mine/", "name", "x"));
            // fileCreate reports its refusal as "-1" in the Ending element.
            Assert.Equal("-1", other.Call("fileCreate", "path", "ws_mine/docs", "threads", 1, "name", "d.txt", "suffix", ".txt", "size", 4, "covert", false).Element(Ns + "Ending").Value);
            Assert.True(File.Exists(Disk("ws_mine/docs/a.txt")));
            Assert.Equal("mine", File.ReadAllText(Disk("ws_mine/docs/a.txt")));
            Assert.Equal(new[] { "a.txt" }, owner.List("ws_mine/docs").Keys);
        }

        [Fact]
        public void ServiceOutAnswersAValidAdminTokenAndRefusesAWrongOne()
        {
            site.NewUser("ws_svc");
            // a storage group whose folder is on this server, as another server's admin_clean would clean it
            Directory.CreateDirectory(site.Dir + "/store/ws_svc");
            Directory.CreateDirectory(site.Dir + "/store/ws_gone");
            // The group's TeamPath points at the store folder on this server. ws_svc matches a
            // user and ws_gone matches none.
            site.Sql("insert into team (Team, TeamPath, TeamFolder, TeamURL, TeamHide) values ('ws_store', '" + site.Dir + "/store/', '', 'storage.example:80', '1')");
            string id = site.Sql("select id from team where Team='ws_store'");

            Soap wrong = new Soap(site, "ServiceOut.asmx");
            // Site.Des makes the encrypted "name|password" token the service checks. This one
            // holds a wrong password.
            string bad = Site.Des("admin|wrong", true);
            Assert.Equal("false", wrong.Text("Admin_Check", "add", bad));
            Assert.Equal("0", wrong.Text("Admin_ClearDir", "id", id, "add", bad));
            // With the wrong token, the clear answers "0" and removes nothing.
            Assert.True(Directory.Exists(site.Dir + "/store/ws_gone"));

            Soap admin = new Soap(site, "ServiceOut.asmx");
            string token = Site.Des("admin|admin888", true);
            Assert.Equal("true", admin.Text("Admin_Check", "add", token));
            // A valid token clears the folder that has no user and keeps the folder that belongs
            // to one.
            Assert.Equal("1", admin.Text("Admin_ClearDir", "id", id, "add", token));
            Assert.False(Directory.Exists(site.Dir + "/store/ws_gone"));
            Assert.True(Directory.Exists(site.Dir + "/store/ws_svc"));
        }

        [Fact]
        public void AdminCleanRemovesOrphanFoldersStaleRecordsAndTemporaryFiles()
        {
            Soap c = Client("ws_clean");
            c.Text("NewDir", "path", "ws_clean/", "name", "docs");
            c.Upload("ws_clean/docs", "kept.txt", Encoding.ASCII.GetBytes("kept"), 4);
            c.Upload("ws_clean/docs", "lost.txt", Encoding.ASCII.GetBytes("lost"), 4);
            // Deleting the file on disk leaves a record with no file behind it.
            File.Delete(Disk("ws_clean/docs/lost.txt"));
            // A folder under userfiles that belongs to no user.
            Directory.CreateDirectory(Disk("ws_nobody/sub"));
            Directory.CreateDirectory(site.Dir + "/temp/upload");
            Browser a = Admin();
            // Both group lists are set to the "not specified" choice and both dates are left
            // empty, so each clean covers everything.
            var all = new Dictionary<string, string> { { "team", "不指定" }, { "team1", "不指定" }, { "updatedate", "" }, { "updatedate1", "" } };

            // The page is loaded before each button so every post starts from a fresh form.
            a.Get("admin/admin_clean.aspx");
            a.Post(all, "Submit1");
            // The report must count at least one folder removed, and the user's own folder stays.
            Assert.Matches("共清理[1-9][0-9]*个无用目录", a.Html);
            Assert.False(Directory.Exists(Disk("ws_nobody")));
            Assert.True(Directory.Exists(Disk("ws_clean/docs")));

            a.Get("admin/admin_clean.aspx");
            a.Post(all, "Submit2");
            Assert.Matches("共清理[1-9][0-9]*条记录", a.Html);
            // Only the record whose file still exists is kept, along with the folder's record.
            Assert.Equal("kept.txt", site.Sql("select FileName from AllPath where UserName='ws_clean' and FileName<>''"));
            Assert.Equal("docs", site.Sql("select DirName from AllPath where UserName='ws_clean' and DirName<>''"));

            a.Get("admin/admin_clean.aspx");
            a.Post(all, "Submit3");
            Assert.Contains("临时文件清理完成", a.Html);
            // The whole temp folder is removed, not just its upload subfolder.
            Assert.False(Directory.Exists(site.Dir + "/temp"));
        }

        [Fact]
        public void JsonBasePageParsesTheRequestJsonAndAnswersJson()
        {
            // a page deriving from JsonHelper.JsonBasePage, put into the site as a program's page would be
            File.Copy(Site.Root + "/tests/Webdisk.Tests/json_echo.aspx", site.Dir + "/json_echo.aspx", true);
            Browser b = site.Browser();
            // The answer is single-quoted JSON with inner quotes escaped. next is n + 1 (41 gives
            // 42), and ajax is true because a json parameter was given.
            Assert.Equal("{'name':'Li \\'Ming\\'','next':42,'ajax':true,'at':'2020-01-02T03:04:05'}", b.Get("json_echo.aspx?json=" + Uri.EscapeDataString("{\"act\":\"Echo\",\"name\":\"Li 'Ming'\",\"n\":41}")));
            // 41.5 is read as 41.5 (rounded to 42) under a culture whose decimal mark is a comma too
            Assert.Contains("'next':43,", b.Get("json_echo.aspx?culture=de-DE&json=" + Uri.EscapeDataString("{\"act\":\"Echo\",\"n\":41.5}")));
            // Without a json parameter, the page is served as a plain page with ajax false.
            Assert.Contains("plain page, ajax=False", b.Get("json_echo.aspx"));
        }
    }
}
