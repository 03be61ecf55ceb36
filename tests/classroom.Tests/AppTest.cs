/*
 * Harness for driving the mobile app in-process against a separately started portal server.
 * PortalFixture launches the built Portal.dll with dotnet on a free port and waits until it
 * accepts TCP connections. It also collects the portal's standard output, so tests can check what
 * the portal received. AppTest gives each test object a fresh device folder and routes the console
 * into a log. It starts the app through Host and feeds it text commands, settling the host after
 * each command so the returned screen reflects the command's effects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace classroom.Tests
{
    /// <summary>
    /// The portal stand-in, started on a free port of 127.0.0.1 for the tests' run.
    /// </summary>
    public sealed class PortalFixture : IDisposable
    {
        readonly Process process;
        /// <summary>
        /// Filled by the output event on a background thread, so every read and write of it takes
        /// its lock.
        /// </summary>
        readonly StringBuilder output = new StringBuilder();

        public string Address { get; }

        public PortalFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Address = "http://127.0.0.1:" + port;
            // The DLL is found by swapping this project's path segment for stubs/Portal in the
            // build output folder, keeping the same configuration and framework subfolders.
            string dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "classroom.Tests"), Path.Combine("stubs", "Portal")), "Portal.dll");
            var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardOutput = true };
            start.Environment["PORTAL_PORT"] = port.ToString();
            process = Process.Start(start);
            // Lines arrive only after BeginOutputReadLine, so the handler is attached first; at
            // end of stream e.Data is null and adds an empty line.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            var deadline = DateTime.UtcNow.AddSeconds(30);
            // Retries a TCP connect every 200 ms; once the deadline passes, the SocketException is
            // no longer caught and the fixture fails.
            while (true)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        break;
                }
                catch (SocketException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>
        /// Kill(true) ends the whole process tree.
        /// </summary>
        public void Dispose() => process.Kill(true);
    }

    [CollectionDefinition("portal")]
    public class PortalCollection : ICollectionFixture<PortalFixture>
    {
    }

    /// <summary>
    /// The app on the phone stand-in against the portal stand-in; one device per test.
    /// </summary>
    [Collection("portal")]
    public abstract class AppTest
    {
        protected readonly PortalFixture portal;
        /// <summary>
        /// What the phone prints: alerts, and what the device stand-ins and the app write.
        /// </summary>
        protected readonly TextWriter output;
        /// <summary>
        /// The buffer behind output; Printed reads it under a lock on output.
        /// </summary>
        readonly StringWriter log = new StringWriter();

        protected string Printed
        {
            get { lock (output) return log.ToString(); }
        }
        protected Host host;

        protected AppTest(PortalFixture portal)
        {
            this.portal = portal;
            output = TextWriter.Synchronized(log);
            // Each test object gets a new random folder, so devices share no stored state between
            // tests, while starts within one test reuse it.
            Environment.SetEnvironmentVariable("CLASSROOM_DEVICE_DIR", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            // Console output from anywhere in the process, the app included, lands in this test's
            // log.
            Console.SetOut(output);
        }

        /// <summary>
        /// Starts the app, as a phone does, on the same device as any start before it.
        /// </summary>
        protected string Start(string apiUrl = null)
        {
            // By default the API URL is the portal's mobile API; a test may pass an unreachable
            // one to make sends fail.
            Environment.SetEnvironmentVariable("CLASSROOM_API_URL", apiUrl ?? portal.Address + "/API/Mobile/");
            Environment.SetEnvironmentVariable("CLASSROOM_PORTAL", portal.Address);
            // Each call builds a new host on the same device folder, so stored state from an
            // earlier start carries over.
            host = new Host(output);
            return host.Settle();
        }

        /// <summary>
        /// Returns the screen after the last command, or null when no commands are given.
        /// </summary>
        protected string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
            {
                host.Execute(command);
                screen = host.Settle();
            }
            return screen;
        }

        /// <summary>
        /// Settles at least once, then keeps settling until the condition holds or 15 seconds pass;
        /// it never throws, so callers assert afterwards.
        /// </summary>
        protected void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            do
                host.Settle();
            while (!condition() && DateTime.UtcNow < deadline);
        }

        /// <summary>
        /// Waits for the page to come up, as a person waits for the screen to change.
        /// </summary>
        protected T Page<T>() where T : Xamarin.Forms.Page
        {
            // If the wait timed out, Assert.IsType fails and reports the page actually shown.
            WaitFor(() => host.CurrentPage is T);
            return Assert.IsType<T>(host.CurrentPage);
        }

        protected void Shows(string text)
        {
            WaitFor(() => host.Render().Contains(text));
            Assert.Contains(text, host.Render());
        }

        protected string SignIn(string id = "sam", string password = "classroom1") =>
            Do("type ID = " + id, "type PASSWORD = " + password, "tap LOG IN");
    }
}
