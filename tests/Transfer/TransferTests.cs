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
    public class TransferTests
    {
        private static dynamic Static(PeerDevice device, string type, string member) => device.Type(type).GetProperty(member).GetValue(null);

        private static List<dynamic> Items(PeerDevice device) => device.Ui(() => ((IEnumerable<object>)Static(device, "ObtaTia.Managements.TransferManagement", "Instance").TransferItems).Cast<dynamic>().ToList());

        [Fact]
        public void ChosenFilesGoToAListedDeviceWhichKeepsThemInTheFolderOfTheirTypeAndBothHistoriesListThem()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obtatia-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
            var photo = Path.Combine(dir, "beach.jpg");
            var notes = Path.Combine(dir, "notes.txt");
            var extra = Path.Combine(dir, "extra.txt");
            File.WriteAllBytes(photo, Enumerable.Range(0, 200_000).Select(i => (byte)(i * 7)).ToArray());
            File.WriteAllText(notes, "meet at noon");
            File.WriteAllText(extra, "not this one");
            const string all = "127.0.0.111,127.0.0.112";
            using (var receiver = new PeerDevice("127.0.0.111", "Rex", broadcast: all))
            using (var sender = new PeerDevice("127.0.0.112", "Sid", broadcast: all))
            {
                receiver.GoToReceivePage();

                // Choose: the picker's files come back through App.OnActivated; one is selected and deleted, the rest go on.
                sender.Ui(() => { sender.Frame.Navigate(sender.Type("ObtaTia.Pages.ChosenPage")); });
                dynamic chosen = sender.PageViewModel("ChosenPageViewModel");
                dynamic list = sender.Ui(() => sender.Frame.Content.GetType().GetField("ChosenListView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(sender.Frame.Content));
                dynamic chosenItems = Static(sender, "ObtaTia.App", "AppViewModel").ChosenItemList;
                Environment.SetEnvironmentVariable("WINRT_PICKED_FILES", string.Join(";", photo, notes, extra));
                try
                {
                    sender.Ui(() => { chosen.AddFileCommand.Execute(null); });
                    Assert.True(PeerDevice.Until(() => sender.Ui(() => (int)chosenItems.Count) == 3));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("WINRT_PICKED_FILES", null);
                }
                sender.Ui(() =>
                {
                    chosen.ItemHoldCommand.Execute(null);
                    list.SelectedItems.Add(((IEnumerable<object>)chosenItems).Last());
                    chosen.DeleteFilesCommand.Execute(null);
                    chosen.SelectAllCommand.Execute(null);
                });
                Assert.Equal(2, sender.Ui(() => (int)list.SelectedItems.Count));
                Assert.Equal(2, sender.Ui(() => (int)chosenItems.Count));
                sender.Ui(() => { chosen.GotoSendToPageCommand.Execute(null); });
                Assert.True(PeerDevice.Until(() => sender.Ui(() => sender.Frame.Content.GetType().Name == "SendToPage" && Static(sender, "ObtaTia.Managements.PrepareToSendManagement", "FilesCount") == 2)));
                Assert.Equal("2个 / 195.32 KB", (string)Static(sender, "ObtaTia.Managements.PrepareToSendManagement", "GiftboxDisplayString"));

                // Send: tap the listed receiver.
                Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rex")), string.Join(",", sender.Shown));
                sender.TapUser(sender.User("Rex"));
                Assert.True(PeerDevice.Until(() => sender.Ui(() => sender.Frame.Content.GetType().Name) == "TransferListPage"));

                // Receive: both items end Done on both sides, each file in the folder for its type, byte for byte.
                Assert.True(PeerDevice.Until(() => Items(receiver).Count == 2 && Items(receiver).All(i => i.TransferState.ToString() == "Done"), 30),
                    string.Join(",", Items(receiver).Select(i => (string)i.TransferState.ToString())));
                Assert.True(PeerDevice.Until(() => Items(sender).Count == 2 && Items(sender).All(i => i.TransferState.ToString() == "Done")));
                Assert.Equal("TransferListPage", receiver.Ui(() => (string)receiver.Frame.Content.GetType().Name));
                var received = Items(receiver).ToDictionary(i => (string)i.RawName);
                string photoPath = received["beach.jpg"].FilePath, notesPath = received["notes.txt"].FilePath;
                Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(photoPath));
                Assert.Equal(File.ReadAllBytes(notes), File.ReadAllBytes(notesPath));
                Assert.EndsWith(Path.Combine("Public", "Pictures", "Camera Roll", "beach.jpg"), photoPath);
                Assert.Equal((string)Static(receiver, "ObtaTia.App", "DefaultStorageFolder").Path, Path.GetDirectoryName(notesPath));

                // Both histories list them, and the statistics count them.
                Func<PeerDevice, string, List<string>> names = (d, select) => d.Ui(() =>
                {
                    dynamic table = Activator.CreateInstance(d.Type("ObtaTia.Database.Table.TransmittedTable"));
                    return ((IEnumerable<object>)(select == "Receive" ? table.SelectReceivedAll() : table.SelectSendAll())).Select(r => (string)((dynamic)r).FileName).OrderBy(n => n).ToList();
                });
                Assert.True(PeerDevice.Until(() => names(receiver, "Receive").SequenceEqual(new[] { "beach.jpg", "notes.txt" }) && names(sender, "Send").SequenceEqual(new[] { "beach.jpg", "notes.txt" })));
                Assert.Equal("195.31 KB", (string)Static(receiver, "ObtaTia.App", "AppViewModel").TotalPictureSize);
                Assert.Equal("195.31 KB", (string)Static(sender, "ObtaTia.App", "AppViewModel").TotalPictureSize);

                // Serve: the whole raw file, a range of it, the thumbnail, and 404 for an unknown item or path.
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    string fileUri = received["beach.jpg"].FileUri, thumbnailUri = received["beach.jpg"].ThumbnailUri;
                    var whole = http.GetAsync(fileUri).Result;
                    Assert.Equal(HttpStatusCode.OK, whole.StatusCode);
                    Assert.Equal(200_000, whole.Content.Headers.ContentLength);
                    Assert.Equal("application/octet-stream", whole.Content.Headers.ContentType.MediaType);
                    Assert.Equal(File.ReadAllBytes(photo), whole.Content.ReadAsByteArrayAsync().Result);

                    var request = new HttpRequestMessage(HttpMethod.Get, fileUri);
                    request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(150_000, null);
                    var part = http.SendAsync(request).Result;
                    Assert.Equal(HttpStatusCode.PartialContent, part.StatusCode);
                    Assert.Equal("bytes 150000-199999/200000", part.Content.Headers.ContentRange.ToString());
                    Assert.Equal(50_000, part.Content.Headers.ContentLength);
                    Assert.Equal(File.ReadAllBytes(photo).Skip(150_000), part.Content.ReadAsByteArrayAsync().Result);

                    Assert.Equal(File.ReadAllBytes(photo), http.GetByteArrayAsync(thumbnailUri).Result);
                    Assert.Equal(HttpStatusCode.NotFound, http.GetAsync(fileUri.Replace("metadataid=", "metadataid=x")).Result.StatusCode);
                    Assert.Equal(HttpStatusCode.NotFound, http.GetAsync("http://127.0.0.112:2999/other?a=1").Result.StatusCode);
                }

                // Back from the transfer list and the send page: the gift box is emptied.
                sender.Ui(() => { sender.Frame.GoBack(); sender.Frame.GoBack(); });
                Assert.Equal(0, (int)Static(sender, "ObtaTia.Managements.PrepareToSendManagement", "FilesCount"));
            }
            Directory.Delete(dir, true);
        }
    }
}
