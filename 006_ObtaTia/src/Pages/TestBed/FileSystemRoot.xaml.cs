/*
 * Shows a page with two bound lists: storage space entries for the phone and, if one is returned,
 * the SD card, plus six library entries; a bench routine logs how long folder queries take. Test1
 * fills the observable collections that back the Folders and Space lists. Tapping an item's
 * element goes to FileListPage with that item's DataContext, and the button goes to ChosenPage.
 * Test2 reads folders by path and writes each timing to messageList, and it uses the recursive
 * getFile helper for a full tree count. OnNavigatedTo and OnNavigatedFrom pass their events on to
 * navigationHelper.
 */
using ObtaTia.Common;
using ObtaTia.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;


namespace ObtaTia.Pages.TestBed
{
    /// <summary>
    /// 可用于自身或导航至 Frame 内部的空白页。
    /// </summary>
    public sealed partial class FileSystemRoot : Page
    {
        /// <summary>
        /// Created in the constructor and used by both navigation overrides, so it is set before
        /// any navigation event reaches the page.
        /// </summary>
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        /// <summary>
        /// Observable collections notify bound lists of later additions, so items added after
        /// ItemsSource is assigned still show up.
        /// </summary>
        private ObservableCollection<LibraryInfoModel> folders = new ObservableCollection<LibraryInfoModel>();
        private ObservableCollection<StorageSpaceModel> spaceInfos = new ObservableCollection<StorageSpaceModel>();

        public FileSystemRoot()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        /// <summary>
        /// Test1 returns void and cannot be awaited, so this handler starts it and returns while
        /// its storage queries are still pending.
        /// </summary>
        private async void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            Test1();
        }

        private async void Test1()
        {
            // The phone entry is added as returned, but the SD card entry is added only when not
            // null, so a device without one shows a single space entry.
            var phoneSpace = await StorageSpaceModel.GetSpaceInfo(Shared.BaseClass.StorageTypeEnum.Phone);
            StorageSpaceModel sdCardSpace;
            spaceInfos.Add(phoneSpace);

            sdCardSpace = await StorageSpaceModel.GetSpaceInfo(Shared.BaseClass.StorageTypeEnum.SDCard);

            if (sdCardSpace != null)
                this.spaceInfos.Add(sdCardSpace);
            // Space entries are already in spaceInfos when bound, while the six folder entries are
            // added afterwards and reach the list through change notifications.
            this.Folders.ItemsSource = folders;
            this.Space.ItemsSource = spaceInfos;
            // The list shows the libraries in this fixed order, from pictures through music.
            folders.Add(new LibraryInfoModel(LibraryTypeEnum.PicturesLibrary));
            folders.Add(new LibraryInfoModel(LibraryTypeEnum.VideosLibrary));
            folders.Add(new LibraryInfoModel(LibraryTypeEnum.DocumentsLibrary));
            folders.Add(new LibraryInfoModel(LibraryTypeEnum.RemovableDevices));
            folders.Add(new LibraryInfoModel(LibraryTypeEnum.HistoryLibrary));
            folders.Add(new LibraryInfoModel(LibraryTypeEnum.MusicLibrary));
        }

        /// <summary>
        /// Each step is timed the same way: startTime before the call, nowTime after, and the
        /// difference in seconds is logged with a label, so a query lasting 1.5 s logs "1.5:"
        /// followed by the label.
        /// </summary>
        private async void Test2()
        {
            DateTime startTime = DateTime.Now;
            var path = Shared.BaseClass.Consts.PHONE_PICTURES_STORAGE_PATH;
            var destPath = "D:\\Pictures";
            StorageFolder allPictures = null;
            // An exception while opening the folder leaves allPictures null, and the method then
            // logs the elapsed time and returns, so none of the later queries run.
            try
            {
                allPictures = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(path);
            }
            catch
            {
                allPictures = null;
            }
            DateTime nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 PhonePictures 文件夹"));
            if (allPictures == null)
                return;
            startTime = DateTime.Now;
            // GetFilesAsync and GetFoldersAsync list only the top level of the folder, and
            // GetItemsAsync lists its files and subfolders together, which lets the three logged
            // counts be compared.
            var phoneFiles = (await allPictures.GetFilesAsync()).ToList();
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 PhonePictures 文件夹内的文件 " + phoneFiles.Count.ToString()));
            startTime = DateTime.Now;
            var phoneFolders = (await allPictures.GetFoldersAsync()).ToList();
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 PhonePictures 文件夹内的文件夹 " + phoneFolders.Count.ToString()));
            startTime = DateTime.Now;
            var phoneItems = (await allPictures.GetItemsAsync()).ToList();
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 PhonePictures 文件夹内的所有对象 " + phoneItems.Count.ToString()));

            startTime = DateTime.Now;
            try
            {
                // The same variable is reused for the second folder. The null check below again
                // ends the method if opening it failed.
                allPictures = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(destPath);
            }
            catch
            {
                allPictures = null;
            }
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 SDCardPictures 文件夹"));
            if (allPictures == null)
                return;
            startTime = DateTime.Now;
            var sdCardFiles = (await allPictures.GetFilesAsync()).ToList();
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 SDCardPictures 文件夹的文件 " + sdCardFiles.Count.ToString()));

            startTime = DateTime.Now;
            var sdCardFolders = (await allPictures.GetFoldersAsync()).ToList();
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 SDCardPictures 文件夹的文件夹 " + sdCardFolders.Count.ToString()));

            startTime = DateTime.Now;
            var sdCardItems = (await allPictures.GetItemsAsync()).ToList();
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 SDCardPictures 文件夹的对象 " + sdCardItems.Count.ToString()));

            startTime = DateTime.Now;
            var root = await StorageFolder.GetFolderFromPathAsync(path);
            // Unlike the top-level counts above, getFile walks every subfolder, so this count
            // covers the whole picture tree.
            phoneFiles = await getFile(root);
            nowTime = DateTime.Now;
            messageList.Items.Add(string.Format("{0}:{1}", (nowTime - startTime).TotalSeconds.ToString(), "获取 PhonePictures 文件夹的下的所有文件 " + phoneFiles.Count.ToString()));

            startTime = DateTime.Now;
        }

        /// <summary>
        /// Builds the list depth-first with one awaited query at a time: the folder's own files
        /// come first, then each subfolder's full list in order. For a root holding a.jpg and a
        /// subfolder holding b.jpg, the result is [a.jpg, b.jpg]. An empty tree gives an empty
        /// list.
        /// </summary>
        private async Task<List<StorageFile>> getFile (StorageFolder folder)
        {
            List<StorageFile> files = new List<StorageFile>();
            files.AddRange((await folder.GetFilesAsync()).ToList());
            foreach (StorageFolder subfolder in (await folder.GetFoldersAsync()))
            {
                files.AddRange(await getFile(subfolder));
            }
            return files;
        }

        /// <summary>
        /// Adds all direct subfolders before recursing, so root with A (containing A1) and B
        /// returns [A, B, A1]. The starting folder itself is never included.
        /// </summary>
        private async Task<List<StorageFolder>> getFolder(StorageFolder folder)
        {
            List<StorageFolder> folders = new List<StorageFolder>();
            var subfolders = (await folder.GetFoldersAsync()).ToList();
            folders.AddRange(subfolders);
            foreach(StorageFolder subfolder in subfolders)
            {
                folders.AddRange(await getFolder(subfolder));
            }
            return folders;
        }

        private void Grid_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Passes the item bound to the tapped element as the navigation parameter, so
            // FileListPage receives whichever model object that element displays.
            this.Frame.Navigate(typeof(FileListPage), (sender as FrameworkElement).DataContext);
        }

        /// <summary>
        /// 获取与此 <see cref="Page"/> 关联的 <see cref="NavigationHelper"/>。
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// 获取此 <see cref="Page"/> 的视图模型。
        /// 可将其更改为强类型视图模型。
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// 使用在导航过程中传递的内容填充页。  在从以前的会话
        /// 重新创建页时，也会提供任何已保存状态。
        /// </summary>
        /// <param name="sender">
        /// 事件的来源；通常为 <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">事件数据，其中既提供在最初请求此页时传递给
        /// <see cref="Frame.Navigate(Type, Object)"/> 的导航参数，又提供
        /// 此页在以前会话期间保留的状态的
        /// 字典。 首次访问页面时，该状态将为 null。</param>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {

        }

        /// <summary>
        /// 保留与此页关联的状态，以防挂起应用程序或
        /// 从导航缓存中放弃此页。 值必须符合
        /// <see cref="SuspensionManager.SessionState"/> 的序列化要求。
        /// </summary>
        /// <param name="sender">事件的来源；通常为 <see cref="NavigationHelper"/></param>
        /// <param name="e">提供要使用可序列状态填充的空字典
        /// 的事件数据。</param>
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {

        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Both overrides hand the event to navigationHelper and add no logic of their own.
            this.navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Navigates without a parameter, unlike the tap handler, which passes the tapped item.
            this.Frame.Navigate(typeof(ChosenPage));
        }
    }
}
