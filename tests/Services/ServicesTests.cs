// The outside services as the program uses them: the stand-in server (stubs/Servers) started on free ports of 127.0.0.1 (HTTP, and HTTPS for feedback)
// with the sample data and 20 more wallpapers, and one device (the program loaded anew in its own AssemblyLoadContext)
// whose WINRT_HOSTS point at it; a tap is the command the page binds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ObtaTia.ServicesTests
{
    /// <summary>The stand-in server on a free port with its own copy of the data, and one device (the shared TestDevice)
    /// whose outside hosts are that server, after the user agreed to the privacy policy.</summary>
    public sealed class ServicesDevice : SharedTests.TestDevice
    {
        /// <summary>
        /// Both ports are picked before the server starts; the server then listens on the first for
        /// HTTP and on the second for HTTPS.
        /// </summary>
        public readonly int Port = FreePort(), TlsPort = FreePort();
        /// <summary>
        /// A data directory unique to this fixture, filled from the sample data and deleted on
        /// Dispose.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "obtatia-servers-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The hub page and its view model from the device's own load, held as dynamic because
        /// their types are not this assembly's.
        /// </summary>
        public readonly dynamic Hub, HubViewModel;
        private readonly Process server;

        /// <summary>
        /// The base TestDevice gets the name "services"; the server and the device both start
        /// inside this constructor.
        /// </summary>
        public ServicesDevice() : base("services")
        {
            // Copies every sample file to the same relative path under Data, creating each
            // directory as needed.
            var sample = Path.Combine(AppContext.BaseDirectory, "ServersData");
            foreach (var f in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
                File.Copy(f, Directory.CreateDirectory(Path.GetDirectoryName(f.Replace(sample, Data))).FullName + "/" + Path.GetFileName(f));
            // Adds twenty copies of leaf.png as p00 to p19 in a Patterns category. Each has an
            // older write time: p00 one day back, p19 twenty days back. This gives every file a
            // distinct age for the server to sort by.
            Directory.CreateDirectory(Path.Combine(Data, "wallpapers", "Patterns"));
            for (var i = 0; i < 20; i++)
            {
                var f = Path.Combine(Data, "wallpapers", "Patterns", $"p{i:00}.png");
                File.Copy(Path.Combine(Data, "wallpapers", "Nature", "leaf.png"), f);
                File.SetLastWriteTimeUtc(f, DateTime.UtcNow.AddDays(-1 - i));
            }
            // The server gets its data directory, both URLs and the certificate for the HTTPS
            // endpoint.
            server = StartServer(Port, "--data", Data, "--urls", $"http://127.0.0.1:{Port};https://127.0.0.1:{TlsPort}", "--cert", Path.Combine(Data, "servers.pfx"));
            // Waits until the server serves a known file before the device starts, so the device's
            // first requests meet a running server. Connection errors count as not ready yet.
            using (var http = new System.Net.Http.HttpClient())
                Assert.True(Until(() => { try { return http.GetAsync(Url("/r/popularize_US.json")).Result.IsSuccessStatusCode; } catch (Exception) { return false; } }));

            // Feedback goes over HTTPS to the server's TLS port, whose certificate the device trusts.
            var hosts = string.Join(",", new[] { "service.picasso.adesk.com", "popularize.example", "maps.googleapis.com", "api.map.baidu.com" }.Select(h => h + "=127.0.0.1:" + Port)) + ",relay.transfer.example=127.0.0.1:" + TlsPort;
            // Each outside host name maps to the HTTP port, and the feedback host maps to the TLS
            // port. The device also gets a fixed IP, network name, position and the certificate to
            // trust.
            Start(new Dictionary<string, string> { ["WINRT_IP"] = "127.0.0.160", ["WINRT_SSID"] = "HomeWiFi", ["WINRT_HOSTS"] = hosts, ["WINRT_POSITION"] = "10.49,20.26", ["WINRT_TRUSTED_CERT"] = Path.Combine(Data, "servers.crt") },
                "Windows.Devices.Geolocation.Geolocator", "Windows.Web.Http.HttpClient");
            // The hub is the frame's first page after Start, and its view model is read from the
            // hub's resources.
            Hub = Frame.Content;
            HubViewModel = Hub.Resources["MainPageViewModel"];

            // The user agrees to the privacy policy: the wall's first load and the location capture start.
            Ui(() =>
            {
                // The consent panel is found among the hub content's children by its type name,
                // since the type belongs to the device's load.
                object panel = ((IEnumerable<object>)Hub.Content.Children).First(c => c.GetType().Name == "PrivacyPolicyPanel");
                // Agree_Click is invoked with a null sender and RoutedEventArgs from the device's
                // load, as a click on the agree button would call it.
                panel.GetType().GetMethod("Agree_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new[] { null, Activator.CreateInstance(Type("Windows.UI.Xaml.RoutedEventArgs")) });
            });
        }

        /// <summary>
        /// Listening on port 0 lets the system pick a free loopback port. The port is read and then
        /// released for the server to take.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// A URL on the server's HTTP port, for requests the test makes itself.
        /// </summary>
        public string Url(string path) => "http://127.0.0.1:" + Port + path;

        /// <summary>The preview address the wallpaper API gives for the wallpaper of that description.</summary>
        public string Preview(string desc)
        {
            // Lists up to 30 wallpapers and returns the preview of the single one with that
            // description. Single throws when there is none or more than one.
            using (var http = new System.Net.Http.HttpClient())
                return System.Text.Json.JsonDocument.Parse(http.GetStringAsync(Url("/v1/wallpaper/wallpaper?limit=30")).Result).RootElement.GetProperty("res").GetProperty("wallpaper")
                    .EnumerateArray().Single(w => w.GetProperty("desc").GetString() == desc).GetProperty("preview").GetString();
        }
        /// <summary>
        /// The wallpaper view model from the device's application resources, which the hub and the
        /// wall page both use.
        /// </summary>
        public dynamic Wall => ((dynamic)Type("Windows.UI.Xaml.Application").GetProperty("Current").GetValue(null)).Resources["WallpaperViewModel"];

        /// <summary>
        /// Runs the command on the device's UI thread, as a tap on its bound control would.
        /// </summary>
        public void Tap(dynamic command, object parameter = null) => Ui(() => { command.DoExecute(parameter); });

        /// <summary>
        /// Opened on the first Rows call and kept open for the fixture's lifetime.
        /// </summary>
        private SQLitePCL.SQLiteConnection db;

        /// <summary>The rows of a query on the device's database, read again while the device writes it.</summary>
        public List<object[]> Rows(string sql, int columns)
        {
            // The database file the device writes, under its Local folder.
            db = db ?? new SQLitePCL.SQLiteConnection(Path.Combine(Root, "Local", "norvomexdbcore.db"));
            // Retries a failed read up to 50 times, 100 ms apart, which is about five seconds in
            // all. A failure on the last try propagates.
            for (var tries = 0; ; tries++)
                try
                {
                    var rows = new List<object[]>();
                    using (var statement = db.Prepare(sql))
                        while (statement.Step() == SQLitePCL.SQLiteResult.ROW) rows.Add(Enumerable.Range(0, columns).Select(i => statement[i]).ToArray());
                    return rows;
                }
                catch (InvalidOperationException) when (tries < 50) { Thread.Sleep(100); }
        }

        public override void Dispose()
        {
            // Errors are swallowed here and below, so base.Dispose still runs when the server has
            // already exited or a file is still locked.
            try { server.Kill(true); server.WaitForExit(5000); } catch (Exception) { }
            try { Directory.Delete(Data, true); } catch (Exception) { }
            base.Dispose();
        }
    }

    /// <summary>A device whose feedback service is the test's own HTTPS listener, with a certificate the device trusts,
    /// which answers each request when the test says.</summary>
    internal sealed class FeedbackDevice : SharedTests.TestDevice
    {
        /// <summary>
        /// Bound to port 0. The real port is read after Start and given to the device as the
        /// feedback host's address.
        /// </summary>
        public readonly TcpListener Service = new TcpListener(IPAddress.Loopback, 0);
        private readonly System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;

        public FeedbackDevice() : base("feedback")
        {
            // A new ECDsa key and a self-signed certificate for the feedback host name, with a
            // matching DNS subject alternative name, valid from a day before now to a day after.
            using (var key = System.Security.Cryptography.ECDsa.Create())
            {
                var request = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=relay.transfer.example", key, System.Security.Cryptography.HashAlgorithmName.SHA256);
                var names = new System.Security.Cryptography.X509Certificates.SubjectAlternativeNameBuilder();
                names.AddDnsName("relay.transfer.example");
                request.CertificateExtensions.Add(names.Build());
                using (var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)))
                    certificate = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12(made.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx), null);
            }
            // The PEM form goes under the device's Root, and its path is passed as the certificate
            // the device trusts.
            var trusted = Path.Combine(Directory.CreateDirectory(Root).FullName, "service.crt");
            File.WriteAllText(trusted, certificate.ExportCertificatePem());
            // The listener starts before the device, so the device's first request finds it.
            Service.Start();
            Start(new Dictionary<string, string> { ["WINRT_IP"] = "127.0.0.161", ["WINRT_SSID"] = "HomeWiFi", ["WINRT_HOSTS"] = "relay.transfer.example=127.0.0.1:" + ((IPEndPoint)Service.LocalEndpoint).Port, ["WINRT_TRUSTED_CERT"] = trusted },
                "Windows.Web.Http.HttpClient");
        }

        /// <summary>The next request: its connection and its text, read whole (the head, and the body its Content-Length gives).</summary>
        public (Stream, string) Request()
        {
            // Waits up to 20 seconds (the value is in microseconds) for a pending connection, and
            // fails if none comes.
            Assert.True(Service.Server.Poll(20_000_000, SelectMode.SelectRead));
            var client = Service.AcceptTcpClient();
            client.ReceiveTimeout = 10000;
            var tls = new System.Net.Security.SslStream(client.GetStream());
            // A server-side TLS handshake with the generated certificate. Without it, the device's
            // HTTPS request could not be read.
            tls.AuthenticateAsServer(certificate);
            var text = "";
            var buffer = new byte[4096];
            // The request is whole once the blank line ending the head has arrived and the body
            // has at least the Content-Length bytes, or zero bytes when there is no such header.
            // For example, with the head ending at index 100, 114 characters read and
            // Content-Length 10, 114 − 100 − 4 = 10, so it is whole.
            Func<bool> whole = () =>
            {
                var head = text.IndexOf("\r\n\r\n");
                var length = System.Text.RegularExpressions.Regex.Match(text, "Content-Length: *(\\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return head >= 0 && text.Length - head - 4 >= (length.Success ? int.Parse(length.Groups[1].Value) : 0);
            };
            int read;
            // Reads until the request is whole or the client closes the connection. ASCII decoding
            // keeps one character per byte, so the length arithmetic above counts bytes.
            while (!whole() && (read = tls.Read(buffer, 0, buffer.Length)) > 0)
                text += System.Text.Encoding.ASCII.GetString(buffer, 0, read);
            // The TLS stream is returned still open, so Answer can reply on the same connection at
            // a time the test chooses.
            return (tls, text);
        }

        /// <summary>
        /// Writes a complete response and then disposes the connection. Content-Length counts the
        /// UTF-8 bytes of the JSON, not its characters.
        /// </summary>
        public static void Answer(Stream connection, string json)
        {
            using (connection)
                connection.Write(System.Text.Encoding.UTF8.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {System.Text.Encoding.UTF8.GetByteCount(json)}\r\nConnection: close\r\n\r\n{json}"));
        }

        /// <summary>
        /// Stops listening before the base class tears the device down.
        /// </summary>
        public override void Dispose()
        {
            Service.Stop();
            base.Dispose();
        }
    }

    public class FeedbackRefreshTests
    {
        [Fact]
        public void FeedbackSentWhileARefreshWaitsForAReplyIsShownAndTheRefreshGoesOn()
        {
            using (var device = new FeedbackDevice())
            {
                // Errors the device's UI thread would not survive are kept here instead.
                var errors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
                // The device's Application instance, where UnhandledException is raised.
                dynamic app = device.Type("Windows.UI.Xaml.Application").GetProperty("Current").GetValue(null);
                var unhandled = device.Type("Windows.UI.Xaml.Application").GetEvent("UnhandledException");
                Action<object, dynamic> keep = (sender, e) => { errors.Enqueue(e.Exception); e.Handled = true; };
                // The handler delegate is made for the event's own handler type, which comes from
                // the device's load. keep records each error and marks it handled, so the device
                // keeps running.
                unhandled.AddEventHandler(app, Delegate.CreateDelegate(unhandled.EventHandlerType, keep.Target, keep.Method));

                // A feedback sent earlier and not yet answered: opening the page asks the service for its reply.
                device.Ui(() =>
                {
                    // A stored feedback with id 1 and no reply yet, which is what makes the page
                    // ask the service for replies.
                    dynamic earlier = device.New("ObtaTia.Model.FeedbackModel");
                    earlier.feedbackId = 1.0;
                    earlier.content = "Is there a dark theme?";
                    device.New("ObtaTia.Database.Table.FeedbackTable").Add(earlier);
                });
                // The table write can land later, so this waits for exactly one row.
                Assert.True(FeedbackDevice.Until(() => device.Ui(() => (int)device.New("ObtaTia.Database.Table.FeedbackTable").SelectAll().Count) == 1));
                device.Ui(() => { device.Frame.Navigate(device.Type("ObtaTia.Pages.Settings.FeedbackPage")); });
                dynamic feedback = device.Ui(() => device.Frame.Content.Resources["FeedbackViewModel"]);
                // Opening the page sends the reply query. The test leaves it unanswered for now,
                // so it stays pending while the next step runs.
                var (asked, question) = device.Request();
                Assert.Contains("feedbackId=1", question);

                // While it waits, the user sends another; the service takes it at once, then answers the first.
                device.Ui(() => { feedback.FeedbackContent = "Thanks"; feedback.SendFeedbackCommand.DoExecute(null); });
                // The second request is the new feedback's form. It is answered at once, while the
                // first request is still waiting.
                var (sent, form) = device.Request();
                Assert.Contains("content=Thanks", form);
                FeedbackDevice.Answer(sent, "{\"feedbackId\":2,\"content\":\"Thanks\",\"reply\":\"\"}");
                Func<string[]> shown = () => device.Ui(() => ((IEnumerable<object>)feedback.Feedbacks).Select(f => (string)((dynamic)f).content).ToArray());
                // Newest first: the sent feedback is shown above the earlier one before the
                // refresh has any answer.
                Assert.True(FeedbackDevice.Until(() => shown().SequenceEqual(new[] { "Thanks", "Is there a dark theme?" })));
                // Only now is the refresh answered, giving the earlier feedback its reply.
                FeedbackDevice.Answer(asked, "{\"feedbackId\":1,\"content\":\"Is there a dark theme?\",\"reply\":\"Soon\"}");

                // Reads the stored reply for id 1 from a new table instance on the device's UI
                // thread.
                Func<string> reply = () => device.Ui(() => (string)((IEnumerable<object>)device.New("ObtaTia.Database.Table.FeedbackTable").SelectAll()).Cast<dynamic>().Single(f => f.feedbackId == 1.0).reply);
                Assert.True(FeedbackDevice.Until(() => reply() == "Soon"));
                // A short pause lets late errors reach the queue before the test checks that none
                // occurred.
                Thread.Sleep(500);
                Assert.Empty(errors);
            }
        }
    }

    // One device and one server for all: run apart, as the device's settings are set in the process while it loads.
    [CollectionDefinition("OutsideServices", DisableParallelization = true)]
    public class OutsideServicesCollection { }

    /// <summary>
    /// Shares one ServicesDevice fixture across all tests in the class, so each test reads state
    /// that earlier tests and the consent step may have changed.
    /// </summary>
    [Collection("OutsideServices")]
    public class OutsideServicesTests : IClassFixture<ServicesDevice>
    {
        private readonly ServicesDevice device;

        public OutsideServicesTests(ServicesDevice device) { this.device = device; }

        [Fact]
        public void AfterConsentTheWallLoadsCategoriesAndTheLatestPageThenTheNextPageThenACategory()
        {
            var wall = device.Wall;
            Func<List<dynamic>> images = () => device.Ui(() => ((IEnumerable<object>)wall.ImageList).Cast<dynamic>().ToList());
            // After consent, the wall holds three categories and a first page of 15 images.
            Assert.True(ServicesDevice.Until(() => device.Ui(() => (int)wall.CategoryList.Count) == 3 && images().Count == 15));
            Assert.Equal(new[] { "City", "Nature", "Patterns" }, device.Ui(() => ((IEnumerable<object>)wall.CategoryList).Select(c => (string)((dynamic)c).name).ToArray()));
            var first = images();
            // The first page is ordered by atime, newest first.
            Assert.Equal(first.Select(w => (long)w.atime).OrderByDescending(t => t), first.Select(w => (long)w.atime));

            // Paging asks for the next page: the 8 older ones.
            device.Tap(wall.RequestItemsCommand);
            Assert.True(ServicesDevice.Until(() => images().Count == 23));
            Assert.Equal(23, images().Select(w => (string)w.id).Distinct().Count());

            // On the wall page the user opens the category list and picks City.
            device.Tap(device.HubViewModel.OnGotoWallCommand);
            Assert.True(ServicesDevice.Until(() => device.Ui(() => (string)device.Frame.Content.GetType().Name) == "Wallpaper"));
            // The category list opens with the page content's first child as parameter, and
            // picking the first category, City, leaves only its single image, "night".
            device.Tap(wall.ShowCategoryCommand, device.Ui(() => device.Frame.Content.Content.Children[0]));
            device.Tap(wall.CategorySelectionChangedCommand, device.Element(device.Ui(() => wall.CategoryList[0])));
            Assert.True(ServicesDevice.Until(() => images().Select(w => (string)w.desc).SequenceEqual(new[] { "night" })));
        }

        [Fact]
        public void OpeningAWallpaperAndDownloadingItSavesItSizedToTheScreenAndRecordsItInTheHistory()
        {
            var wall = device.Wall;
            Func<List<dynamic>> images = () => device.Ui(() => ((IEnumerable<object>)wall.ImageList).Cast<dynamic>().ToList());
            Assert.True(ServicesDevice.Until(() => images().Count > 0));
            var item = images()[0];
            // Opens the first image through the element that carries it and waits for the item
            // page, whose type name is compared exactly as it is spelled.
            device.Tap(wall.OpenItemCommand, device.Element(item));
            Assert.True(ServicesDevice.Until(() => device.Ui(() => (string)device.Frame.Content.GetType().Name) == "WallpapperItem"));
            device.Tap(wall.DownloadFileCommand);

            // The download is saved under Saved Pictures, named by the MD5 cache string of the
            // image's wp address plus ".jpg".
            var saved = Path.Combine(device.Root, "Public", "Pictures", "Saved Pictures", Shared.Utilities.MD5Helper.GetImageCacheMd5String((string)item.wp) + ".jpg");
            Assert.True(ServicesDevice.Until(() => device.Rows("SELECT FilePath, FileSize FROM TransmittedTable", 2).Any(r => (string)r[0] == saved)));
            dynamic screen = device.Type("ObtaTia.App").GetProperty("ScreenSize").GetValue(null);
            // Expected size: width s is twice the screen's longer side, height is s·5/4. For a
            // 800×480 screen, s = 1600 and the height is 2000.
            var s = 2 * (int)Math.Max((double)screen.Width, (double)screen.Height);
            var png = File.ReadAllBytes(saved);
            // In a PNG, bytes 16–19 and 20–23 hold the big-endian width and height from the IHDR
            // chunk.
            Assert.Equal(new[] { s, s * 5 / 4 }, new[] { 16, 20 }.Select(i => (png[i] << 24) | (png[i + 1] << 16) | (png[i + 2] << 8) | png[i + 3]));
            // The recorded FileSize must equal the saved file's byte count.
            Assert.Equal((double)png.Length, device.Rows("SELECT FilePath, FileSize FROM TransmittedTable", 2).Single(r => (string)r[0] == saved)[1]);
        }

        [Fact]
        public void ADownloadThatBreaksOffIsTriedAgainAndKeepsTheWholeImage()
        {
            // The image this listener serves, read from the server's data.
            var image = File.ReadAllBytes(Path.Combine(device.Data, "wallpapers", "City", "night.png"));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Serves two connections. Both announce the full Content-Length, but the first sends
            // only half the bytes before closing, so the download has to be tried again.
            var served = Task.Run(async () =>
            {
                for (var i = 0; i < 2; i++)
                    using (var client = await listener.AcceptTcpClientAsync())
                    using (var stream = client.GetStream())
                    {
                        var request = new byte[4096];
                        await stream.ReadAsync(request, 0, request.Length);
                        var head = System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {image.Length}\r\nConnection: close\r\n\r\n");
                        await stream.WriteAsync(head, 0, head.Length);
                        await stream.WriteAsync(image, 0, i == 0 ? image.Length / 2 : image.Length);
                    }
            });
            try
            {
                // A new wall view model, so the shared one used by other tests is left untouched.
                dynamic wall = device.Ui(() => device.New("ObtaTia.ViewModel.WallpaperViewModel"));
                dynamic item = device.New("MediaWall.Models.WallpaperModel");
                item.wp = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/image?id=broken";
                // The broken item is put first and selected, so the download command takes its
                // address.
                device.Ui(() => { wall.ImageList.Add(item); wall.ImageList.Add(device.New("MediaWall.Models.WallpaperModel")); wall.SelectedIndex = 0; });
                device.Tap(wall.DownloadFileCommand);

                var saved = Path.Combine(device.Root, "Public", "Pictures", "Saved Pictures", Shared.Utilities.MD5Helper.GetImageCacheMd5String((string)item.wp) + ".jpg");
                // Waits for the download to be recorded, then requires the saved file to equal the
                // whole image.
                Assert.True(ServicesDevice.Until(() => device.Rows("SELECT FilePath FROM TransmittedTable", 1).Any(r => (string)r[0] == saved)));
                Assert.Equal(image, File.ReadAllBytes(saved));
                // Both connections must have been served, which shows the first, cut-off attempt
                // really happened.
                Assert.True(served.Wait(5000));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ImageControlCachesAPreviewUnderItsMd5NameReusesItAndFetchesAnEmptyOneAgain()
        {
            string url = device.Preview("sky");
            // The cache path is the MD5 cache string of the preview URL under Local/ImageCache.
            var cached = Path.Combine(device.Root, "Local", "ImageCache", Shared.Utilities.MD5Helper.GetImageCacheMd5String(url));
            var setSource = device.Type("MediaWall.UIControls.ImageControl").GetMethod("SetSource");
            // Each call makes a new Image on the UI thread and gives it the URL through SetSource.
            // showsCache checks that its source points at the cache file.
            Func<dynamic> show = () => device.Ui(() => { var image = device.New("Windows.UI.Xaml.Controls.Image"); setSource.Invoke(null, new object[] { image, url }); return image; });
            Func<dynamic, bool> showsCache = image => device.Ui(() => image.Source != null && ((Uri)image.Source.UriSource).LocalPath == cached);

            var first = show();
            Assert.True(ServicesDevice.Until(() => showsCache(first)));
            // The first showing fetches the preview and caches the server's bytes unchanged.
            Assert.Equal(File.ReadAllBytes(Path.Combine(device.Data, "wallpapers", "Nature", "sky.png")), File.ReadAllBytes(cached));

            // A cached image is shown as it is, without asking again; an empty one is fetched anew.
            File.WriteAllText(cached, "cached");
            var second = show();
            Assert.True(ServicesDevice.Until(() => showsCache(second)));
            Assert.Equal("cached", File.ReadAllText(cached));
            // A zero-length cache file counts as missing, so it is fetched again and refilled with
            // the server's bytes.
            File.WriteAllBytes(cached, new byte[0]);
            var third = show();
            Assert.True(ServicesDevice.Until(() => showsCache(third) && new FileInfo(cached).Length > 0));
            Assert.Equal(File.ReadAllBytes(Path.Combine(device.Data, "wallpapers", "Nature", "sky.png")), File.ReadAllBytes(cached));
        }

        [Fact]
        public void AnImageGivenANewSourceKeepsItWhenTheEarlierOneArrivesLater()
        {
            string url = device.Preview("night");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A URL on a listener that holds its answer until the test completes the answer task.
            var late = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/image?id=late";
            var answer = new TaskCompletionSource();
            var served = Task.Run(async () =>
            {
                using (var client = await listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                {
                    await stream.ReadAsync(new byte[4096], 0, 4096);
                    await answer.Task;
                    var body = File.ReadAllBytes(Path.Combine(device.Data, "wallpapers", "Nature", "leaf.png"));
                    var head = System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head, 0, head.Length);
                    await stream.WriteAsync(body, 0, body.Length);
                }
            });
            try
            {
                // A recycled image: its first source is still loading when the list gives it another.
                var setSource = device.Type("MediaWall.UIControls.ImageControl").GetMethod("SetSource");
                dynamic image = device.Ui(() => device.New("Windows.UI.Xaml.Controls.Image"));
                Func<string, bool> shows = u => device.Ui(() => image.Source != null
                    && ((Uri)image.Source.UriSource).LocalPath == Path.Combine(device.Root, "Local", "ImageCache", Shared.Utilities.MD5Helper.GetImageCacheMd5String(u)));
                // The late source is set first and stays pending; the second source is then set on
                // the same image.
                device.Ui(() => { setSource.Invoke(null, new object[] { image, late }); });
                device.Ui(() => { setSource.Invoke(null, new object[] { image, url }); });
                // The second source shows while the late one is still waiting.
                Assert.True(ServicesDevice.Until(() => shows(url)));
                answer.SetResult();
                Assert.True(served.Wait(5000));
                // After the late answer arrives, the image must not switch to it within three
                // seconds and must still show the second source.
                Assert.False(ServicesDevice.Until(() => shows(late), 3));
                Assert.True(shows(url));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ThreePromotedAppsShowWithCachedIconsAndATapRecordsItAndOpensItsStorePage()
        {
            var hub = device.HubViewModel;
            // PopularizeItemsOnly3 may still be null before the promotions load, which counts as
            // an empty list.
            Func<List<dynamic>> apps = () => device.Ui(() => hub.PopularizeItemsOnly3 == null ? new List<dynamic>() : ((IEnumerable<object>)hub.PopularizeItemsOnly3).Cast<dynamic>().ToList());
            // Waits for three apps whose thumbnails have all been downloaded.
            Assert.True(ServicesDevice.Until(() => apps().Count == 3 && apps().All(a => (bool)a.ThumbnailDownloaded)));
            Assert.Equal(new[] { "sample-notes", "sample-tiles", "sample-weather" }, apps().Select(a => (string)a.Id).OrderBy(n => n));
            foreach (var a in apps())
            {
                // Each thumbnail is cached under PopularizeCache by app id, with the server's icon
                // bytes unchanged.
                Assert.Equal(Path.Combine(device.Root, "Local", "PopularizeCache", (string)a.Id), (string)a.Thumbnail);
                Assert.Equal(File.ReadAllBytes(Path.Combine(device.Data, "promoted", a.Id + ".png")), File.ReadAllBytes((string)a.Thumbnail));
            }
            Assert.Equal("Visible", device.Ui(() => hub.PopularizePanelVisibility.ToString()));

            var tapped = apps()[1];
            // Standard error is redirected to catch the launcher's line, and the finally block
            // restores it even when an assertion fails.
            var error = Console.Error;
            var seen = new StringWriter();
            Console.SetError(TextWriter.Synchronized(seen));
            try
            {
                device.Tap(hub.PopularizationTapCommand, device.Element(tapped));
                // The tap stores the app's store id and name in the promotion view table and
                // launches its store page.
                Assert.True(ServicesDevice.Until(() => device.Rows("SELECT StoreID, StoreName FROM PopularizationViewTable", 2).Any(r => (string)r[0] == tapped.Id && (string)r[1] == tapped.Name)));
                Assert.True(ServicesDevice.Until(() => seen.ToString().Contains("Launcher opens zune:navigate?appid=" + tapped.Id)));
            }
            finally
            {
                Console.SetError(error);
            }
        }

        [Fact]
        public void FeedbackSentIsStoredAndShownFirstAndARefreshTakesTheRepliesGiven()
        {
            // Opens the feedback page directly and takes its view model from the page's resources.
            device.Ui(() => { device.Frame.Navigate(device.Type("ObtaTia.Pages.Settings.FeedbackPage")); });
            dynamic feedback = device.Ui(() => device.Frame.Content.Resources["FeedbackViewModel"]);
            Func<string[]> shown = () => device.Ui(() => ((IEnumerable<object>)feedback.Feedbacks).Select(f => (string)((dynamic)f).content).ToArray());
            Func<List<object[]>> rows = () => device.Rows("SELECT FeedbackId, Content, Reply, Replied FROM FeedbackTable ORDER BY FeedbackId", 4);
            // Each message sent must be shown first and stored before the next one is sent.
            foreach (var text in new[] { "The wall is slow", "Thanks for the app" })
            {
                device.Ui(() => { feedback.FeedbackContent = text; });
                device.Tap(feedback.SendFeedbackCommand);
                Assert.True(ServicesDevice.Until(() => shown().FirstOrDefault() == text && rows().Any(r => (string)r[1] == text)));
            }
            Assert.Equal(new[] { "Thanks for the app", "The wall is slow" }, shown().Take(2));

            // The service answers the first; a refresh asks for replies to both and stores the one given.
            var id = (double)rows().Single(r => (string)r[1] == "The wall is slow")[0];
            using (var http = new System.Net.Http.HttpClient())
                Assert.True(http.PostAsync(device.Url($"/relayserver/feedback?feedbackId={id}&reply=Fixed%20soon"), null).Result.IsSuccessStatusCode);
            device.Tap(feedback.RefreshFeedbackCommand);
            // The refresh stores the reply and sets Replied to 1 only for the answered feedback;
            // the other keeps an empty reply and 0.
            Assert.True(ServicesDevice.Until(() => rows().Any(r => (string)r[1] == "The wall is slow" && (string)r[2] == "Fixed soon" && (long)r[3] == 1)));
            Assert.Equal(new object[] { "", 0L }, rows().Single(r => (string)r[1] == "Thanks for the app").Skip(2).ToArray());
        }

        [Fact]
        public void AfterConsentThePositionIsStoredWithTheAddressOfTheNearestPlace()
        {
            // The position is stored some time after consent, so the test waits for the first row.
            Assert.True(ServicesDevice.Until(() => device.Rows("SELECT Geopoint, GeoCode FROM GeoTrackingInfoTable", 2).Count > 0));
            // Exactly one row, holding the position given to the device and the address the server
            // returned for it.
            Assert.Equal(new object[] { "10.49,20.26", "1 Harbour Road, Port Alder, Eastland" }, device.Rows("SELECT Geopoint, GeoCode FROM GeoTrackingInfoTable", 2).Single());
            // The hub shows the same address.
            Assert.Equal("1 Harbour Road, Port Alder, Eastland", device.Ui(() => (string)device.HubViewModel.GeoAddressString));
        }
    }
}
