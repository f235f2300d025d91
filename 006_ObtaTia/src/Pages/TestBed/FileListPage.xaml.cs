/*
 * Shows the files of a library passed in through navigation. OnNavigatedTo stores the
 * LibraryInfoModel parameter in the folder field. FileListPage_Loaded later reads that field,
 * wraps each StorageFile in a FileInfoModel, adds it to an observable collection and binds that
 * collection to the list control. The NavigationHelper created in the constructor receives the
 * page's navigation events and exposes the view-model dictionary, while the load and save state
 * handlers do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using ObtaTia.Common;
using ObtaTia.Model;
using ObtaTia.Pages.Settings;

namespace ObtaTia.Pages.TestBed {
    /// <summary>
    /// 显示所选库中文件的页面。
    /// </summary>
    public sealed partial class FileListPage : Page {
        /// <summary>
        /// Built once in the constructor, and OnNavigatedTo and OnNavigatedFrom forward to it.
        /// </summary>
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        /// <summary>
        /// Items are only appended here, and nothing in this class clears the collection, so each
        /// run of the Loaded handler adds the library's files again.
        /// </summary>
        private ObservableCollection<FileInfoModel> files = new ObservableCollection<FileInfoModel>();
        /// <summary>
        /// Stays null unless the navigation parameter is exactly a LibraryInfoModel.
        /// </summary>
        private LibraryInfoModel folder;

        private void FileListPage_Loaded(object sender, RoutedEventArgs e) {
            // With no library or no file list, the handler returns before touching ItemsSource, so
            // the list stays as it was.
            if(folder == null || folder.Files == null) {
                return;
            }
            foreach(StorageFile eachFile in folder.Files) {
                files.Add(new FileInfoModel(eachFile));
            }
            // Assigned after filling, and because the source is observable, any later additions
            // would also appear in the list.
            this.list.ItemsSource = this.files;
        }

        public FileListPage() {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        #region 导航支持

        /// <summary>
        /// 使可将 NavigationHelper 与此页一起使用。
        /// </summary>
        public NavigationHelper NavigationHelper {
            get {
                return this.navigationHelper;
            }
        }

        /// <summary>
        /// NavigationHelper 使用的此属性提供了一种用于将视图绑定到数据表示
        /// 的视图模型直接强类型化方法。
        /// </summary>
        public ObservableDictionary DefaultViewModel {
            get {
                return this.defaultViewModel;
            }
        }

        /// <summary>
        /// 加载状态时调用。在此页将要通过导航
        /// 到此页所用 Frame 的缓存中时，也调用此方法。
        /// </summary>
        /// <param name="sender">
        /// NavigationHelper 的源。  
        /// </param>
        /// <param name="e">事件数据，包括导航参数
        /// 和页的先前保存的状态的词典，后者由
        /// 此页在上一会话中保存。页首次访问时不存在任何状态。。
        /// </param>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e) {
        }

        /// <summary>
        /// 在保存应用程序的状态时，保存与此页关联的状态
        /// 即将终止。对其进行修改，以便按用户预期的那样保存
        /// 应用程序挂起以及可能从阻止的会话重新启动
        /// (有关这方面的更多信息，请参阅该会话)，
        /// 此页上的状态要超出 <paramref name="e"/> 的
        /// suspensionState 参数所提供的词典的范围。
        /// </summary>
        /// <param name="sender">NavigationHelper 的源。</param>
        /// <param name="e">事件数据，包含要使用可序列化状态进行填充的空字典
        /// ，如果要将它保存到挂起的状态字典，请执行此操作。所提供的
        /// 状态词典可为 null、，表明
        /// 既没有数据可供保存也没有挂起的状态。</param>
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e) {
        }

        #region NavigationHelper 注册

        /// <summary>
        /// 下面的方法便于使用 NavigationHelper 类，从而使页能够缓存页参数，
        /// 以及保存应用程序挂起的状态。 
        /// 
        /// 使用页的类型描述性方法名称导航或浏览
        /// 到其他页面。  若要使用 NavigationHelper 类缓存页未来的访问，
        /// 添加下面的事件侦听器
        /// <see cref="OnNavigatedTo"/>。
        /// 若要停止缓存页未来的访问，
        /// <see cref="OnNavigatedFrom"/>。
        /// </summary>
        /// <param name="e">传递到此页所需的导航信息</param>
        protected override void OnNavigatedTo(NavigationEventArgs e) {
            this.navigationHelper.OnNavigatedTo(e);
            // Comparing the exact runtime type rejects subclasses of LibraryInfoModel, and a null
            // or other parameter leaves folder unchanged.
            if(e.Parameter != null && e.Parameter.GetType().Equals(typeof(LibraryInfoModel))) {
                this.folder = e.Parameter as LibraryInfoModel;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e) {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        #endregion

        #endregion
    }
}
