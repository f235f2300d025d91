using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Geolocation;
using Shared.BaseClass;
using Shared.MvvmHelper;
using ObtaTia.Database.Table;
using ObtaTia.Model;
using ObtaTia.Pages;
using ObtaTia.Pages.MediaWall;
using ObtaTia.Pages.Settings;
using ObtaTia.Utilities;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ObtaTia.ViewModel
{
    public sealed class MainPageViewModel : ObtaTia.Utilities.Notifier
    {
        #region MainPage notice
        private Visibility _noticePanelVisibility = Visibility.Collapsed;
        public Visibility NoticePanelVisibility
        {
            get { return _noticePanelVisibility; }
            set
            {
                _noticePanelVisibility = value;
                NotifyPropertyChanged("NoticePanelVisibility");
            }
        }

        private Visibility _noticeIconVisibility = Visibility.Collapsed;
        public Visibility NoticeIconVisibility
        {
            get { return _noticeIconVisibility; }
            private set
            {
                _noticeIconVisibility = value;
                NotifyPropertyChanged("NoticeIconVisibility");
            }
        }
        #endregion

        private Visibility _commandBarVisibility = Visibility.Collapsed;
        public Visibility CommandBarVisibility 
        {
            get { return _commandBarVisibility; }
            set
            {
                _commandBarVisibility = value;
                NotifyPropertyChanged("CommandBarVisibility");
            }
        }
        private PivotItem selectedPivotItem;

        #region PopularizeItems
        public List<PopularizeItem> PopularizeItems 
        { 
            get; private set; 
        }

        public IEnumerable<PopularizeItem> PopularizeItemsOnly3
        {
            get
            { return (PopularizeItems == null) ? null : PopularizeItems.Take(3); }
        }
        
        private Visibility popularizePanelVisibility = Visibility.Collapsed;
        public Visibility PopularizePanelVisibility
        {
            get { return popularizePanelVisibility; }
            set
            {
                popularizePanelVisibility = value;
                NotifyPropertyChanged("PopularizePanelVisibility");
            }
        }
        #endregion
        #region location
        public Geoposition GeoPostion { get; private set; }
        public string GeoAddressString { get; private set; }
        public int GeoInfoCount { get; private set; }
        private Visibility geoInfoVisibility = Visibility.Collapsed;
        public Visibility GeoInfoVisibility
        {
            get { return geoInfoVisibility; }
            private set
            {
                geoInfoVisibility = value;
                NotifyPropertyChanged("GeoInfoVisibility");
            }
        }
        #endregion
        public PivotItem SelectedPivotItem
        {
            get
            {
                return selectedPivotItem;
            }
            set
            {
                selectedPivotItem = value;
                if (!App.AppViewModel.HadAgreedToPolicy)
                {
                    CommandBarVisibility = Visibility.Collapsed;
                }
                else
                {
                    if (selectedPivotItem.Tag.ToString().Equals("mainpage")) CommandBarVisibility = Visibility.Visible;
                    else CommandBarVisibility = Visibility.Collapsed;
                }
            }
        }
        #region Command
        public Command OnSendCommand { get; private set; }
        public Command OnReceiveCommand { get; private set; }
        public Command OnGotoWallCommand { get; private set; }

        public Command MenuListCommand { get; private set; }
        public Command ViewHistoryCommand { get; private set; }
        public Command SettingsCommand { get; private set; }
        public Command GotoAboutCommand { get; private set; }
        public Command ChangeUserInfoCommand { get; private set; }
        public Command GotoWiFiCommand { get; private set; }
        public Command GeoInfoTappedCommand { get; private set; }
        public Command PopularizationTapCommand { get; private set; }
        #endregion
        
        public MainPageViewModel()
        {
            OnSendCommand = new Command(OnSend);
            OnReceiveCommand = new Command(OnReceive);
            OnGotoWallCommand = new Command(OnGotoWall);
            
            MenuListCommand = new Command(MenuList);
            SettingsCommand = new Command(Settings);
            ViewHistoryCommand = new Command(ViewHistory);
            ChangeUserInfoCommand = new Command(ChangeUserInfo);
            GotoAboutCommand = new Command(GotoAbout);
            GotoWiFiCommand = new Command(GotoWiFi);
            GeoInfoTappedCommand = new Command(GeoInfoTapped);
            PopularizationTapCommand = new Command(PopularizationTap);
        }

        private void OnSend()
        {
            App.RootFrame.NavigateAsync(typeof(ChosenPage));
        }

        private void OnReceive()
        {
            App.RootFrame.NavigateAsync(typeof(ReceivePage));
        }

        private void OnGotoWall()
        {
            App.RootFrame.NavigateAsync(typeof(Wallpaper));
            ObtaTia.Utilities.StatisticAnalysisHelper.Yandex_Repert_Wallpapper_View();
        }

        private void MenuList(object para)
        {
        }

        private void Settings()
        {
            App.RootFrame.NavigateAsync(typeof(SettingsPage));
        }
        private void ViewHistory()
        {
            App.RootFrame.NavigateAsync(typeof(InboxPage));
        }
        private void ChangeUserInfo()
        {
            App.RootFrame.NavigateAsync(typeof(UserInfo));
        }

        private void GotoAbout()
        {
            App.RootFrame.NavigateAsync(typeof(About));
        }

        private async void GotoWiFi()
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings-wifi:"));
        }

        private void GeoInfoTapped()
        {
        }
        private async void PopularizationTap(object sender)
        {
#if (DEBUG)
#else
            var container = sender as FrameworkElement;
            var appInfo = container.DataContext as PopularizeItem;
            if (appInfo == null) return;
            App.DBPopularizationViewTable.Add(appInfo);
            ObtaTia.Utilities.StatisticAnalysisHelper.Event_Report_Popularization_Item_View(appInfo);
            string appUri = string.Format("zune:navigate?appid={0}", appInfo.Id);
            await Windows.System.Launcher.LaunchUriAsync(new Uri(appUri));
#endif
        }


        public async void GetPopularizeInfo()
        {
            await PopularizeHelper.GetPopularizeInfo();
            if (PopularizeHelper.PopularizeList != null && PopularizeHelper.PopularizeList.Apps.Count > 0)
            {
                PopularizeItems = PopularizeHelper.PopularizeList.Apps.Select(app => new { app, newID = Guid.NewGuid() })
                                           .OrderBy(pair => pair.newID).Select(pair => pair.app).Take(3).ToList();
                this.NotifyPropertyChanged("PopularizeItems");
                this.NotifyPropertyChanged("PopularizeItemsOnly3");
                PopularizePanelVisibility = Visibility.Visible;
            }
            else
            {
                PopularizePanelVisibility = Visibility.Collapsed;
            }
        }

        public async void GetGeoInfo()
        {
            try
            {
                ObtaTia.Utilities.StatisticAnalysisHelper.Yandex_Repert_GEO_Getpoint_Try();
                GeoPostion = await GeoCodeHelper.GetGeopostion();
                if (GeoPostion != null)
                {
                    ObtaTia.Utilities.StatisticAnalysisHelper.Yandex_Repert_GEO_Getpoint_Successful();
                    this.NotifyPropertyChanged("GeoPostion");
                    ObtaTia.Utilities.StatisticAnalysisHelper.Yandex_Repert_GEO_Getcode_Try();
                    GeoAddressString = await GeoCodeHelper.GetGeoFormattedAddress(GeoPostion.Coordinate.Point.Position);
                    if (!string.IsNullOrEmpty(GeoAddressString))
                    {
                        ObtaTia.Utilities.StatisticAnalysisHelper.Yandex_Repert_GEO_Getcode_Successful();
                        var geoTrackingTable = new GeoTrackingInfoTable();
                        geoTrackingTable.Add(GeoPostion.Coordinate.Point.Position, GeoAddressString);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
