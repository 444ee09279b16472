/*
 * Runs the real Updater.exe end to end and checks how it handles a running PingPlayer.exe and a
 * downloaded engage.zip. RunUpdate prepares a fresh temporary folder, points base.props at an
 * HttpListener on a free loopback port, and starts PingPlayer. It then runs the Updater under mono
 * and waits until pingplayer.txt shows a second start. A background thread answers each request
 * until the finally block closes the listener. The last test drives PingProperties directly by
 * switching the process's current directory to a folder holding base.props and ping.props.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ionic.Zip;
using PingPlayer;
using Xunit;

namespace EnterpriseApplications.Tests
{
    /// <summary>
    /// Job 1 through the real Updater.exe, run by Mono in a folder of its own with the PingPlayer
    /// stand-in and an update server on 127.0.0.1; job 2 through PingProperties.
    /// </summary>
    public class UpdaterTests
    {
        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a folder name
            // of its own.
            string folder = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The probe is stopped at once so the
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Serves engage.zip from 127.0.0.1 (404 when zip is null) while the Updater runs in a
        /// folder holding it, DotNetZip.dll, the PingPlayer stand-in (started first) and base.props.
        /// Returns the folder and the pids that pingplayer.txt recorded.
        /// </summary>
        private static string RunUpdate(byte[] zip, out Process oldPlayer, out int[] pids)
        {
            string folder = NewFolder();
            foreach (string file in new[] { "Updater.exe", "DotNetZip.dll", "PingPlayer.exe" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            int port = FreePort();
            // The Host line names the listener's address and port, joined by a colon.
            File.WriteAllText(Path.Combine(folder, "base.props"), "Host=127.0.0.1:" + port + "\n");

            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            new Thread(() =>
            {
                try
                {
                    // GetContext throws once server.Close runs in RunUpdate's finally block. The
                    // empty catch then ends this loop, and with it the thread.
                    while (true)
                    {
                        HttpListenerContext context = server.GetContext();
                        // A null zip, or any other path, gets a 404, which is what the
                        // failed-download test depends on.
                        if (zip != null && context.Request.Url.AbsolutePath == "/engage.zip")
                            context.Response.OutputStream.Write(zip, 0, zip.Length);
                        else
                            context.Response.StatusCode = 404;
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();

            try
            {
                // The old player must be running and must have logged its start before the Updater
                // runs. WaitForStarts with a count of 1 checks this.
                oldPlayer = Process.Start(new ProcessStartInfo(Path.Combine(folder, "PingPlayer.exe")) { WorkingDirectory = folder, UseShellExecute = false });
                pids = WaitForStarts(folder, 1);

                var start = new ProcessStartInfo("mono", "Updater.exe") { WorkingDirectory = folder, UseShellExecute = false };
                // MONO_IOMAP=all has Mono resolve file paths regardless of case and separator
                // style.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process updater = Process.Start(start))
                {
                    Assert.True(updater.WaitForExit(60000), "the Updater did not exit within 60 s");
                    // A nonzero exit code fails the test, even in the failed-download case.
                    Assert.Equal(0, updater.ExitCode);
                }
                // pids is read again and now holds at least two entries. The second is the
                // PingPlayer started after the Updater ran.
                pids = WaitForStarts(folder, 2);
                return folder;
            }
            finally
            {
                server.Close();
            }
        }

        private static int[] WaitForStarts(string folder, int count)
        {
            string log = Path.Combine(folder, "pingplayer.txt");
            // The loop makes 100 attempts 100 ms apart, about 10 s in all.
            for (int i = 0; i < 100; i++)
            {
                string[] lines = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
                if (lines.Length >= count)
                    return lines.Select(l => int.Parse(l.Substring("started ".Length))).ToArray();
                Thread.Sleep(100);
            }
            throw new TimeoutException("PingPlayer was not started " + count + " time(s)");
        }

        [Fact]
        public void UpdateStopsPingPlayerExtractsEngageZipAndStartsPingPlayerAgain()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipFile())
            {
                archive.AddEntry("readme.txt", "new content");
                archive.AddEntry("media/intro.txt", "intro");
                archive.Save(zip);
            }

            Process oldPlayer;
            int[] pids;
            string folder = RunUpdate(zip.ToArray(), out oldPlayer, out pids);
            // Kills the restarted player so it does not outlive the test.
            Process.GetProcessById(pids[1]).Kill();

            Assert.True(oldPlayer.WaitForExit(5000), "the running PingPlayer was not stopped");
            Assert.NotEqual(pids[0], pids[1]);
            Assert.Equal("new content", File.ReadAllText(Path.Combine(folder, "readme.txt")));
            Assert.Equal("intro", File.ReadAllText(Path.Combine(folder, "media", "intro.txt")));
            // On success no log.txt is written. On a failed download it holds "error extracting".
            Assert.False(File.Exists(Path.Combine(folder, "log.txt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FailedDownloadIsLoggedAndPingPlayerStillStarts()
        {
            Process oldPlayer;
            int[] pids;
            string folder = RunUpdate(null, out oldPlayer, out pids);
            Process.GetProcessById(pids[1]).Kill();

            Assert.NotEqual(pids[0], pids[1]);
            Assert.Contains("error extracting", File.ReadAllText(Path.Combine(folder, "log.txt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PropertiesLoadFromBaseThenPingPropsAndSaveSplitsThem()
        {
            string previous = Environment.CurrentDirectory;
            string folder = NewFolder();
            // Spaces around keys and values are trimmed, and "#" lines are comments. Id is set in
            // both files, and the assertions expect the base.props value 7 to win over 8.
            File.WriteAllLines(Path.Combine(folder, "base.props"), new[] { "# base settings", " Host = updates.local:8080 ", "Id=7" });
            File.WriteAllLines(Path.Combine(folder, "ping.props"), new[] { "#Volume=1", "Id=8", "Volume = 5" });
            try
            {
                // PingProperties resolves its files against the current directory. This is
                // process-wide state, so it is restored in the finally block.
                Environment.CurrentDirectory = folder;
                PingProperties props = PingProperties.Instance;
                props.Load();
                Assert.Equal("updates.local:8080", props.Get("Host"));
                Assert.Equal("7", props.Get("Id"));
                Assert.Equal("5", props.Get("Volume"));
                // Get returns an empty string for "#Volume" and for absent keys, rather than null.
                Assert.Equal("", props.Get("#Volume"));
                Assert.Equal("", props.Get("Missing"));

                props.Set("Host", "updates.local:9090");
                props.Set("Theme", "dark");
                // Save(true) writes the keys known from base.props to base.props and every other
                // key to ping.props. It drops comments and the duplicate Id.
                props.Save(true);
                Assert.Equal(new[] { "Host=updates.local:9090", "Id=7" }, File.ReadAllLines(Path.Combine(folder, "base.props")));
                Assert.Equal(new[] { "Volume=5", "Theme=dark" }, File.ReadAllLines(Path.Combine(folder, "ping.props")));
                props.Load();
                Assert.Equal("updates.local:9090", props.Get("Host"));
                Assert.Equal("dark", props.Get("Theme"));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }
    }
}
