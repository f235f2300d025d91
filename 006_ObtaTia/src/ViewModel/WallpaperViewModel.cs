/*
 * Backs a wallpaper browsing page: it loads categories and batches of wallpapers through
 * RequestHelper into observable lists, exposes commands for the view to bind, and switches
 * visibility flags for the loading mask, refresh panel and load-more button. Paging state lives in
 * requestTimes, which goes back to 1 with ImageList cleared whenever the category changes through
 * the category flyout. _flyoutBaseTmp holds that open flyout between ShowCategory and the
 * selection or close handlers. Setting SelectedIndex requests the next batch once the last loaded
 * item is reached. DownloadFile saves the selected wallpaper to Saved Pictures with retries and
 * reports progress on the status bar.
 */
using MediaWall.Helper;
using MediaWall.Models;
using Shared.BaseClass;
using Shared.MvvmHelper;
using Shared.Utilities;
using ObtaTia.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Globalization;
using Windows.Storage;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.Web.Http;

namespace ObtaTia.ViewModel
{
    public class WallpaperViewModel:Notifier
    {
        private const string TAG = "WallpaperViewModel";
        /// <summary>
        /// Batch size passed to every wallpaper request.
        /// </summary>
        private const int RequestItemsPerTime = 15;

        /// <summary>
        /// Set once by FirstLoadingItems so that repeated calls do not trigger the initial load
        /// again.
        /// </summary>
        private bool firstLoaded;

        public IList<WallpaperModel> ImageList { get; set; }

        /// <summary>
        /// Computed view of the first three wallpapers; collection changes do not notify it, so
        /// RequestItems raises its change by name after adding items.
        /// </summary>
        public IEnumerable<WallpaperModel> ImageListOnly3{get
        {
            return ImageList == null ? null : ImageList.Take(3);
        }}

        /// <summary>
        /// Constructed with no arguments, so it reflects the user's home region; read only by
        /// SearchMoreVisibility.
        /// </summary>
        private GeographicRegion region = new GeographicRegion();
        /// <summary>
        /// Request counter passed to GetWallpapers, starting at 1 and reset to 1 whenever the list
        /// is cleared for a new category.
        /// </summary>
        private int requestTimes = 1;

        public IList<CategoryModel> CategoryList { get; set; }


        private Visibility _maskPanelVisibility = Visibility.Collapsed;

        private Visibility _loadingMoreButtonVisibility = Visibility.Collapsed;
        private Visibility _refreshPanelVisibility;
        private Visibility _showCategoryVisibility;



        public WallpaperViewModel()
        {
            ImageList = new ObservableCollection<WallpaperModel>();
            CategoryList=new ObservableCollection<CategoryModel>();

            OpenItemCommand = new Command(OpenItem, true);
            DownloadFileCommand = new Command(DownloadFile, true);
            RequestItemsCommand = new Command(RequestItems, true);
            ShowCategoryCommand = new Command(ShowCategory, true);
            FirstLoadingItemsCommand = new Command(FirstLoadingItems, true);
            RequestAllContentCommand = new Command(RequestAllContent, true);
            ShowAllCategoryCommand = new Command(ShowAllCategory, true);
            CategorySelectionChangedCommand = new Command(CategorySelectionChanged, true);
            ReSearchMoreCommand = new Command(ReSearchMore, true);
        }

        public Command OpenItemCommand { get; private set; }
        public Command DownloadFileCommand { get; private set; }
        public Command RequestItemsCommand { get; private set; }
        public Command ShowCategoryCommand { get; private set; }
        public Command ShowAllCategoryCommand { get; private set; }
        public Command FirstLoadingItemsCommand { get; private set; }
        public Command RequestAllContentCommand { get; private set; }
        public Command CategorySelectionChangedCommand { get; private set; }
        public Command ReSearchMoreCommand { get; private set; }
        

        /// <summary>
        /// Shows the refresh panel and stops when networking is disabled; otherwise covers the page
        /// with the mask while waiting and appends the returned categories, leaving the list
        /// unchanged on a null result.
        /// </summary>
        async private void RequestCategoryies()
        {
            if (App.AppViewModel.NetworkingStatus == NetworkingStatusEnum.Disable)
            {
                RefreshPanelVisibility = Visibility.Visible;
                return;
            }

            RefreshPanelVisibility = Visibility.Collapsed;

            MaskPanelVisibility = Visibility.Visible;
            var modelList = await RequestHelper.GetCategoryies();
            MaskPanelVisibility = Visibility.Collapsed;

            if (modelList == null)
            {
                return;
            }

            foreach (var categoryModel in modelList)
            {
                CategoryList.Add(categoryModel);
            }
        }

        /// <summary>
        /// Fetches the next batch for the current category and appends it to ImageList; the request
        /// counter is advanced before the await, so overlapping calls each send a different value.
        /// </summary>
        async private void RequestItems()
        {
            if (App.AppViewModel.NetworkingStatus == NetworkingStatusEnum.Disable)
            {
                RefreshPanelVisibility = Visibility.Visible;
                return;
            }

            RefreshPanelVisibility = Visibility.Collapsed;

            MaskPanelVisibility = Visibility.Visible;
            StatisticAnalysisHelper.Event_Report_Wallpapper_Loading_Count(requestTimes.ToString());
            // Post-increment: the first call sends 1 and leaves requestTimes at 2, the next sends
            // 2, and so on.
            int fromindex = requestTimes++;
            // An empty categoryId means "all categories" and is sent as null instead of an empty
            // string.
            var modelList = await RequestHelper.GetWallpapers(fromindex, RequestItemsPerTime, true, categoryId != string.Empty ? categoryId : null);
            MaskPanelVisibility=Visibility.Collapsed;
            // The load-more button appears after the first completed request, even when that
            // request returned null.
            if (LoadingMoreButtonVisibility == Visibility.Collapsed)
            {
                LoadingMoreButtonVisibility = Visibility.Visible;
            }
            if(modelList == null)
            {
                return;
            }
            foreach (var wallpaperModel in modelList)
            {
                ImageList.Add(wallpaperModel);
            }

            NotifyPropertyChanged("ImageListOnly3");
        }

        /// <summary>
        /// Resolves the tapped element's bound WallpaperModel and opens the item page; the index is
        /// set before navigating so the item page can read it, and opening the last item also
        /// starts loading the next batch through the SelectedIndex setter.
        /// </summary>
        private void OpenItem(object sender)
        {
            var imageButton = sender as FrameworkElement;
            if (imageButton == null)
            {
                return;
            }

            var wallpaperModel = imageButton.DataContext as WallpaperModel;
            if (wallpaperModel == null)
            {
                return;
            }

            SelectedIndex = ImageList.IndexOf(wallpaperModel);

            App.RootFrame.NavigateAsync(typeof(Pages.MediaWall.WallpapperItem));
        }

        /// <summary>
        /// Initial load, skipped when there is no connection profile, when the connection is mobile
        /// data and the setting disallows pictures over it, when it already ran, or when items were
        /// already requested (requestTimes past 1).
        /// </summary>
        private void FirstLoadingItems()
        {
            if (App.AppViewModel.CurrentConnectionProfile == null)
            {
                return;
            }

            if (App.AppViewModel.CurrentConnectionProfile.IsWwanConnectionProfile && !AppSettings.PicturesWallViaMobileData)
            {
                return;
            }

            if (firstLoaded)
            {
                return;
            }

            if (requestTimes != 1)
            {
                return;
            }
            firstLoaded = true;

            RequestCategoryies();
            RequestItems();
        }

        /// <summary>
        /// Unconditional reload of categories and the next batch, with no first-load guards;
        /// categories are appended, not replaced.
        /// </summary>
        private void RequestAllContent()
        {
            RequestCategoryies();
            RequestItems();
        }

        /// <summary>
        /// Opens the flyout attached to the sender full screen and hides the category button while
        /// it is open; the Closed handler restores the button and forgets the flyout.
        /// </summary>
        private void ShowCategory(object sender)
        {

            var fe = sender as FrameworkElement;
            if (fe==null)
            {
                return;
            }

            _flyoutBaseTmp= FlyoutBase.GetAttachedFlyout(fe);
            if (_flyoutBaseTmp != null)
            {
                if (ShowCategoryVisibility == Visibility.Visible)
                {
                    ShowCategoryVisibility = Visibility.Collapsed;
                }
                _flyoutBaseTmp.Closed+=_flyoutBaseTmp_Closed;
                _flyoutBaseTmp.Placement = FlyoutPlacementMode.Full;
                _flyoutBaseTmp.ShowAt(fe);
            }
        }


        /// <summary>
        /// Runs when the user dismisses the flyout; it unsubscribes itself so the next ShowCategory
        /// call does not stack a second handler on the same flyout.
        /// </summary>
        private void _flyoutBaseTmp_Closed(object sender, object e)
        {
            if (ShowCategoryVisibility == Visibility.Collapsed)
            {
                ShowCategoryVisibility = Visibility.Visible;
            }
            _flyoutBaseTmp.Closed -= _flyoutBaseTmp_Closed;
            _flyoutBaseTmp = null;
        }

        private FlyoutBase _flyoutBaseTmp;
        /// <summary>
        /// Closes the flyout from code after a choice. The Closed handler is detached before Hide,
        /// so only this method restores the button and clears the field.
        /// </summary>
        private void HideCategory()
        {
            if (ShowCategoryVisibility == Visibility.Collapsed)
            {
                ShowCategoryVisibility = Visibility.Visible;
            }

            _flyoutBaseTmp.Closed -= _flyoutBaseTmp_Closed;

            _flyoutBaseTmp.Hide();
            _flyoutBaseTmp = null;
        }

        /// <summary>
        /// Acts only while the flyout is open. It clears the category filter, empties the list and
        /// restarts the counter at 1 before requesting, so the first batch of all wallpapers
        /// replaces the filtered ones.
        /// </summary>
        private void ShowAllCategory()
        {
            if (_flyoutBaseTmp == null)
            {
                return;
            }

            LoadingMoreButtonVisibility = Visibility.Collapsed;
            categoryId = string.Empty;
            categoryName = string.Empty;
            ImageList.Clear();
            requestTimes = 1;
            RequestItems();

            HideCategory();
        }

        private string categoryId = string.Empty;
        private string categoryName = string.Empty;
        /// <summary>
        /// Switches to the category bound to the tapped element. Nothing is reloaded when the id
        /// matches the current one, but the flyout still closes.
        /// </summary>
        private void CategorySelectionChanged(object sender)
        {
            if (_flyoutBaseTmp == null)
            {
                return;
            }
            
            string id = string.Empty;
            CategoryModel model = null;
            var fe = sender as FrameworkElement;
            if (fe != null)
            {
                model = fe.DataContext as CategoryModel;
                if (model != null)
                {
                    id = model.id;
                }
            }

            // Hiding the load-more button here keeps it hidden until RequestItems completes for
            // the new category.
            if (id != categoryId)
            {
                LoadingMoreButtonVisibility = Visibility.Collapsed;
                categoryId = id;
                categoryName = model.name;
                ImageList.Clear();
                requestTimes = 1;
                RequestItems();
                StatisticAnalysisHelper.Event_Report_Wallpapper_Category_Selection(model.DisplayName);
            }

            HideCategory();
        }

        /// <summary>
        /// Opens the search page, passing the localized form of the current category name; the name
        /// is empty when all categories are shown.
        /// </summary>
        private void ReSearchMore()
        {
            App.RootFrame.NavigateAsync(typeof(Pages.MediaWall.WallpapperSearchMore),WallpapperHelper.GetCategoriesLocalString(categoryName));
        }

        public Visibility MaskPanelVisibility
        {
            get { return _maskPanelVisibility; }
            set
            {
                _maskPanelVisibility = value; 
                NotifyPropertyChanged("MaskPanelVisibility");
            }
        }

        public Visibility LoadingMoreButtonVisibility
        {
            get { return _loadingMoreButtonVisibility; }
            set
            {
                _loadingMoreButtonVisibility = value;
                NotifyPropertyChanged("LoadingMoreButtonVisibility");
            }
        }

        public Visibility RefreshPanelVisibility
        {
            get
            {
                return _refreshPanelVisibility;
            }
            set
            {
                // Equal values return early, so no change notification is raised.
                if (_refreshPanelVisibility == value)
                {
                    return;
                }
                _refreshPanelVisibility = value;
                NotifyPropertyChanged("RefreshPanelVisibility");
            }
        }

        public Visibility ShowCategoryVisibility
        {
            get
            {
                return _showCategoryVisibility;
            }
            set
            {
                if (_showCategoryVisibility == value)
                {
                    return;
                }
                _showCategoryVisibility = value;
                NotifyPropertyChanged("ShowCategoryVisibility");
            }
        }

        /// <summary>
        /// Visible only when the region code, lowercased, equals "in"; every other region collapses
        /// it.
        /// </summary>
        public Visibility SearchMoreVisibility
        {
            get
            {
                if (region.Code.ToLower().Equals("in"))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The setter logs the index and, when it equals the last position in ImageList, requests
        /// the next batch. For example, with 15 items loaded, selecting index 14 fetches the next
        /// 15.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                Logger.I(TAG, "FlipViewSelectionChanged : {0}",SelectedIndex.ToString());

                if (SelectedIndex == ImageList.Count - 1)
                {
                    RequestItems();
                }
            }
        }

        public Visibility DebugPanelVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// -1 means nothing is selected; Downloading then fails the index lookup and returns null.
        /// </summary>
        private int _selectedIndex= -1;


        /// <summary>
        /// Shows a downloading message on the status bar progress indicator, then a success or
        /// failure message for three seconds before hiding it.
        /// </summary>
        async private void DownloadFile()
        {
            StatusBar.GetForCurrentView().ProgressIndicator.Text = LocalizedStrings.GetString("Wallpapper_Downloading");
            await StatusBar.GetForCurrentView().ProgressIndicator.ShowAsync();
            var result = await Downloading();
            if (result != null)
            {
                StatusBar.GetForCurrentView().ProgressIndicator.Text = LocalizedStrings.GetString("Wallpapper_Download_Succeeded");
            }
            else
            {
                StatusBar.GetForCurrentView().ProgressIndicator.Text = LocalizedStrings.GetString("Wallpapper_Download_Failed");
            }
            await Task.Delay(3000);
            await StatusBar.GetForCurrentView().ProgressIndicator.HideAsync();
        }

        /// <summary>
        /// Downloads the selected wallpaper into Saved Pictures and returns the file, or null when
        /// no item is selected or every attempt fails.
        /// </summary>
        private async Task<StorageFile> Downloading()
        {
            WallpaperModel wallpaperModel = null;
            try
            {
                // An out-of-range index, such as the initial -1, throws here and is turned into a
                // null result.
                wallpaperModel = ImageList[SelectedIndex];
            }
            catch
            {
                return null;
            }

            if (wallpaperModel == null)
            {
                return null;
            }

            int retryTime = 0;
            StorageFile file = null;
            // Requests a size from the longer screen side doubled, with height at 5/4 of the
            // width. A 480x800 screen gives 800, so requestWidth is 1600 and the query adds
            // reso=1600x2000.
            var maxWidth = App.ScreenSize.Width > App.ScreenSize.Height ? App.ScreenSize.Width : App.ScreenSize.Height;
            int requestWidth = Convert.ToInt32(maxWidth) * 2;
            string url = string.Format("{0}&reso={1}x{2}", wallpaperModel.wp, requestWidth, requestWidth*5/4);

            try
            {
                // Makes at most six attempts: retryTime counts finished attempts, and the loop
                // stops at the first saved file or once the count passes 5.
                while (true)
                {
                    try
                    {
                        using HttpClient httpClient = new HttpClient();
                        using HttpResponseMessage httpResponse = await httpClient.GetAsync(new Uri(url));
                        httpResponse.EnsureSuccessStatusCode();

                        using (var inputStream = await httpResponse.Content.ReadAsInputStreamAsync())
                        {
                            // The file name is derived from the wallpaper address, so downloading
                            // the same wallpaper again replaces the earlier file.
                            var fileName = string.Format("{0}.jpg", MD5Helper.GetImageCacheMd5String(wallpaperModel.wp));
                            file = await KnownFolders.SavedPictures.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

                            using (var outputStream = await file.OpenStreamForWriteAsync())
                            {
                                await inputStream.AsStreamForRead().CopyToAsync(outputStream);
                            }
                        }
                    }
                    catch
                    {
                        // A failed attempt deletes any partly written file and clears the
                        // variable, so the retry check sees no result.
                        if (file != null) await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                        file = null;
                    }

                    retryTime++;
                    if (retryTime > 5 || file != null)
                    {
                        break;
                    }
                }


                if (file != null)
                {
                    //Getting file size
                    var basicProperties = await file.GetBasicPropertiesAsync();
                    // The cached preview serves as the thumbnail path; when none is found, the
                    // saved file's own path is stored instead.
                    var previewImage = await FileInfoHelper.GetCacheImage(wallpaperModel.preview);

                    App.DBTransmittedTable.Add(
                        file.Name,
                        basicProperties.Size,
                        file.Path,
                        previewImage == null ? file.Path : previewImage.Path);

                    StatisticAnalysisHelper.Yandex_Repert_Wallpapper_Download_Sucessful();
                }
                else
                {
                    StatisticAnalysisHelper.Yandex_Repert_Wallpapper_Download_Failed();
                }


                return file;
            }
            catch
            {
                StatisticAnalysisHelper.Yandex_Repert_Wallpapper_Download_Failed();
                if (file != null)
                {
                    var deleting = file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                }
                return null;
            }
        }

        
    }
}
