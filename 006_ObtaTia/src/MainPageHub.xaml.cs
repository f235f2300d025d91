/*
 * Main hub page. On construction it asks its view model for promotion info, then either starts the
 * normal flow at once or holds it behind a privacy-policy panel until the user agrees. The normal
 * flow is the same on both paths: run the wallpaper view model's first loading command, fetch geo
 * info and show the command bar. The page is cached between navigations. Returning to it with Back
 * quits the user session, stops the peering manager unless it is connected, and clears the chosen
 * items. Leaving it with Back turns caching off, so the next visit builds a new page.
 */
using ObtaTia.Common;
using ObtaTia.ViewModel;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia
{
    /// <summary>
    /// 使用中心模板的应用程序；提供一个轮换多个内容部分的“中心”全景视图。
    /// 爱奇奇同传-主页面
    /// </summary>
    public sealed partial class MainPageHub : Page
    {
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        MainPageViewModel _curViewModel;

        public MainPageHub()
        {
            InitializeComponent();
            // Required keeps this instance alive across navigations, so the constructor's start-up
            // work runs once until OnNavigatedFrom turns caching off.
            this.NavigationCacheMode = NavigationCacheMode.Required;
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += navigationHelper_LoadState;
            this.navigationHelper.SaveState += navigationHelper_SaveState;

            // The view model comes from the page's XAML resources, not from DefaultViewModel.
            _curViewModel = this.Resources["MainPageViewModel"] as MainPageViewModel;
            _curViewModel.GetPopularizeInfo();

            if (App.AppViewModel.HadAgreedToPolicy)
            {
                (Application.Current.Resources["WallpaperViewModel"] as WallpaperViewModel).FirstLoadingItemsCommand.DoExecute(null);

                if (_curViewModel != null)
                {
                    _curViewModel.GetGeoInfo();
                    _curViewModel.CommandBarVisibility = Windows.UI.Xaml.Visibility.Visible;
                }
            }
            else
            {
                // The command bar stays hidden until the user agrees to the policy.
                _curViewModel.CommandBarVisibility = Windows.UI.Xaml.Visibility.Collapsed;

                // The panel spans four grid rows so that it covers the page. Its
                // PrivacyPolicyAgreed handler repeats the start-up steps of the branch taken when
                // the policy was already agreed.
                var privacyPolicyPanel = new UIControls.PrivacyPolicyPanel();
                privacyPolicyPanel.SetValue(Grid.RowSpanProperty, 4);
                privacyPolicyPanel.PrivacyPolicyAgreed += () =>
                {
                    (Application.Current.Resources["WallpaperViewModel"] as WallpaperViewModel).FirstLoadingItemsCommand.DoExecute(null);

                    if (_curViewModel != null)
                    {
                        _curViewModel.GetGeoInfo();
                        _curViewModel.CommandBarVisibility = Windows.UI.Xaml.Visibility.Visible;
                    }
                };

                LayoutRoot.Children.Add(privacyPolicyPanel);
            }
        }

        #region 导航帮助程序注册

        /// <summary>
        /// 此部分中提供的方法只是用于使
        /// NavigationHelper 可响应页面
        /// 的导航方法。
        /// <para>
        /// 应将页面特有的逻辑放入用于
        /// <see cref="NavigationHelper.LoadState"/>
        /// 和 <see cref="NavigationHelper.SaveState"/> 的事件处理程序中。
        /// 除了在会话期间保留的页面状态
        /// 之外，还将提供导航参数
        /// <see cref="LoadStateEventArgs"/>。
        /// </para>
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        private void navigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void navigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }
        #endregion

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            if (e.NavigationMode == NavigationMode.Back)
            {
                // Runs only when the user comes back to the hub from another page with Back.
                Managements.UserManagement.IQuite();

                //退出清空
                if (Channel.PeeringManager.Instance.PeeringManagerStatus != Shared.BaseClass.PeeringManagerStatusEnum.Connected)
                {
                    // A connected peer session is kept alive; any other status stops the manager.
                    Channel.PeeringManager.Instance.Stop();
                }

                App.AppViewModel.ChosenItemList.Clear();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // After leaving the hub with Back, disabling the cache lets the framework drop this
            // instance, so a later visit runs the constructor and its policy check again.
            if (e.NavigationMode == NavigationMode.Back && this.NavigationCacheMode != NavigationCacheMode.Disabled)
            {
                this.NavigationCacheMode = NavigationCacheMode.Disabled;
            }

            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
