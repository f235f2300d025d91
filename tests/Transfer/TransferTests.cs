// Choosing files, sending them to a device, its pulling them from the sender's HTTP server and keeping them. Each device
// is the program loaded anew in its own AssemblyLoadContext (PeerDevice of the discovery tests); a tap is the command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using ObtaTia.DiscoveryTests;
using Xunit;

namespace ObtaTia.TransferTests
{
    /// <summary>
    /// Each test uses its own loopback addresses and builds its devices from them. It reaches app
    /// members through reflection and dynamic on the types each device loaded. Anything that
    /// finishes asynchronously is polled with PeerDevice.Until rather than read once.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// The type is looked up in the given device's own load, so singletons such as Instance or
        /// AppViewModel belong to that device alone. The null target reads a static property.
        /// </summary>
        private static dynamic Static(PeerDevice device, string type, string member) => device.Type(type).GetProperty(member).GetValue(null);

        /// <summary>
        /// The collection is copied inside the UI call, so callers enumerate a fixed snapshot while
        /// the app's list keeps changing. The items in the snapshot are the live objects, so later
        /// reads of their TransferState still see it move.
        /// </summary>
        private static List<dynamic> Items(PeerDevice device) => device.Ui(() => ((IEnumerable<object>)Static(device, "ObtaTia.Managements.TransferManagement", "Instance").TransferItems).Cast<dynamic>().ToList());

        /// <summary>
        /// The whole path runs on two devices: choose three files, drop one, send two. It then
        /// checks end states, storage folders, both histories, the size statistics and the sender's
        /// HTTP answers.
        /// </summary>
        [Fact]
        public void ChosenFilesGoToAListedDeviceWhichKeepsThemInTheFolderOfTheirTypeAndBothHistoriesListThem()
        {
            // The files to send sit in their own temporary folder. It is deleted only after every
            // assertion has passed, since a failure skips the delete.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            var photo = Path.Combine(dir, "beach.jpg");
            var notes = Path.Combine(dir, "notes.txt");
            var extra = Path.Combine(dir, "extra.txt");
            // The photo is 200,000 bytes whose values follow i*7 wrapped to a byte. A shifted or
            // misordered range then compares unequal, where uniform data could match by chance.
            File.WriteAllBytes(photo, Enumerable.Range(0, 200_000).Select(i => (byte)(i * 7)).ToArray());
            File.WriteAllText(notes, "meet at noon");
            File.WriteAllText(extra, "not this one");
            // Both devices get the same broadcast list, so each one's presence reaches the other.
            const string all = "127.0.0.111,127.0.0.112";
            using (var receiver = new PeerDevice("127.0.0.111", "Rex", broadcast: all))
            using (var sender = new PeerDevice("127.0.0.112", "Sid", broadcast: all))
            {
                // The receiver is put on its receive page before the sender looks for it. The
                // later poll on sender.Shown waits until it is listed.
                receiver.GoToReceivePage();

                // Choose: the picker's files come back through App.OnActivated; one is selected and deleted, the rest go on.
                sender.Ui(() => { sender.Frame.Navigate(sender.Type("ObtaTia.Pages.ChosenPage")); });
                dynamic chosen = sender.PageViewModel("ChosenPageViewModel");
                // The page's list field is found with both public and non-public flags, whichever
                // access the page gives it. The list is needed to select items as a tap would.
                dynamic list = sender.Ui(() => sender.Frame.Content.GetType().GetField("ChosenListView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(sender.Frame.Content));
                dynamic chosenItems = Static(sender, "ObtaTia.App", "AppViewModel").ChosenItemList;
                // The picker reads its files from this process-wide variable, which every loaded
                // device shares. It is therefore cleared in finally, before any later pick could
                // see it.
                Environment.SetEnvironmentVariable("WINRT_PICKED_FILES", string.Join(";", photo, notes, extra));
                try
                {
                    sender.Ui(() => { chosen.AddFileCommand.Execute(null); });
                    // Chosen files arrive through activation after the command returns, so the
                    // count is polled until all three are in.
                    Assert.True(PeerDevice.Until(() => sender.Ui(() => (int)chosenItems.Count) == 3));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("WINRT_PICKED_FILES", null);
                }
                sender.Ui(() =>
                {
                    // Holding an item turns on selection mode. The last chosen item, extra.txt, is
                    // then selected and deleted, and select-all picks the two that remain. The
                    // next two asserts check those two on the list and in the chosen list.
                    chosen.ItemHoldCommand.Execute(null);
                    list.SelectedItems.Add(((IEnumerable<object>)chosenItems).Last());
                    chosen.DeleteFilesCommand.Execute(null);
                    chosen.SelectAllCommand.Execute(null);
                });
                Assert.Equal(2, sender.Ui(() => (int)list.SelectedItems.Count));
                Assert.Equal(2, sender.Ui(() => (int)chosenItems.Count));
                sender.Ui(() => { chosen.GotoSendToPageCommand.Execute(null); });
                // The page change and the gift box count both settle asynchronously, so they are
                // polled together.
                Assert.True(PeerDevice.Until(() => sender.Ui(() => sender.Frame.Content.GetType().Name == "SendToPage" && Static(sender, "ObtaTia.Managements.PrepareToSendManagement", "FilesCount") == 2)));
                // Worked: the gift box holds 2 files of 200,000 and 12 bytes ("meet at noon").
                // 200,012 / 1024 = 195.324…, shown rounded to two places as 195.32 KB.
                Assert.Equal("2个 / 195.32 KB", (string)Static(sender, "ObtaTia.Managements.PrepareToSendManagement", "GiftboxDisplayString"));

                // Send: tap the listed receiver.
                Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rex")), string.Join(",", sender.Shown));
                // Tapping the listed receiver starts the offer, and the sender then moves to its
                // transfer list.
                sender.TapUser(sender.User("Rex"));
                Assert.True(PeerDevice.Until(() => sender.Ui(() => sender.Frame.Content.GetType().Name) == "TransferListPage"));

                // Receive: both items end Done on both sides, each file in the folder for its type, byte for byte.
                Assert.True(PeerDevice.Until(() => Items(receiver).Count == 2 && Items(receiver).All(i => i.TransferState.ToString() == "Done"), 30),
                    string.Join(",", Items(receiver).Select(i => (string)i.TransferState.ToString())));
                // The sender's own two items must reach Done as well, polled without the 30 passed
                // on the receiver's wait.
                Assert.True(PeerDevice.Until(() => Items(sender).Count == 2 && Items(sender).All(i => i.TransferState.ToString() == "Done")));
                // The receiver ends on its transfer list page without the test navigating it
                // there.
                Assert.Equal("TransferListPage", receiver.Ui(() => (string)receiver.Frame.Content.GetType().Name));
                // Items are keyed by raw name, so a duplicate name would throw here; the two sent
                // names differ.
                var received = Items(receiver).ToDictionary(i => (string)i.RawName);
                string photoPath = received["beach.jpg"].FilePath, notesPath = received["notes.txt"].FilePath;
                Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(photoPath));
                Assert.Equal(File.ReadAllBytes(notes), File.ReadAllBytes(notesPath));
                // A picture lands under Public/Pictures/Camera Roll, while the text file goes
                // straight into the default storage folder, as the next assert checks.
                Assert.EndsWith(Path.Combine("Public", "Pictures", "Camera Roll", "beach.jpg"), photoPath);
                Assert.Equal((string)Static(receiver, "ObtaTia.App", "DefaultStorageFolder").Path, Path.GetDirectoryName(notesPath));

                // Both histories list them, and the statistics count them.
                Func<PeerDevice, string, List<string>> names = (d, select) => d.Ui(() =>
                {
                    // A fresh table object is made from the device's own type and queried on its
                    // UI thread at every poll. File names are sorted, so the order of writing does
                    // not matter.
                    dynamic table = Activator.CreateInstance(d.Type("ObtaTia.Database.Table.TransmittedTable"));
                    return ((IEnumerable<object>)(select == "Receive" ? table.SelectReceivedAll() : table.SelectSendAll())).Select(r => (string)((dynamic)r).FileName).OrderBy(n => n).ToList();
                });
                // The histories are polled, so their rows may be written after the items already
                // show Done.
                Assert.True(PeerDevice.Until(() => names(receiver, "Receive").SequenceEqual(new[] { "beach.jpg", "notes.txt" }) && names(sender, "Send").SequenceEqual(new[] { "beach.jpg", "notes.txt" })));
                // Only the photo counts as a picture: 200,000 / 1024 = 195.3125, shown as 195.31
                // KB on both sides. The 12-byte text file is left out.
                Assert.Equal("195.31 KB", (string)Static(receiver, "ObtaTia.App", "AppViewModel").TotalPictureSize);
                Assert.Equal("195.31 KB", (string)Static(sender, "ObtaTia.App", "AppViewModel").TotalPictureSize);

                // Serve: the whole raw file, a range of it, the thumbnail, and 404 for an unknown item or path.
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    string fileUri = received["beach.jpg"].FileUri, thumbnailUri = received["beach.jpg"].ThumbnailUri;
                    // .Result blocks the test thread. The whole file must come back as exactly
                    // 200,000 bytes of application/octet-stream.
                    var whole = http.GetAsync(fileUri).Result;
                    Assert.Equal(HttpStatusCode.OK, whole.StatusCode);
                    Assert.Equal(200_000, whole.Content.Headers.ContentLength);
                    Assert.Equal("application/octet-stream", whole.Content.Headers.ContentType.MediaType);
                    Assert.Equal(File.ReadAllBytes(photo), whole.Content.ReadAsByteArrayAsync().Result);

                    // Worked: an open range from byte 150,000 must answer 206 with bytes
                    // 150000-199999/200000. That is 200,000 − 150,000 = 50,000 bytes, exactly the
                    // file's tail.
                    var request = new HttpRequestMessage(HttpMethod.Get, fileUri);
                    request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(150_000, null);
                    var part = http.SendAsync(request).Result;
                    Assert.Equal(HttpStatusCode.PartialContent, part.StatusCode);
                    Assert.Equal("bytes 150000-199999/200000", part.Content.Headers.ContentRange.ToString());
                    Assert.Equal(50_000, part.Content.Headers.ContentLength);
                    Assert.Equal(File.ReadAllBytes(photo).Skip(150_000), part.Content.ReadAsByteArrayAsync().Result);

                    // A closed range: its length in the header, and only those bytes before the server closes.
                    using (var raw = new System.Net.Sockets.TcpClient("127.0.0.112", 2999) { ReceiveTimeout = 10000 })
                    using (var response = new MemoryStream())
                    {
                        // The request is written by hand with no Host header and no Connection:
                        // close. CopyTo then reads until the server closes the connection, and the
                        // ten-second receive timeout bounds that wait.
                        raw.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("GET " + new Uri(fileUri).PathAndQuery + " HTTP/1.1\r\nRange: bytes=0-99\r\n\r\n"));
                        raw.GetStream().CopyTo(response);
                        // Latin1 maps each byte to one char, so an index into text is also the
                        // byte offset into the response.
                        var text = System.Text.Encoding.Latin1.GetString(response.ToArray());
                        // The header form checked here has no space after the colon and ends lines
                        // with Environment.NewLine; the body offset below depends on that same
                        // line end.
                        Assert.Contains("Content-Length:100" + Environment.NewLine, text);
                        // Worked: the body starts after the first blank line, at its index plus
                        // two line ends (index + 4 with "\r\n"). The bytes from there must be
                        // bytes 0 to 99 of the photo and nothing more.
                        Assert.Equal(File.ReadAllBytes(photo).Take(100), response.ToArray().Skip(text.IndexOf(Environment.NewLine + Environment.NewLine) + 2 * Environment.NewLine.Length));
                    }

                    // The thumbnail URI must serve the photo's own bytes, all 200,000 of them.
                    Assert.Equal(File.ReadAllBytes(photo), http.GetByteArrayAsync(thumbnailUri).Result);
                    // Inserting x into the metadataid value names an item the server does not
                    // know, which must give 404. The next two lines try an unknown path and a
                    // download by msgid.
                    Assert.Equal(HttpStatusCode.NotFound, http.GetAsync(fileUri.Replace("metadataid=", "metadataid=x")).Result.StatusCode);
                    Assert.Equal(HttpStatusCode.NotFound, http.GetAsync("http://127.0.0.112:2999/other?a=1").Result.StatusCode);
                    Assert.Equal(HttpStatusCode.NotFound, http.GetAsync("http://127.0.0.112:2999/download?msgid=1").Result.StatusCode);
                }

                // Back from the transfer list and the send page: the gift box is emptied.
                sender.Ui(() => { sender.Frame.GoBack(); sender.Frame.GoBack(); });
                // Going back twice, from the transfer list and then from the send page, must leave
                // the gift box empty.
                Assert.Equal(0, (int)Static(sender, "ObtaTia.Managements.PrepareToSendManagement", "FilesCount"));
            }
            Directory.Delete(dir, true);
        }

        /// <summary>A share from another app: the stand-in's share-target activation reaches App.OnShareTargetActivated.</summary>
        private static void Share(PeerDevice device, params string[] paths)
        {
            // A unique variable name per call keeps one share from reading another's paths. Items
            // reads the variable during the call, so it is cleared right after.
            var setting = "OBTATIA_SHARE_" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable(setting, string.Join(";", paths));
            var source = device.Type("Windows.ApplicationModel.Activation.ActivationSource");
            // Items and Raise are non-public statics of the device's activation source, reached by
            // reflection. Items builds the shared items from the named variable.
            var items = source.GetMethod("Items", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { setting });
            Environment.SetEnvironmentVariable(setting, null);
            // The share operation and its event args come from non-public constructors, with the
            // args wrapping the operation. Raise then delivers them as a share-target activation.
            dynamic operation = Activator.CreateInstance(device.Type("Windows.ApplicationModel.DataTransfer.ShareTarget.ShareOperation"), BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { items }, null);
            var args = Activator.CreateInstance(device.Type("Windows.ApplicationModel.Activation.ShareTargetActivatedEventArgs"), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { operation }, null);
            source.GetMethod("Raise", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { args });
            // A share counts as done once the send page shows and the gift box holds one file per
            // path.
            Assert.True(PeerDevice.Until(() => device.Ui(() => device.Frame.Content.GetType().Name == "SendToPage" && Static(device, "ObtaTia.Managements.PrepareToSendManagement", "FilesCount") == paths.Length)));
        }

        /// <summary>
        /// The file gets its length from SetLength alone, with no data written, so it reads back as
        /// zeros. The handle is closed before the path is returned, so the app can open the file.
        /// </summary>
        private static string Sparse(string dir, string name, long size)
        {
            using (var file = File.Create(Path.Combine(dir, name))) file.SetLength(size);
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// The peer here is the test itself: a UDP socket sends its presence and a TCP listener
        /// plays its pipe. The test therefore controls when each upload is read, canceled or cut.
        /// </summary>
        [Fact]
        public void SharedFilesJoinTheGiftBoxAndACanceledOrCutUploadStopsAloneAndStaysOutOfTheHistory()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            // 64L << 20 is 64 MiB for each .bin file. That is large, so uploads stay under way
            // while their readers hold back.
            const long size = 64L << 20;
            using (var sender = new PeerDevice("127.0.0.113", "Sid"))
            using (var peer = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.114"), 55526)))
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
            {
                // The peer's pipe listener is started before the tap, since the sender connects to
                // it after the tap, as the Poll below shows.
                var listener = new System.Net.Sockets.TcpListener(IPAddress.Parse("127.0.0.114"), 55283);
                listener.Start();
                // Four files are shared: three .bin files of 64 MiB and a photo of 32L << 20 = 32
                // MiB, whose thumbnail is used later.
                Share(sender, Sparse(dir, "kept.bin", size), Sparse(dir, "dropped.bin", size), Sparse(dir, "cut.bin", size), Sparse(dir, "photo.jpg", 32L << 20));
                var presence = "{\"msg_type\":\"user_presence\",\"from\":\"WP.peer\",\"nickname\":\"Pia\",\"presence\":true,\"status\":\"RECEIVE\",\"ip\":\"127.0.0.114\",\"port\":\"2999\",\"os_type\":\"wp\",\"user_icon\":1}";
                // Presence is resent at every poll until the sender lists Pia, since a single
                // datagram may arrive before the sender listens, or be lost.
                Assert.True(PeerDevice.Until(() => { peer.Send(System.Text.Encoding.UTF8.GetBytes(presence), new IPEndPoint(IPAddress.Parse("127.0.0.113"), 55526)); return sender.Shown.Contains("Pia"); }));
                sender.TapUser(sender.User("Pia"));

                // The peer answers on the pipe with its framed presence; the sender then offers the files.
                Assert.True(listener.Server.Poll(10_000_000, System.Net.Sockets.SelectMode.SelectRead));
                // The accepted pipe stays open until the end of the enclosing block.
                using var pipe = listener.AcceptTcpClient();
                var json = System.Text.Encoding.UTF8.GetBytes(presence);
                // A frame is the two bytes 1, 1, then the JSON length as a four-byte int in this
                // machine's byte order from BitConverter, then the JSON. The fifth test reads the
                // sender's frames with the same layout.
                pipe.GetStream().Write(new byte[] { 1, 1 }.Concat(BitConverter.GetBytes(json.Length)).Concat(json).ToArray());
                // Four items on the transfer list page show that the sender took the answer and
                // made its offer.
                Assert.True(PeerDevice.Until(() => sender.Ui(() => sender.Frame.Content.GetType().Name) == "TransferListPage" && Items(sender).Count == 4));

                // Three uploads are under way (held by the unread socket); the transfer list's cancel hits one of them.
                var items = Items(sender).ToDictionary(i => (string)i.RawName);
                // ResponseHeadersRead returns once the headers arrive, so each body is a stream
                // over the live upload rather than a buffered copy. Only the three .bin files are
                // requested.
                var bodies = items.Where(i => i.Key.EndsWith(".bin")).ToDictionary(i => i.Key, i => http.GetAsync((string)i.Value.FileUri, HttpCompletionOption.ResponseHeadersRead).Result.Content.ReadAsStreamAsync().Result);
                var buffer = new byte[65536];
                // Reading the first 64 KiB of each body shows all three uploads have started. The
                // rest is left unread, so they stay under way.
                foreach (var body in bodies.Values) body.ReadExactly(buffer);
                sender.Ui(() =>
                {
                    // The tap handler takes its item from the sender element's DataContext. A bare
                    // Grid carrying dropped.bin therefore serves as the tapped button, with null
                    // event args.
                    dynamic element = Activator.CreateInstance(sender.Type("Windows.UI.Xaml.Controls.Grid"));
                    element.DataContext = items["dropped.bin"];
                    sender.Frame.Content.GetType().GetMethod("ItemButton_Tapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sender.Frame.Content, new object[] { element, null });
                });
                // Worked: kept starts at 65,536 for the bytes already read, and the loop adds the
                // rest. The total must be 64 × 1,048,576 = 67,108,864, so canceling one upload
                // leaves this one whole.
                long kept = buffer.Length, read;
                while ((read = bodies["kept.bin"].Read(buffer)) > 0) kept += read;
                Assert.Equal(size, kept);
                // The canceled upload must end in an IOException, not in a normal end of stream.
                Assert.ThrowsAny<IOException>(() => { while (bodies["dropped.bin"].Read(buffer) > 0) { } });

                // A thumbnail's reader goes away mid-send; then the server stops, which cuts the third upload short.
                using (var raw = new System.Net.Sockets.TcpClient("127.0.0.113", 2999))
                {
                    // Only the first 100 bytes of the thumbnail response are read.
                    raw.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("GET " + new Uri((string)items["photo.jpg"].ThumbnailUri).PathAndQuery + " HTTP/1.1\r\n\r\n"));
                    raw.GetStream().ReadExactly(buffer, 0, 100);
                    // Linger on with a zero timeout makes closing this socket reset the
                    // connection. The server thus loses its reader while it is still sending.
                    raw.LingerState = new System.Net.Sockets.LingerOption(true, 0);
                }
                // The server is stopped from the test thread, which cuts the third upload whose
                // body is still unread.
                Static(sender, "ObtaTia.Channel.MicroHTTPServer.HttpServer", "Instance").Stop();
                Assert.ThrowsAny<IOException>(() => { while (bodies["cut.bin"].Read(buffer) > 0) { } });

                // kept.bin must end Done and cut.bin Failed, while the canceled item stays
                // Canceled.
                Assert.True(PeerDevice.Until(() => items["kept.bin"].TransferState.ToString() == "Done" && items["cut.bin"].TransferState.ToString() == "Failed"));
                Assert.Equal("Canceled", (string)items["dropped.bin"].TransferState.ToString());
                // The poll waits for the first send-history row to appear; after that the history
                // must hold kept.bin alone.
                Func<List<string>> history = () => sender.Ui(() => ((IEnumerable<object>)((dynamic)Activator.CreateInstance(sender.Type("ObtaTia.Database.Table.TransmittedTable"))).SelectSendAll()).Select(r => (string)((dynamic)r).FileName).ToList());
                Assert.True(PeerDevice.Until(() => history().Count > 0));
                Assert.Equal(new[] { "kept.bin" }, history());
                // The listener is not in a using block, so it is stopped by hand here.
                listener.Stop();
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Four files sent to a real receiver each end in a different state, and none of them
        /// leaves a file or a history row behind.
        /// </summary>
        [Fact]
        public void AReceivedItemEndsInItsOwnStateWhenItExistsIsCanceledByThePeerIsCutShortOrDoesNotFit()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            const string all = "127.0.0.115,127.0.0.116";
            using (var receiver = new PeerDevice("127.0.0.115", "Rex", broadcast: all))
            using (var sender = new PeerDevice("127.0.0.116", "Sid", broadcast: all))
            {
                receiver.GoToReceivePage();
                // The first is pulled while the others wait; the last is larger than the receiver's free space.
                var free = new DriveInfo(receiver.Root).AvailableFreeSpace;
                // long.bin is 1 GiB (1L << 30), so its pull is still under way when the cancels
                // arrive.
                Share(sender, Sparse(dir, "long.bin", 1L << 30), Sparse(dir, "exists.bin", 10), Sparse(dir, "canceled.bin", 10), Sparse(dir, "huge.bin", free + (1L << 30)));
                Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rex")));
                sender.TapUser(sender.User("Rex"));
                // Bytes counted on the first item show that long.bin is being pulled.
                Assert.True(PeerDevice.Until(() => Items(receiver).Count == 4 && Items(receiver)[0].TransferedSize > 0), string.Join(",", Items(receiver).Select(i => (string)i.TransferState.ToString())));

                // The peer says it has one, cancels another over the pipe, and cancels the one being pulled on its transfer list.
                var offered = Items(receiver).ToDictionary(i => (string)i.RawName);
                // sent holds the sender's own items and offered the receiver's. The messages below
                // go out from the sender but name the receiver's items.
                var sent = Items(sender).ToDictionary(i => (string)i.RawName);
                dynamic rex = sender.User("Rex"), exists = Activator.CreateInstance(sender.Type("Shared.MessageProtocol.JsonMessage.ItemExistsMessage"));
                // The message names the receiver's item as a file by its Id.
                exists.message = "{\"item_type\":\"file\",\"item_id\":\"" + offered["exists.bin"].Id + "\"}";
                rex.Piper.SendMessage(exists);
                // This cancel goes over the sender's pipe and names the receiver item's Record_id.
                rex.SendCancelItemMessage(offered["canceled.bin"].Record_id, 0);
                // Canceling long.bin on the sender's side cuts the pull the receiver has under
                // way. The receiver records that item as Failed, not Canceled.
                Static(sender, "ObtaTia.Managements.TransferManagement", "Instance").TransferItemCanceled(sent["long.bin"]);
                var expected = new Dictionary<string, string> { ["long.bin"] = "Failed", ["exists.bin"] = "Exists", ["canceled.bin"] = "Canceled", ["huge.bin"] = "StorageFull" };
                Assert.True(PeerDevice.Until(() => expected.All(e => offered[e.Key].TransferState.ToString() == e.Value), 30),
                    string.Join(",", offered.Select(o => o.Key + "=" + o.Value.TransferState.ToString())));

                // Nothing is kept or listed.
                Assert.Empty(Directory.GetFiles((string)Static(receiver, "ObtaTia.App", "DefaultStorageFolder").Path));
                // The received history must have no rows at all.
                Assert.Empty(receiver.Ui(() => ((IEnumerable<object>)((dynamic)Activator.CreateInstance(receiver.Type("ObtaTia.Database.Table.TransmittedTable"))).SelectReceivedAll()).ToList()));
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A save folder chosen at one start and deleted before the next must give way to the
        /// default folder.
        /// </summary>
        [Fact]
        public void WhenTheChosenSaveFolderIsGoneAtTheNextStartAReceivedFileLandsInTheDefaultFolder()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            const string all = "127.0.0.119,127.0.0.120";
            // earlier's address is outside the broadcast list of the two devices that follow.
            using (var earlier = new PeerDevice("127.0.0.118", "Rex"))
            {
                // The folder is chosen on the SD card, and it is deleted before the device starts again.
                dynamic card = ((dynamic)earlier.Type("Windows.Storage.StorageFolder").GetMethod("GetFolderFromPathAsync").Invoke(null, new object[] { @"D:\" })).Result;
                // SetDefaultStorageFolder returns a task whose result is the chosen folder. Its
                // path is kept so it can be deleted and later checked for absence.
                string chosen = ((dynamic)earlier.Type("Shared.BaseClass.AppSettings").GetMethod("SetDefaultStorageFolder").Invoke(null, new object[] { card })).Result.Path;
                // earlier stays loaded until the end, but its peering is stopped on its UI thread
                // before a second device starts on the same root.
                earlier.Ui(() => { earlier.Peering.Stop(); });
                Directory.Delete(chosen, true);
                // root: earlier.Root gives the new device the same storage, with the saved setting
                // still pointing at the deleted folder.
                using (var receiver = new PeerDevice("127.0.0.119", "Rex", broadcast: all, root: earlier.Root))
                using (var sender = new PeerDevice("127.0.0.120", "Sid", broadcast: all))
                {
                    receiver.GoToReceivePage();
                    Share(sender, Sparse(dir, "notes1.txt", 10));
                    Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rex")));
                    sender.TapUser(sender.User("Rex"));
                    Assert.True(PeerDevice.Until(() => Items(receiver).Count == 1 && Items(receiver)[0].TransferState.ToString() == "Done", 30));
                    // The received file goes under Public/Pictures/NorvoMex in the shared root.
                    Assert.Equal(Path.Combine(receiver.Root, "Public", "Pictures", "NorvoMex", "notes1.txt"), (string)Items(receiver)[0].FilePath);
                    // The deleted folder is not created again.
                    Assert.False(Directory.Exists(chosen));
                }
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A tap on an element with no user must start nothing. A user tapped twice before it
        /// answers must still get exactly one offer.
        /// </summary>
        [Fact]
        public void ASendPageTapWhereNoUserIsDoesNothingAndAReceiverTappedTwiceBeforeItAnswersIsOfferedTheFilesOnce()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var sender = new PeerDevice("127.0.0.141", "Sid"))
            using (var peer = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.142"), 55526)))
            {
                var listener = new System.Net.Sockets.TcpListener(IPAddress.Parse("127.0.0.142"), 55283);
                listener.Start();
                try
                {
                    Share(sender, Sparse(dir, "once.bin", 10));
                    // The command gets an element that is not a user's. The single offer counted
                    // at the end shows that this tap started none.
                    sender.Ui(() => { sender.PageViewModel("SendToPageViewModel").UserGridItemCommand.Execute(sender.Element("no user here")); });

                    var presence = "{\"msg_type\":\"user_presence\",\"from\":\"WP.twice\",\"nickname\":\"Tia\",\"presence\":true,\"status\":\"RECEIVE\",\"ip\":\"127.0.0.142\",\"port\":\"2999\",\"os_type\":\"wp\",\"user_icon\":1}";
                    Assert.True(PeerDevice.Until(() => { peer.Send(System.Text.Encoding.UTF8.GetBytes(presence), new IPEndPoint(IPAddress.Parse("127.0.0.141"), 55526)); return sender.Shown.Contains("Tia"); }));
                    var tia = sender.User("Tia");
                    sender.TapUser(tia);
                    Assert.True(listener.Server.Poll(10_000_000, System.Net.Sockets.SelectMode.SelectRead));
                    using var pipe = listener.AcceptTcpClient();
                    // The second tap comes once the pipe exists but before the peer's presence
                    // answer, which is the case under test.
                    Assert.True(PeerDevice.Until(() => tia.Piper != null));
                    sender.TapUser(tia);

                    // The peer answers with its presence: the waiting tap sends one offer, however often it was made.
                    var json = System.Text.Encoding.UTF8.GetBytes(presence);
                    // The peer answers only now, after both taps.
                    pipe.GetStream().Write(new byte[] { 1, 1 }.Concat(BitConverter.GetBytes(json.Length)).Concat(json).ToArray());
                    var offers = 0;
                    // The lambda reads every frame already received: six header bytes, an int body
                    // length at offset 2, then the body. Each body containing "content_items"
                    // counts as an offer, and offers keeps its count between calls.
                    Func<int> read = () =>
                    {
                        while (pipe.Available > 0)
                        {
                            var header = new byte[6];
                            pipe.GetStream().ReadExactly(header);
                            var body = new byte[BitConverter.ToInt32(header, 2)];
                            pipe.GetStream().ReadExactly(body);
                            if (System.Text.Encoding.UTF8.GetString(body).Contains("\"content_items\"")) offers++;
                        }
                        return offers;
                    };
                    Assert.True(PeerDevice.Until(() => read() > 0));
                    // This allows three more seconds for a second offer. The result is not
                    // asserted because the wait is expected to time out; the next line checks the
                    // count is still one.
                    PeerDevice.Until(() => read() > 1, 3);
                    Assert.Equal(1, offers);
                }
                finally
                {
                    // The listener is stopped in finally, so its address and port are released
                    // even when an assertion fails.
                    listener.Stop();
                }
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A downloader stopped while it pulls nothing must still pull the next received file to
        /// Done.
        /// </summary>
        [Fact]
        public void AStopWhileNothingIsPulledLeavesTheNextReceivedFileToEndDone()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            const string all = "127.0.0.201,127.0.0.202";
            using (var receiver = new PeerDevice("127.0.0.201", "Rex", broadcast: all))
            using (var sender = new PeerDevice("127.0.0.202", "Sid", broadcast: all))
            {
                receiver.GoToReceivePage();
                // The downloader is stopped on the UI thread before anything has been offered.
                receiver.Ui(() => { Static(receiver, "ObtaTia.Utilities.Downloader", "Instance").Stop(); });
                Share(sender, Sparse(dir, "later.txt", 10));
                Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rex")));
                sender.TapUser(sender.User("Rex"));
                Assert.True(PeerDevice.Until(() => Items(receiver).Count == 1 && Items(receiver)[0].TransferState.ToString() == "Done", 30),
                    string.Join(",", Items(receiver).Select(i => (string)i.TransferState.ToString())));
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Selection mode tapped on before the photos load, or on an album with no photos, must
        /// leave the mode unchanged.
        /// </summary>
        [Fact]
        public void SelectPageTappedIntoSelectionModeBeforeItsPhotosAreLoadedOrWithAnAlbumWithoutPhotosStaysAsItIs()
        {
            using (var device = new PeerDevice("127.0.0.143", "Sel"))
            {
                // The only album is the app's own empty folder; the first tap comes before it is loaded, the second after.
                dynamic page = null, model = null;
                // The click handler is private, so it is invoked by reflection with a null sender
                // and null args.
                Action tap = () => page.GetType().GetMethod("ChangeSelectionMode_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null, null });
                // Navigating and tapping in one UI call makes the first tap land before the page
                // has loaded its album.
                device.Ui(() => { device.Frame.Navigate(device.Type("ObtaTia.Pages.SelectPage")); page = device.Frame.Content; model = page.DataContext; tap(); });
                // A selected album and a collapsed mask panel show that loading has finished.
                Assert.True(PeerDevice.Until(() => device.Ui(() => model.SelectedPhotoAlbum != null && model.MaskPanelVisibility.ToString() == "Collapsed")));
                device.Ui(tap);
                // After the second tap, on the loaded but empty album, the mode must still be
                // None.
                Assert.Equal("None", device.Ui(() => (string)model.PhotoSelectionMode.ToString()));
            }
        }

        /// <summary>
        /// StopAllItem asked while the UI thread keeps adding items must still cancel every one of
        /// them.
        /// </summary>
        [Fact]
        public void StopAllAskedWhileTheUiThreadAddsItemsCancelsEveryWaitingItem()
        {
            using (var device = new PeerDevice("127.0.0.203", "Sto"))
            {
                dynamic management = Static(device, "ObtaTia.Managements.TransferManagement", "Instance");
                dynamic waiting = Enum.Parse(device.Type("Shared.BaseClass.TransferItemStateEnum"), "Waiting");
                var model = device.Type("ObtaTia.Model.TransferModel");
                // All adding happens in one UI call. StopAllItem is asked at item 20,000 and its
                // task kept, while 30,000 more items are added after it.
                var stop = device.Ui(() =>
                {
                    System.Threading.Tasks.Task task = null;
                    for (int n = 0; n < 50_000; n++)
                    {
                        dynamic item = Activator.CreateInstance(model);
                        item.TransferState = waiting;
                        management.TransferItems.Add(item);
                        if (n == 20_000) task = management.StopAllItem();
                    }
                    return task;
                });
                // The stop's task must complete within ten seconds.
                Assert.True(stop.Wait(10000));
                // The distinct states must be exactly Canceled, so every item, including those
                // added after the call, is canceled. An empty list would also fail here.
                Assert.Equal(new[] { "Canceled" }, Items(device).Select(i => (string)i.TransferState.ToString()).Distinct());
            }
        }

        /// <summary>
        /// The photos of the first album with pictures are grouped by date, and a Back press in
        /// selection mode first clears the selection.
        /// </summary>
        [Fact]
        public void SelectPageGroupsTheFirstAlbumsPhotosByDateAndBackFirstCancelsTheSelection()
        {
            using (var device = new PeerDevice("127.0.0.117", "Sel"))
            {
                // The pictures library path is read through the device's KnownFolders, so the
                // folders below are made in this device's library.
                string pictures = device.Ui(() => (string)((dynamic)device.Type("Windows.Storage.KnownFolders").GetProperty("PicturesLibrary").GetValue(null)).Path);
                var roll = Directory.CreateDirectory(Path.Combine(pictures, "Camera Roll")).FullName;
                foreach (var name in new[] { "a.jpg", "b.jpg" }) File.WriteAllBytes(Path.Combine(roll, name), new byte[] { 1 });
                Directory.CreateDirectory(Path.Combine(pictures, "Other"));
                device.Ui(() => { device.Frame.Navigate(device.Type("ObtaTia.Pages.SelectPage")); });
                dynamic page = device.Ui(() => device.Frame.Content), model = device.Ui(() => page.DataContext);
                Assert.True(PeerDevice.Until(() => device.Ui(() => model.Photos != null)));
                var groups = device.Ui(() => ((IEnumerable<object>)model.Photos).Select(g => (string)((dynamic)g).Key + ":" + ((IEnumerable<object>)g).Count()).ToList());
                // Worked: both photos form one group, keyed by a.jpg's creation date as
                // yyyy-MM-dd, with a count of 2. The empty Other album adds no group.
                Assert.Equal(new[] { File.GetCreationTime(Path.Combine(roll, "a.jpg")).ToString("yyyy-MM-dd") + ":2" }, groups);
                // The album that holds photos is the one selected.
                Assert.Equal("Camera Roll", device.Ui(() => (string)model.SelectedPhotoAlbum.Name));

                // Selection mode on (the list takes the mode as its binding would) and a photo selected: Back clears it and stays.
                dynamic list = device.Ui(() => page.GetType().GetField("PhotoListView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page));
                device.Ui(() =>
                {
                    // The handler is invoked directly, and the list's mode is then copied from the
                    // model before one photo is selected.
                    page.GetType().GetMethod("ChangeSelectionMode_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null, null });
                    list.SelectionMode = model.PhotoSelectionMode;
                    list.SelectedItems.Add(((IEnumerable<object>)list.ItemsSource).First());
                });
                // PressBack returns whether Back was handled. True here means the page used it to
                // clear the selection instead of leaving.
                Func<bool> back = () => ((System.Threading.Tasks.Task<bool>)device.Type("Windows.Phone.UI.Input.HardwareButtons").GetMethod("PressBack").Invoke(null, null)).Result;
                Assert.True(back());
                Assert.Equal(0, device.Ui(() => (int)list.SelectedItems.Count));
                Assert.Equal("None", device.Ui(() => (string)list.SelectionMode.ToString()));
                // The page must still be the current one after Back.
                Assert.Equal("SelectPage", device.Ui(() => (string)device.Frame.Content.GetType().Name));
            }
        }

        /// <summary>
        /// Thumbnail loading that is stopped mid-run and started again must still fill in every
        /// photo.
        /// </summary>
        [Fact]
        public void SelectedAlbumsThumbnailLoadingStartedAgainAfterAStopLoadsEveryPhoto()
        {
            using (var device = new PeerDevice("127.0.0.131", "Alb"))
            {
                string pictures = device.Ui(() => (string)((dynamic)device.Type("Windows.Storage.KnownFolders").GetProperty("PicturesLibrary").GetValue(null)).Path);
                var roll = Directory.CreateDirectory(Path.Combine(pictures, "Camera Roll")).FullName;
                // There are 100 photos of one byte each, enough that the first run is still
                // loading when it is stopped.
                for (var i = 0; i < 100; i++) File.WriteAllBytes(Path.Combine(roll, i + ".jpg"), new byte[] { 1 });
                device.Ui(() => { device.Frame.Navigate(device.Type("ObtaTia.Pages.SelectPage")); });
                dynamic model = device.Ui(() => device.Frame.Content.DataContext);
                Assert.True(PeerDevice.Until(() => device.Ui(() => model.Photos != null)));
                dynamic album = device.Ui(() => model.SelectedPhotoAlbum);
                // The album's file list is copied once, but its items are the live photo objects
                // whose size and thumbnail fill in.
                var photos = ((IEnumerable<object>)album.Files).Cast<dynamic>().ToList();

                // The first run is stopped while it loads, the second loads every photo's size and thumbnail.
                device.Ui(() => { album.StartGetThumbnailAsync(false); });
                // SpinUntil waits on the test thread, up to ten seconds, for the first photo's
                // size. The stop below therefore comes while loading is under way.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => photos[0].FileSize > 0, 10000));
                // Stop and restart happen in one UI call, with no gap between them.
                device.Ui(() => { album.StopGetThumbnailAsync(); album.StartGetThumbnailAsync(false); });
                // Each photo is 1 byte, so FileSize == 1 together with a thumbnail on all of them
                // shows that the second run covered all 100.
                Assert.True(PeerDevice.Until(() => photos.All(p => p.FileSize == 1 && p.Thumbnail != null)));
            }
        }
    }
}
