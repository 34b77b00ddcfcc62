/*
 * These tests start the app on the phone host several times over one data directory, so session
 * log files and stored preferences persist from start to start. X1 takes earlier session files
 * through three starts: one with no reachable server, one against a listener that answers every
 * call with status 500, and one against the stub. Before each following start, the files are
 * renamed to an older timestamp so they count as earlier sessions. They must survive until an
 * upload succeeds. X2 puts a TCP relay between the phone and the stub that can stall requests, so
 * the loading indicator can be caught on screen.
 */
using System.Net;
using System.Net.Sockets;
using com.albedex.fendaria;
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.Pages;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>X1 usage log and X2 loading indicator: App on the phone host against the server stand-in.</summary>
    public class UsageLogTests
    {
        /// <summary>
        /// Nothing is expected to listen on loopback port 1, so every request the phone sends there
        /// fails.
        /// </summary>
        const string NoServer = "http://127.0.0.1:1/";

        /// <summary>
        /// Each call gives a fresh directory, so stored state from other tests or runs cannot leak
        /// in.
        /// </summary>
        static string NewDataDir() => Path.Combine(Path.GetTempPath(), "fendaria-tests", Guid.NewGuid().ToString("N"));

        static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the test read a session file that the running app still has
            // open for writing; the default read sharing would conflict with that writer.
            using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }

        /// <summary>Gives this device's session files an earlier minute, as if written by a start long ago.</summary>
        static List<string> AgeSessionFiles(string guid, int minute)
        {
            var aged = new List<string>();
            // The filter skips files that have already been aged, so only sessions written since
            // the last call are renamed. minute++ gives each renamed file a distinct name: called
            // with 1, a single new file gets a name ending in 01, next to the 00 file from the
            // first call.
            foreach (var file in Directory.GetFiles(LogUserSession.GetFilePath(), guid + "_*").Where(f => !f.Contains("_2020")))
            {
                var old = Path.Combine(LogUserSession.GetFilePath(), $"{guid}_2020010109{minute++:00}.txt");
                File.Move(file, old);
                aged.Add(old);
            }
            return aged;
        }

        [Fact]
        public async Task X1_EarlierSessionsAreUploadedAndDeletedOnceSent_TheNewSessionLogsViewsAndActions()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var dataDir = NewDataDir();

            string guid;
            using (var phone = Phone.Start(App.DayLunch, NoServer, dataDir))
                guid = phone.OnUi(() => Preferences.Get("DEVICE_GUID", ""));
            Assert.NotEmpty(guid);
            // Exactly one session file must exist after the first start; Assert.Single fails on
            // none or several.
            var first = Assert.Single(AgeSessionFiles(guid, 0));
            Assert.Contains("PageLoginDayLunch;;pageView", ReadShared(first));

            // no server reachable: the earlier session stays for the next start
            using (Phone.Start(App.DayLunch, NoServer, dataDir)) { }
            Assert.True(File.Exists(first));
            var second = Assert.Single(AgeSessionFiles(guid, 1));

            // the server answers the uploads with an error: both stay (the files go one after the other)
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var refusing = new HttpListener();
            refusing.Prefixes.Add($"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/");
            port.Stop();
            refusing.Start();
            using (Phone.Start(App.DayLunch, refusing.Prefixes.First(), dataDir))
            {
                // The loop counts only upload requests and answers every request with 500. At the
                // second upload both earlier files must still exist, which shows the first failed
                // upload did not delete its file.
                for (var uploads = 0; uploads < 2;)
                {
                    var call = await refusing.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(30));
                    if (call.Request.Url.AbsolutePath.EndsWith("/File/HonestlyticsAdd") && ++uploads == 2)
                        Assert.True(File.Exists(first) && File.Exists(second));
                    // The request body is drained before the response is sent, so the client is
                    // not cut off mid-send.
                    call.Request.InputStream.CopyTo(Stream.Null);
                    call.Response.StatusCode = 500;
                    call.Response.Close();
                }
            }
            refusing.Stop();
            // The start against the refusing listener wrote its own session file, which is aged as
            // the third earlier session.
            var third = Assert.Single(AgeSessionFiles(guid, 2));

            using (var phone = Phone.Start(App.DayLunch, server.BaseAddress, dataDir))
            {
                phone.WaitUntil(() => !File.Exists(first) && !File.Exists(second) && !File.Exists(third));
                var sent = server.State.UsageLogs.Select(l => l.FileName).ToList();
                Assert.Contains(Path.GetFileName(first), sent);
                Assert.Contains(Path.GetFileName(second), sent);
                Assert.StartsWith("Android;", server.State.UsageLogs[0].Content);

                phone.Do("type eCity Alfa");
                phone.Do("pick lstCities 0");
                phone.Do("tap showPwd");
                // Once the aged files are deleted, only the current session's file is left, which
                // Single checks.
                var session = ReadShared(Assert.Single(Directory.GetFiles(LogUserSession.GetFilePath(), guid + "_*")));
                Assert.Contains("PageLoginDayLunch;;pageView;", session);
                Assert.Contains("PageLoginDayLunch;ShowPwd_Clicked;user_action;", session);
            }
        }

        [Fact]
        public async Task X2_LoadingIndicatorShowsWhileARequestRuns()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var link = new SlowLink(server.BaseAddress);
            using var phone = Phone.Start(App.DayLunch, link.BaseAddress, NewDataDir());
            phone.Do("type eCity Alfa");
            phone.Do("pick lstCities 0");
            phone.Do("type eUsername mario");
            phone.Do("type ePassword mario123");
            phone.Do("tap btnLogin");
            // the dashboard's own month request shows the indicator too, and hides it when answered
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch && !phone.Screen().Contains("Caricamento..."));

            // From here on, the relay holds each chunk sent by the phone until Release is called.
            link.Hold();
            // The tap runs on another task so the test can watch the screen while the tap's
            // request is held.
            var tap = Task.Run(() => phone.Do("tap btnRefresh"));
            var loading = phone.WaitFor("Caricamento...");
            Assert.Contains("btnRefresh", loading);
            link.Release();
            var after = await tap;
            // after is the screen returned once the tap completes.
            Assert.DoesNotContain("Caricamento...", after);
            Assert.Contains("lblCurrentMonth", after);
        }

        /// <summary>A TCP link from the phone to the server that can hold the phone's requests back.</summary>
        sealed class SlowLink : IDisposable
        {
            readonly TcpListener listener = new(IPAddress.Loopback, 0);
            readonly int serverPort;
            /// <summary>
            /// volatile because Hold replaces the task from the test thread while the pump tasks
            /// read it.
            /// </summary>
            volatile TaskCompletionSource open = new();

            public string BaseAddress { get; }

            public SlowLink(string server)
            {
                serverPort = new Uri(server).Port;
                // The gate starts open, so traffic flows until Hold is called.
                open.SetResult();
                listener.Start();
                BaseAddress = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
                // The accept loop runs in the background; when Dispose stops the listener, the
                // pending accept throws and the empty catch ends the loop.
                _ = Accept();
            }

            public void Hold() => open = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            public void Release() => open.TrySetResult();

            async Task Accept()
            {
                try
                {
                    while (true)
                    {
                        // Each phone connection gets its own server connection and two pumps, one
                        // for each direction. Only the phone-to-server pump is gated, so answers
                        // to requests that already went out still arrive.
                        var phone = await listener.AcceptTcpClientAsync();
                        var server = new TcpClient();
                        await server.ConnectAsync(IPAddress.Loopback, serverPort);
                        _ = Pump(phone, server, true);
                        _ = Pump(server, phone, false);
                    }
                }
                catch (Exception) { }
            }

            async Task Pump(TcpClient from, TcpClient to, bool held)
            {
                var buffer = new byte[16384];
                try
                {
                    int n;
                    while ((n = await from.GetStream().ReadAsync(buffer)) > 0)
                    {
                        // The gate is checked after a read, so a held chunk has already been read
                        // and waits here before it is forwarded.
                        if (held) await open.Task;
                        await to.GetStream().WriteAsync(buffer.AsMemory(0, n));
                    }
                }
                catch (Exception) { }
                // When either side closes or fails, both clients are disposed, which also ends the
                // pump running the other way.
                from.Dispose();
                to.Dispose();
            }

            /// <summary>
            /// Only the listener is stopped; open connections end through their pumps.
            /// </summary>
            public void Dispose() => listener.Stop();
        }
    }
}
