/*
 * Test plumbing for the classroom site. A fixture starts the real server once for every test in
 * the "web" collection. A Browser class stands for one user and keeps that user's cookies. A base
 * class offers helpers that create users, classes and memberships through the site's own forms.
 * The fixture must exist before any Browser, because each browser takes its base address from it.
 * Helpers read ids out of the returned HTML with regular expressions, taking the first capture
 * group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Classroom.Web.Tests
{
    /// <summary>
    /// The web app served the README's way (serve.sh: nginx and fastcgi-mono-server4) on free ports.
    /// </summary>
    public sealed class WebAppFixture : IDisposable
    {
        /// <summary>
        /// The bash process running the serve script, kept so Dispose can signal it.
        /// </summary>
        readonly Process server;

        /// <summary>
        /// Five levels up from the test binaries' folder is the repository root, then the site's
        /// source folder; tests also use this path to check uploaded files on disk.
        /// </summary>
        public static string WebRoot { get; } = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "Classroom.Web"));

        public string Address { get; }

        /// <summary>
        /// Binding to port 0 makes the OS pick a free loopback port, which is read and then
        /// released for the server to take.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public WebAppFixture()
        {
            int port = FreePort();
            Address = "http://127.0.0.1:" + port;
            // The script path is quoted so that a WebRoot containing spaces still reaches bash as
            // one argument.
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(WebRoot, "serve.sh") + "\"");
            start.Environment["PORT"] = port.ToString();
            // The FastCGI side gets its own free port, separate from the public one.
            start.Environment["FCGI_PORT"] = FreePort().ToString();
            server = Process.Start(start);
            var deadline = DateTime.UtcNow.AddMinutes(3);
            using var client = new HttpClient();
            // Polls the root page every half second until it answers with a success status.
            // Connection failures are swallowed only while the deadline has not passed and the
            // server is still running; after that the exception escapes and the fixture fails.
            while (true)
            {
                try
                {
                    if (client.GetAsync(Address + "/").Result.IsSuccessStatusCode)
                        break;
                }
                catch (AggregateException) when (DateTime.UtcNow < deadline && !server.HasExited)
                {
                }
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            // SIGTERM goes to the script's process, which is then given up to ten seconds to exit.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(10000);
        }
    }

    /// <summary>
    /// Binding WebAppFixture to the "web" collection makes xUnit build one server for all tests in
    /// it.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebAppFixture>
    {
    }

    /// <summary>
    /// One person's browser: its own cookies, following redirects.
    /// </summary>
    public class Browser
    {
        readonly HttpClient client;

        public Uri Location { get; private set; }

        public Browser(WebAppFixture app)
        {
            // Each browser has its own cookie container, so users' sessions stay apart; the
            // default handler follows redirects, so responses are the final page.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(app.Address) };
        }

        public string Get(string path) => Read(client.GetAsync(path).Result);

        /// <summary>
        /// GetByteArrayAsync throws on a non-success status, so a failed download fails the test.
        /// </summary>
        public byte[] Download(string path) => client.GetByteArrayAsync(path).Result;

        /// <summary>
        /// Returns only the final status code, so error answers can be asserted without reading a
        /// body.
        /// </summary>
        public HttpStatusCode Status(string path) => client.GetAsync(path).Result.StatusCode;

        /// <summary>
        /// Sends the fields as a URL-encoded form in the given order.
        /// </summary>
        public string Post(string path, params (string Name, string Value)[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            foreach (var (name, value) in fields)
                form.Add(new KeyValuePair<string, string>(name, value));
            return Read(client.PostAsync(path, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>
        /// Each field goes in as a text part, then the bytes as the part named "file" with the
        /// given file name, as an upload form sends them.
        /// </summary>
        public string PostFile(string path, string fileName, byte[] file, params (string Name, string Value)[] fields)
        {
            var form = new MultipartFormDataContent();
            foreach (var (name, value) in fields)
                form.Add(new StringContent(value), name);
            form.Add(new ByteArrayContent(file), "file", fileName);
            return Read(client.PostAsync(path, form).Result);
        }

        /// <summary>
        /// Records the final URI after redirects in Location, then returns the body as text
        /// whatever the status was.
        /// </summary>
        string Read(HttpResponseMessage response)
        {
            Location = response.RequestMessage.RequestUri;
            return response.Content.ReadAsStringAsync().Result;
        }
    }

    [Collection("web")]
    public abstract class WebTest
    {
        protected readonly WebAppFixture app;

        protected WebTest(WebAppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Appends the first eight hex characters of a new GUID, so "teacher" becomes "teacher"
        /// plus eight characters and names stay distinct across tests and runs.
        /// </summary>
        protected static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// When nothing matches this returns an empty string, so callers that parse it fail at
        /// int.Parse.
        /// </summary>
        protected static string Find(string page, string pattern) => Regex.Match(page, pattern).Groups[1].Value;

        /// <summary>
        /// The user's id is read from their profile-edit link on the classes page.
        /// </summary>
        protected static int UserId(Browser browser) => int.Parse(Find(browser.Get("/Classroom/Classes"), @"/Classroom/EditProfile/(\d+)"));

        /// <summary>
        /// The teacher creates a class through the create form; returns its id.
        /// </summary>
        protected int CreateClass(Browser teacher, string name, string code, string cover = null)
        {
            // Without a cover, the class name plus ".png" is used as the upload name.
            teacher.PostFile("/Teacher/CreateNewClass", cover ?? name + ".png", new byte[] { 1, 2, 3 },
                ("Teacher_Id", UserId(teacher).ToString()), ("Name", name), ("ClassCode", code));
            // The id comes from the link whose text is exactly the name; the name goes into the
            // pattern unescaped, and Unique's letters and hex digits match literally.
            return int.Parse(Find(teacher.Get("/Classroom/Classes"), "/Classroom/ClassRoom/(\\d+)\">" + name + "<"));
        }

        /// <summary>
        /// The student asks to join by name and code, and the teacher accepts.
        /// </summary>
        protected void Join(Browser student, Browser teacher, string name, string code, int classId)
        {
            int studentId = UserId(student);
            // Joining goes by name and code, and the teacher's accept then needs the student's id
            // as S_id.
            student.Post("/Classroom/AddNewClass", ("StudentId", studentId.ToString()), ("Name", name), ("ClassCode", code));
            teacher.Get("/Teacher/Add/" + classId + "?S_id=" + studentId);
        }

        /// <summary>
        /// A teacher's new class and a student, who has joined it when accepted is true.
        /// </summary>
        protected (Browser Teacher, Browser Student, string Name, int ClassId) ClassWithStudent(bool accepted)
        {
            var teacher = SignUpAndLogIn(Unique("teacher"), "Teacher", "Ms Teacher");
            var student = SignUpAndLogIn(Unique("student"), "Student", "Sam Student");
            string name = Unique("Math");
            int classId = CreateClass(teacher, name, "M1");
            // With accepted false the student exists but has no membership in the class.
            if (accepted)
                Join(student, teacher, name, "M1", classId);
            return (teacher, student, name, classId);
        }

        /// <summary>
        /// Signs a new user up through the sign-up form and logs them in; returns their browser.
        /// </summary>
        protected Browser SignUpAndLogIn(string userName, string type, string name = null)
        {
            var browser = new Browser(app);
            // Every user gets the same password, so logging in needs only the user name; a small
            // file goes with the sign-up as the picture.
            browser.PostFile("/Classroom/ClassRoomSignUp", userName + ".png", new byte[] { 137, 80, 78, 71 },
                ("UserName", userName), ("Password", "secret"), ("Name", name ?? userName), ("Type", type));
            // Logging in from the same browser puts the session cookie in its container.
            browser.Post("/Classroom/ClassRoomLogIn", ("UserName", userName), ("Password", "secret"));
            return browser;
        }
    }
}
