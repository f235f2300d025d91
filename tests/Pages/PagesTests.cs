// The remaining pages' jobs, each reached from the hub as the app reaches it: inbox, statistics, settings,
// user info, about, the test bed, and proximity between this device and a second one loaded anew.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ObtaTia.Channel.MicrosoftPeer;
using ObtaTia.ConverterClass;
using ObtaTia.DataSources;
using ObtaTia.Model;
using ObtaTia.Pages;
using ObtaTia.Pages.Settings;
using ObtaTia.Pages.TestBed;
using ObtaTia.StartTests;
using ObtaTia.Utilities;
using ObtaTia.ViewModel;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.Utilities;
using SharedTests;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Xunit;

namespace ObtaTia.PagesTests
{
    [Collection("HostedApp")]
    public class PagesTests
    {
        // The stand-in's launcher and e-mail compose log to the standard error.
        private static readonly StringWriter standIn = new StringWriter();
        /// <summary>
        /// Runs once before any test in the class, so every test reads the same growing buffer.
        /// Wrapping it with Synchronized lets writes from any thread and reads by Logged share it
        /// without interleaving.
        /// </summary>
        static PagesTests() { Console.SetError(TextWriter.Synchronized(standIn)); }

        /// <summary>
        /// The hub page's view model, taken from the hosted hub's resources. Each test reaches its
        /// page through one of this view model's commands, as a tap on the hub would.
        /// </summary>
        private static MainPageViewModel Hub => (MainPageViewModel)HostedApp.Hub.Resources["MainPageViewModel"];

        /// <summary>
        /// Every test starts from the hub that the HostedApp collection set up; without it, neither
        /// Open nor the Hub property has anything to work from.
        /// </summary>
        public PagesTests() { Assert.NotNull(HostedApp.Hub); }

        /// <summary>
        /// Polls done until it returns true or the deadline passes. With the default of 15 seconds
        /// and a 50 ms sleep, that is about 300 polls.
        /// </summary>
        private static bool Until(Func<bool> done, int seconds = 15)
        {
            // The sleep sits in the loop's increment, so the first check happens at once and each
            // later check follows a 50 ms pause.
            for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; Thread.Sleep(50)) if (done()) return true;
            // One last check after the deadline, so a condition met just as time runs out still
            // counts.
            return done();
        }

        /// <summary>
        /// True once the captured error output contains text. The buffer is never cleared, so a
        /// line logged by an earlier test also matches.
        /// </summary>
        private static bool Logged(string text) => Until(() => standIn.ToString().Contains(text));

        /// <summary>
        /// Runs tap on the UI thread and waits for it to finish. It then polls until the root frame
        /// shows a T, because navigation can complete after tap returns. A timeout fails the test
        /// with the type's name.
        /// </summary>
        private static T Open<T>(Action tap) where T : Page
        {
            // Wait blocks the test thread until tap has run on the UI thread; any exception tap
            // throws comes out of Wait wrapped in an AggregateException.
            HostedApp.OnUiThread(tap).Wait();
            Assert.True(Until(() => App.RootFrame.Content is T), "not on " + typeof(T).Name);
            return (T)App.RootFrame.Content;
        }

        /// <summary>
        /// Reads a private instance field of the page by name, such as a named control. If no field
        /// has that name, GetField yields null and GetValue throws a NullReferenceException.
        /// </summary>
        private static T Named<T>(Page page, string name) => (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

        /// <summary>
        /// Goes back one page through the app's own back command, on the UI thread. Tests call it
        /// once for each page they opened, so the next test starts again from the hub.
        /// </summary>
        private static void Back() => HostedApp.OnUiThread(() => App.AppViewModel.GobackCommand.DoExecute(null)).Wait();

        /// <summary>
        /// Reads AppSettings as the newly loaded copy of the app sees it. By default it reads a
        /// static property. With call set, it invokes a static parameterless method returning a
        /// Task and reads Result by reflection, because that task's type belongs to the other load.
        /// </summary>
        private static object ReadFresh(FreshProcess fresh, string name, bool call = false)
        {
            var settings = fresh.Of(typeof(AppSettings));
            if (!call) return settings.GetProperty(name).GetValue(null);
            var task = (Task)settings.GetMethod(name).Invoke(null, null);
            // Waits up to 10 seconds. If the task is still running after that, reading Result
            // below blocks until it ends.
            task.Wait(10000);
            return task.GetType().GetProperty("Result").GetValue(task);
        }

        /// <summary>
        /// Creates the file, or overwrites one of the same name, writes the text and returns the
        /// file's full path.
        /// </summary>
        private static async Task<string> NewFile(StorageFolder folder, string name, string text)
        {
            var file = await folder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteTextAsync(file, text);
            return file.Path;
        }

        [Fact]
        public async Task InboxListsReceivedFilesByPivotAndATapOpensOne()
        {
            // A real file, so that opening the received row later has an existing path to launch.
            var photo = await NewFile(ApplicationData.Current.LocalFolder, "inbox-photo.png", "png");
            // Two received rows point at the same file: a photo and a song. The song row shows
            // whether each pivot lists only its own file type.
            App.DBTransmittedTable.Add(new TransferModel { RawName = "inbox-photo.png", FilePath = photo, FileSize = 3, FileType = FileTypeEnum.Photo, TransferType = TransferTypeEnum.Receive });
            App.DBTransmittedTable.Add(new TransferModel { RawName = "inbox-song.mp3", FilePath = photo, FileSize = 3, FileType = FileTypeEnum.Music, TransferType = TransferTypeEnum.Receive });
            // Table writes can land later, so this waits until both rows come back. It counts only
            // names with this test's "inbox-" prefix, so rows left by earlier runs don't change
            // the count.
            Assert.True(Until(() => App.DBTransmittedTable.SelectReceivedAll().Count(r => r.FileName.StartsWith("inbox-")) == 2));

            var page = Open<InboxPage>(() => Hub.ViewHistoryCommand.DoExecute(null));
            var inbox = (InboxPageViewMode)page.DataContext;
            var row = inbox.Photos.Single(r => r.FileName == "inbox-photo.png");
            // The music list stays null until its pivot label is tapped, while the photo list is
            // filled when the page opens.
            Assert.Null(inbox.Music);
            Assert.Equal(Visibility.Visible, inbox.OpenFileTipVisibility);

            // Label_Tapped is the page's private handler. It is invoked with the music label as
            // sender, just as a tap on that label would call it.
            var labelTapped = typeof(InboxPage).GetMethod("Label_Tapped", BindingFlags.Instance | BindingFlags.NonPublic);
            await HostedApp.OnUiThread(() => labelTapped.Invoke(page, new object[] { Named<object>(page, "MusicLabel"), new TappedRoutedEventArgs() }));
            // After the tap, the music list holds the song and not the photo, and the music list
            // view takes the place of the photo grid.
            Assert.Contains(inbox.Music, r => r.FileName == "inbox-song.mp3");
            Assert.DoesNotContain(inbox.Music, r => r.FileName == "inbox-photo.png");
            Assert.Equal(Visibility.Visible, Named<ListView>(page, "MusicListView").Visibility);
            Assert.Equal(Visibility.Collapsed, Named<GridView>(page, "PhotoListView").Visibility);

            // PlayFileItemCommand takes the row from the DataContext of the event's
            // OriginalSource. The launcher then logs the row's path to standard error, which is
            // where Logged looks for it.
            App.AppViewModel.PlayFileItemCommand.DoExecute(new TappedRoutedEventArgs { OriginalSource = new Grid { DataContext = row } });
            Assert.True(Logged("Launcher opens " + photo));
            Back();
        }

        [Fact]
        public void ATapOnACommandGridOrACommandStackPanelRunsItsCommandWithItsParameter()
        {
            // run records each parameter the command receives, in the order the taps happen.
            var run = new System.Collections.Generic.List<object>();
            var command = new Shared.MvvmHelper.Command(p => run.Add(p));
            // The private field behind UIElement's Tapped event holds the handlers each control
            // attached to itself. Invoking it acts as a tap. If a control attached no handler, the
            // null-conditional call skips it and the assertion below fails.
            var tapped = typeof(UIElement).GetField("Tapped", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (UIElement panel in new UIElement[] { new UIControls.CommandGrid { Command = command, CommandParameter = "grid" }, new UIControls.CommandStackPanel { Command = command, CommandParameter = "panel" } })
            {
                ((TappedEventHandler)tapped.GetValue(panel))?.Invoke(panel, new TappedRoutedEventArgs());
            }
            // Getting both parameters in this order shows that each control runs its own Command
            // with its own CommandParameter.
            Assert.Equal(new object[] { "grid", "panel" }, run);
        }

        [Fact]
        public void TotalsFollowTheCountersPerTypeAndOverall()
        {
            // A ConcurrentBag lets the handler add property names from whichever thread raises
            // PropertyChanged.
            var changed = new System.Collections.Concurrent.ConcurrentBag<string>();
            PropertyChangedEventHandler record = (s, e) => changed.Add(e.PropertyName);
            App.AppViewModel.PropertyChanged += record;
            // Receives 2048 bytes of music and sends 1024. The expected total is worked out from
            // AppSettings' receive and send counters rather than the fixed sum 3072, so amounts
            // counted by earlier tests still match.
            App.AppViewModel.RecieveMusicFile(2048);
            App.AppViewModel.SendMusicFile(1024);
            Assert.Equal(Utils.AdjustedFileSize(AppSettings.MusicRecieveSize + AppSettings.MusicSendSize), App.AppViewModel.TotalMusicSize);
            Assert.EndsWith("KB", App.AppViewModel.TotalMusicSize);
            Assert.NotEqual("0KB", App.AppViewModel.TotalTransferSize);
            // Change notices may come after the counters are updated, so this waits until both
            // total names have been seen.
            Assert.True(Until(() => changed.Contains("TotalMusicSize") && changed.Contains("TotalTransferSize")));
            // Unsubscribes, so later changes to the shared view model no longer feed this test's
            // bag.
            App.AppViewModel.PropertyChanged -= record;
        }

        [Fact]
        public async Task SettingsPersistTheChosenFolderIsKeptAndSpaceIsRead()
        {
            // The settings page's DataContext is the app-wide ApplicationViewModel, and setting
            // its properties below is what the next start must read back.
            var page = Open<SettingsPage>(() => Hub.SettingsCommand.DoExecute(null));
            var settings = (ApplicationViewModel)page.DataContext;
            settings.MenuNotificationVisibility = Visibility.Collapsed;
            settings.PicturesWallViaMobileData = false;
            // Given a drive root, SetDefaultStorageFolder returns a folder with a fixed name
            // inside it rather than the root itself, as the name check shows.
            var chosen = await AppSettings.SetDefaultStorageFolder(await StorageFolder.GetFolderFromPathAsync(@"D:\"));
            Assert.Equal("NorvoMex", chosen.Name);

            // The next start of this device reads them back; the start takes the folder as App.DefaultStorageFolder.
            var fresh = new FreshProcess();
            // Each read goes through the separately loaded copy's AppSettings, so the values must
            // have been stored, not just held in this process's memory.
            Assert.Equal(false, ReadFresh(fresh, "MenuNotificationVisible"));
            Assert.Equal(false, ReadFresh(fresh, "PicturesWallViaMobileData"));
            // The folder getter is asynchronous, hence call: true. The folder it returns belongs
            // to the other load, so its Path is read by reflection and compared with the chosen
            // folder's.
            var folder = ReadFresh(fresh, "GetDefaultStorageFolder", call: true);
            Assert.Equal(chosen.Path, folder.GetType().GetProperty("Path").GetValue(folder));

            // The phone's capacity is at least its free space, and some space is free. For the SD
            // card, the test only requires that a free-space string is produced.
            Assert.True(App.StorageSpacePhone.CapacityByte >= App.StorageSpacePhone.FreeSpaceByte && App.StorageSpacePhone.FreeSpaceByte > 0);
            Assert.NotNull(App.StorageSpaceSDCard.FreeSpaceString);
            Back();
        }

        [Fact]
        public void NicknameAndIconPersistAndGoInTheNextPresence()
        {
            // The user info page is opened from the hub. Its DataContext is the same app-wide
            // ApplicationViewModel.
            var page = Open<UserInfo>(() => Hub.ChangeUserInfoCommand.DoExecute(null));
            var user = (ApplicationViewModel)page.DataContext;
            // Takes the fifth entry of the page's UserIcons resource. That entry's index and path
            // are what the nickname and icon checks compare against.
            var icon = ((UserIcons)page.Resources["UserIcons"])[4];
            user.UserIconIndex = icon.IconIndex;
            user.UserNickName = "Pages Bob";
            // Setting the index switches the icon Uri to that entry's path, and the converter maps
            // the path back to the same index.
            Assert.Equal(icon.IconPath, user.UserIconUri.OriginalString);
            Assert.Equal(icon.IconIndex, new UserIconConverter().ConvertBack(icon.IconPath, typeof(int), null, ""));

            // A presence message built now reads the current nickname and icon, so the next
            // announcement to peers carries the new values.
            var presence = new PresenceMessage(PresenceStatusModeEnum.RECEIVE, true);
            Assert.Equal("Pages Bob", presence.user_name);
            Assert.Equal(icon.IconIndex, presence.user_icon);

            // A newly loaded copy reads both values back, which shows they were stored.
            var fresh = new FreshProcess();
            Assert.Equal("Pages Bob", ReadFresh(fresh, "UserNickName"));
            Assert.Equal(icon.IconIndex, ReadFresh(fresh, "UserIcon"));
            Back();
        }

        [Fact]
        public void AboutShowsTheVersionComposesTheReportAndOpensThePolicyAndTheGuide()
        {
            // About's view model comes from the page's resources, not its DataContext.
            var page = Open<About>(() => Hub.GotoAboutCommand.DoExecute(null));
            var about = (AboutViewModel)page.Resources["AboutViewModel"];
            // AppVer is the device's display version with the "Ver : " prefix; the next line rules
            // out an empty version passing this check.
            Assert.Equal("Ver : " + DeviceInfos.Instance.AppVerDisplayString, about.AppVer);
            Assert.False(string.IsNullOrEmpty(DeviceInfos.Instance.AppVerDisplayString));

            // Each command goes through the launcher or the e-mail compose, and Logged waits for
            // the matching line on standard error.
            about.FacebookCommand.DoExecute(null);
            Assert.True(Logged("Launcher opens https://facebook.com/exampleapp"));
            about.OpenEmailCommand.DoExecute(null);
            Assert.True(Logged("E-mail to feedback@mail.example"));
            // The report body carries one "Name : value" line per field. Region is compared with
            // this machine's own GeographicRegion display name.
            var body = about.GetUserReport().Body;
            Assert.Contains("DeviceName : Device", body);
            Assert.Contains("OperatingSystem : WindowsPhone", body);
            Assert.Contains("Region : " + new Windows.Globalization.GeographicRegion().DisplayName, body);

            // Opens the privacy policy page and then the guide, going back from each. The last
            // Back leaves About for the hub.
            Open<PrivacyPolicyPage>(() => about.PrivacyPolicyCommand.DoExecute(null));
            Back();
            Open<QSG>(() => App.AppViewModel.GotoQSGCommand.DoExecute(null));
            Back();
            Back();
        }

        [Fact]
        public async Task TestBedShowsTheLibrariesTheirFilesAndThePromotedApps()
        {
            // A file in the videos library, so the library's listing has a known name to find.
            await NewFile(KnownFolders.VideosLibrary, "testbed-clip.mp4", "mp4");
            // Navigates to the test bed root directly through the frame, not through a hub
            // command.
            var root = Open<FileSystemRoot>(() => App.RootFrame.Navigate(typeof(FileSystemRoot)));
            var folders = Named<GridView>(root, "Folders");
            // The library tiles are filled asynchronously, so this waits until there are six of
            // them.
            Assert.True(Until(() => (folders.ItemsSource as System.Collections.IList)?.Count == 6));
            Assert.Equal(2, ((System.Collections.IList)Named<GridView>(root, "Space").ItemsSource).Count);
            var videos = ((System.Collections.Generic.IList<LibraryInfoModel>)folders.ItemsSource).Single(l => l.LibraryType == LibraryTypeEnum.VideosLibrary);
            // A library's Files list is filled after its tile appears, so opening it must wait
            // until that list is set.
            Assert.True(Until(() => videos.Files != null));

            // Grid_Tapped reads the library from the tapped grid's DataContext and opens the file
            // list page for it.
            var gridTapped = typeof(FileSystemRoot).GetMethod("Grid_Tapped", BindingFlags.Instance | BindingFlags.NonPublic);
            var list = Open<FileListPage>(() => gridTapped.Invoke(root, new object[] { new Grid { DataContext = videos }, new TappedRoutedEventArgs() }));
            // The file list page's "list" grid must include the clip created above.
            Assert.Contains((System.Collections.Generic.IEnumerable<FileInfoModel>)Named<GridView>(list, "list").ItemsSource, f => f.File.Name == "testbed-clip.mp4");

            // A device with the promoted apps in its cache lists them all.
            var region = new Windows.Globalization.GeographicRegion().Code;
            // The promotion cache folder. Its JSON file is named after this machine's region code,
            // so a lookup for this region finds it, and the icon file is named by the app's id.
            var cache = await ApplicationData.Current.LocalFolder.CreateFolderAsync("PopularizeCache", CreationCollisionOption.OpenIfExists);
            await NewFile(cache, "popularize_" + region + ".json", "{\"Apps\":[{\"id\":\"pages-app\",\"name\":\"Pages App\"}],\"PopularizeDate\":\"2099-01-01\"}");
            await NewFile(cache, "pages-app", "png");
            // The expected apps come from the helper itself. Sorting both sides by Id makes the
            // check independent of display order.
            var promoted = await PopularizeHelper.GetPopularizeInfo();
            var popular = Open<Popularization>(() => App.RootFrame.Navigate(typeof(Popularization)));
            Assert.Equal(promoted.Apps.OrderBy(a => a.Id), ((System.Collections.Generic.IEnumerable<PopularizeItem>)Named<GridView>(popular, "ResultList").ItemsSource).OrderBy(a => a.Id));
            // Three Backs leave the promotions page, the file list and the test bed root, in that
            // order.
            Back();
            Back();
            Back();
        }

        [Fact]
        public async Task ProximityFindsTheOtherDeviceConnectsAndSendsPicturesThatItSaves()
        {
            // A path unique to this run, set before either device starts its peer manager.
            Environment.SetEnvironmentVariable("WINRT_PEERS", Path.Combine(Path.GetTempPath(), "obtatia-pages-peers-" + Guid.NewGuid().ToString("N")));

            // The second device: the app's assemblies loaded anew, its frame as its App would have it.
            var fresh = new FreshProcess();
            // The second copy never started as an app, so its static RootFrame is set to a new
            // frame of that copy's own Frame type for its pages to use.
            var rootFrame = fresh.Of(typeof(App)).GetProperty("RootFrame");
            rootFrame.SetValue(null, Activator.CreateInstance(rootFrame.PropertyType));
            // dynamic, because the other device's view model is a type from the other load and
            // can't be cast to this one.
            dynamic other = Activator.CreateInstance(fresh.Of(typeof(MicrosoftPeerManagerViewModel)));
            // Starting twice still lets exactly one peer be found below, so a repeated start must
            // not announce a second presence.
            other.StartMicrosoftPeerManager();
            other.StartMicrosoftPeerManager();

            var me = new MicrosoftPeerManagerViewModel();
            me.FindUserCommand.DoExecute(null);
            // Peers are found asynchronously; exactly one must appear.
            Assert.True(Until(() => me.PeerFoundUsers.Count == 1));
            // Connect takes the user from the DataContext of the tapped grid, as the page's item
            // template would give it.
            me.ConnectToUserCommand.DoExecute(new Grid { DataContext = me.PeerFoundUsers[0] });
            // The connection counts only once the peer's Presence is set, and the other device
            // must also list exactly one connection.
            Assert.True(Until(() => me.PeerConnectedUsers.Count == 1 && me.PeerConnectedUsers[0].Presence));
            Assert.Equal(1, (int)other.PeerConnectedUsers.Count);

            await NewFile(KnownFolders.PicturesLibrary, "proximity-picture.png", "picture bytes");
            // The file sent is the first one in the pictures library, which may not be the one
            // just created, so its content is read from the file itself.
            var sent = (await KnownFolders.PicturesLibrary.GetFilesAsync())[0];
            var content = File.ReadAllText(sent.Path);
            // The receiver saves into a "Camera Roll" folder beside the library file. Copies are
            // matched by the sent file's name without its extension followed by anything, so a
            // renamed second copy still counts.
            var saved = Path.Combine(Path.GetDirectoryName(sent.Path), "Camera Roll");
            Func<string[]> copies = () => Directory.Exists(saved) ? Directory.GetFiles(saved, Path.GetFileNameWithoutExtension(sent.Name) + "*") : new string[0];
            // Copies left by earlier runs are counted first, so each send must add exactly one
            // copy on top of them.
            var before = copies().Length;
            // Two sends in a row. The second must add a new copy rather than replace the first,
            // and each copy must reach the full length before it counts.
            for (var i = 1; i <= 2; i++)
            {
                me.SendToUserCommand.DoExecute(new Grid { DataContext = me.PeerConnectedUsers[0] });
                Assert.True(Until(() => copies().Length == before + i && copies().All(f => new FileInfo(f).Length == content.Length)), string.Join(", ", copies()));
            }
            // Every copy, including earlier ones, must hold exactly the sent content.
            Assert.All(copies(), f => Assert.Equal(content, File.ReadAllText(f)));

            // The other device's connection closes: both ends stop listening, and a file it then sends fails.
            dynamic gone = other.PeerConnectedUsers[0];
            ((IDisposable)((object)gone).GetType().GetProperty("Session", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gone)).Dispose();
            // A transfer item built from the other load's types and set to Waiting. The enum value
            // goes through its int, because the two loads have separate enum types.
            dynamic item = Activator.CreateInstance(fresh.Of(typeof(TransferModel)));
            item.FilePath = sent.Path;
            item.TransferState = (dynamic)Enum.ToObject(fresh.Of(typeof(TransferItemStateEnum)), (int)TransferItemStateEnum.Waiting);
            ((dynamic)fresh.Of(typeof(ObtaTia.Managements.TransferManagement)).GetProperty("Instance").GetValue(null)).TransferItems.Add(item);
            ((object)gone).GetType().GetMethod("SendRaws", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gone, null);
            // After the session is disposed, SendRaws moves the item out of Waiting, and it must
            // end as Failed rather than sent.
            Assert.True(Until(() => item.TransferState.ToString() != "Waiting"));
            Assert.Equal("Failed", item.TransferState.ToString());
            // Stops both peer managers so no listening continues into later tests.
            me.StopMicrosoftPeerManager();
            other.StopMicrosoftPeerManager();
        }
    }
}
