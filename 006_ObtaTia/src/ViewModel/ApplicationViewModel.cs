/*
 * Holds the app-wide view-model state that pages bind to, keeping user choices and per-category
 * transfer counters in AppSettings and raising a change notification for each value the views
 * show. Construction starts a timer-driven network probe that retries with a growing interval
 * until a Wi-Fi connection or this device's own hotspot is detected. On success the timer is
 * disposed, peer presence is restarted in send or receive mode for the current page on the UI
 * thread, and later checks are started by system network-change events. Setting NetworkingStatus
 * updates the interface name, which updates both pages' tip strings, and then raises
 * NetworkingStatusChanged.
 */
namespace ObtaTia.ViewModel
{
    using Channel;
    using DataSources;
    using Managements;
    using Model;
    using Shared.Utilities.Network;
    using Pages;
    using Pages.Settings;
    using Shared;
    using Shared.BaseClass;
    using Shared.MvvmHelper;
    using Shared.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using Windows.Networking;
    using Windows.Networking.Connectivity;
    using Windows.Storage;
    using Windows.Storage.FileProperties;
    using Windows.System;
    using Windows.UI.Core;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Controls;

    /// <summary>
    /// 描述App全局数据的ViewModel.
    /// </summary>
    public sealed class ApplicationViewModel : Utilities.Notifier
    {
        /// <summary>
        /// Tag passed as the first argument to each Logger.I call in this class, so its
        /// network-check messages can be filtered together.
        /// </summary>
        private const string TAG = "ApplicationViewModel";

        /// <summary>
        /// 定义判断被阈值为4秒
        /// </summary>
        private const int TIME_THRESHOLD = 4000;

        /// <summary>
        /// 去商店获取文件
        /// </summary>
        private async void GoToStoreForFile()
        {
            // The launch result is not checked, and because the method is async void the command
            // returns before the launch completes.
            await Launcher.LaunchUriAsync(new Uri("zune:navigate?appid=YOUR_APP_ID"));
        }

        /// <summary>
        /// 返回方法
        /// </summary>
        private void Goback()
        {
            // Guarding on CanGoBack makes the command do nothing on the first page instead of
            // calling GoBack with an empty back stack.
            if (App.RootFrame.CanGoBack)
            {
                App.RootFrame.GoBack();
            }
        }

        /// <summary>
        /// 启动快速入门
        /// </summary>
        private void GotoQSG()
        {
            // The navigation call is not awaited, so the command returns while the quick start
            // page is still loading.
            App.RootFrame.NavigateAsync(typeof(QSG));
        }

        /// <summary>
        /// 设置WiFi页面跳转
        /// </summary>
        private async void GoToWiFiSetting()
        {
            // The ms-settings-wifi: scheme opens the system settings app on its Wi-Fi page, where
            // the user can join a network so the probe below can succeed.
            await Launcher.LaunchUriAsync(new Uri("ms-settings-wifi:"));
        }

        /// <summary>
        /// 播放设置的文件
        /// </summary>
        /// <param name="item"></param>
        private async void PlayFileItem(object item)
        {
            // The command parameter is expected to be the TappedRoutedEventArgs of a tap on a list
            // item, and the DataContext of the tapped element decides which file is opened; a null
            // parameter does nothing.
            if (item != null)
            {
                var objSource = (item as TappedRoutedEventArgs).OriginalSource;
                var data = (objSource as FrameworkElement).DataContext;
                // dataType stays null when there is no DataContext, and the null check that
                // follows skips the whole branch in that case.
                var dataType = data != null ? data.GetType() : null;

                if (data != null)
                {
                    try
                    {
                        // Equals on the runtime type matches only that exact class, so a subclass
                        // of FileInfoModel or TransmittedMode opens nothing.
                        if (dataType.Equals(typeof(FileInfoModel)))
                        {
                            // A FileInfoModel already carries a StorageFile, so it is handed
                            // straight to the default app for its file type.
                            await Launcher.LaunchFileAsync((data as FileInfoModel).File);
                        }

                        if (dataType.Equals(typeof(TransmittedMode)))
                        {
                            // A TransmittedMode only stores a path, so the file is resolved first;
                            // a path that no longer exists throws here and ends in the empty
                            // catch, so the tap has no visible effect.
                            var file = await StorageFile.GetFileFromPathAsync((data as TransmittedMode).FilePath);

                            if (file != null)
                            {
                                await Launcher.LaunchFileAsync(file);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 发送音乐文件
        /// </summary>
        /// <param name="fileSize"></param>
        public void SendMusicFile(long fileSize)
        {
            // Each send and receive recorder follows one pattern: add one to the count, add
            // fileSize to the running size in AppSettings, then notify the category total and the
            // overall total. For example, SendMusicFile(3000000) raises MusicSendCount by 1 and
            // MusicSendSize by 3000000.
            AppSettings.MusicSendCount += 1;
            AppSettings.MusicSendSize += fileSize;

            // Only the string totals are notified, because the getters below read them back from
            // AppSettings; the raw counts and sizes have no bindable property here.
            NotifyPropertyChanged("TotalMusicSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 接收音乐文件
        /// </summary>
        /// <param name="fileSize"></param>
        public void RecieveMusicFile(long fileSize)
        {
            // Receive-side counterpart of SendMusicFile, so incoming music also changes
            // TotalMusicSize and TotalTransferSize.
            AppSettings.MusicRecieveCount += 1;
            AppSettings.MusicRecieveSize += fileSize;

            NotifyPropertyChanged("TotalMusicSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 发送图片文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        public void SendPictureFile(long fileSize)
        {
            // Pictures are counted separately from music and video but still feed
            // TotalTransferSize.
            AppSettings.PictureSendCount += 1;
            AppSettings.PictureSendSize += fileSize;

            NotifyPropertyChanged("TotalPictureSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 接收图片文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        public void RecievePictureFile(long fileSize)
        {
            AppSettings.PictureRecieveCount += 1;
            AppSettings.PictureRecieveSize += fileSize;

            NotifyPropertyChanged("TotalPictureSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 发送视频文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        public void SendVideoFile(long fileSize)
        {
            // Video counters follow the same increment-then-notify order as the other categories.
            AppSettings.VideoSendCount += 1;
            AppSettings.VideoSendSize += fileSize;

            NotifyPropertyChanged("TotalVideoSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 接收视频文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        public void RecieveVideoFile(long fileSize)
        {
            AppSettings.VideoRecieveCount += 1;
            AppSettings.VideoRecieveSize += fileSize;

            NotifyPropertyChanged("TotalVideoSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 发送其他文件文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        public void SendFile(long fileSize)
        {
            // Files that are not music, pictures or video are tallied under the File counters.
            AppSettings.FileSendCount += 1;
            AppSettings.FileSendSize += fileSize;

            NotifyPropertyChanged("TotalFileSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 接收其他文件文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        public void RecieveFile(long fileSize)
        {
            AppSettings.FileRecieveCount += 1;
            AppSettings.FileRecieveSize += fileSize;

            NotifyPropertyChanged("TotalFileSize");
            NotifyPropertyChanged("TotalTransferSize");
        }

        /// <summary>
        /// 启动扫描
        /// </summary>
        public void StartCheck()
        {
            // UserManagement.IQuite and PeeringManager.Stop run first so peer presence is halted
            // while the network is re-evaluated; CheckNetworkStatus restarts PeeringManager only
            // after a connection is found.
            UserManagement.IQuite();
            PeeringManager.Instance.Stop();

            // Unsubscribing here pairs with the subscription added after a successful check, so
            // handlers are not stacked up across cycles and network-change events do not restart
            // the probe while the timer is polling.
            NetworkInformation.NetworkStatusChanged -= this.NetworkInformation_NetworkStatusChanged;
            // The hotspot tip stays hidden until a probe finds the local sharing gateway again.
            this.LocalAPTipVisibility = Visibility.Collapsed;

            // The timer is created dormant, with infinite due time and period, only when none
            // exists; a successful check disposes it and sets it to null, so a later StartCheck
            // builds a new one.
            if (this.NetworkAvailabilityCheckTimer == null)
            {
                this.NetworkAvailabilityCheckTimer = new Timer(CheckNetworkStatus, null, Timeout.Infinite, Timeout.Infinite);
            }

            // Resetting to 1000 ms restarts the back-off from the shortest interval, and Change(0,
            // ...) fires the first check at once. _timerLoopCount is not reset here, so earlier
            // failed ticks still count toward the next doubling.
            this._timerInterval = 1000;
            this.NetworkAvailabilityCheckTimer.Change(0, this._timerInterval);

            Logger.I(TAG, "Start networking check...");
        }

        /// <summary>
        /// 检查当前网络状态
        /// </summary>
        /// <param name="args"></param>
        private async void CheckNetworkStatus(object args)
        {
            // A timer tick that arrives while a previous awaited check still has the flag set
            // returns at once, so overlapping ticks do not update the state twice.
            if (this.isCheckNetwork)
            {
                return;
            }

            this.isCheckNetwork = true;

            // Counts ticks for the back-off decision below; ticks that return early through the
            // flag are not counted.
            this._timerLoopCount += 1;
            Logger.I(TAG, "Networking looping check, timer inetval : {0} ...", this._timerInterval.ToString());

            // The profile is stored before NetworkingStatus is set because the Connected branch of
            // that setter reads CurrentConnectionProfile through App.AppViewModel to fill in the
            // interface name.
            this.CurrentConnectionProfile = await NetworkInfo.GetConectionProfile();

            if (this.CurrentConnectionProfile != null)
            {
                // 无线网络情况下
                if (this.CurrentConnectionProfile.IsWlanConnectionProfile)
                {
                    // Passing through Connecting shows the connecting text before the host name
                    // lookup decides whether the state moves on to Connected.
                    this.NetworkingStatus = NetworkingStatusEnum.Connecting;
                    // A null host name means no local address was found; the status then stays
                    // Connecting for this tick, which the check below treats as not connected.
                    this.LocalHostInfo = NetworkInfo.GetLocalHostName();

                    if (this.LocalHostInfo != null)
                    {
                        this.NetworkingStatus = NetworkingStatusEnum.Connected;
                        // Assigned after the status change, so the profile name replaces the
                        // connecting text if the setter had to fall back to it.
                        this.NetworkInterfaceNameString = this.CurrentConnectionProfile.ProfileName;
                    }
                }
                // 蜂窝网络情况下
                else if (this.CurrentConnectionProfile.IsWwanConnectionProfile)
                {
                    this.NetworkingStatus = NetworkingStatusEnum.Connecting;
                    // On a cellular profile only a local host name that contains the
                    // internet-sharing gateway value counts as usable, which marks this device as
                    // hosting the hotspot; plain mobile data is reported as Disable.
                    this.LocalHostInfo = NetworkInfo.GetLocalHostName();

                    // 若获取到的手机IP值实际为开启的AP值
                    if (this.LocalHostInfo != null && this.LocalHostInfo.CanonicalName.Contains(Consts.LOCAL_INTERNET_SHARING_NETGATE))
                    {
                        this.NetworkingStatus = NetworkingStatusEnum.Connected;
                        // The localized hotspot label is not one of the closed or none labels, so
                        // setting it selects the connected tips for both pages.
                        this.NetworkInterfaceNameString = LocalizedStrings.GetString("Tabpage_Using_LocalAP"); // "当前正在使用本机热点";
                        this.LocalAPTipVisibility = Visibility.Visible;
                    }
                    else
                    {
                        this.NetworkingStatus = NetworkingStatusEnum.Disable;
                    }
                }
                else
                {
                    // Profiles that are neither WLAN nor WWAN are treated as having no usable
                    // network.
                    this.NetworkingStatus = NetworkingStatusEnum.Disable;
                }
            }
            else
            {
                // A null profile means there is no connection at all.
                this.NetworkingStatus = NetworkingStatusEnum.Disable;
            }

            // 若未检测到网络连接
            if (this.NetworkingStatus != NetworkingStatusEnum.Connected)
            {
                // Back-off: every fifth failed tick resets the counter and doubles the interval
                // while it is below TIME_THRESHOLD. Starting at 1000 ms, five ticks run at 1000
                // ms, the next five at 2000 ms, and then 4000 ms; at 4000 the doubling stops, so
                // polling continues every 4 seconds until it succeeds.
                if (this._timerLoopCount >= 5)
                {
                    this._timerLoopCount = 0;

                    // 超过阈值不进行累加
                    if (this._timerInterval < TIME_THRESHOLD)
                    {
                        this._timerInterval += this._timerInterval;
                        // Using the new interval as both due time and period delays the next tick
                        // by a full interval instead of firing immediately.
                        this.NetworkAvailabilityCheckTimer.Change(this._timerInterval, this._timerInterval);
                    }
                }
            }
            else
            {
                // 断开网络连接的监测
                if (this.NetworkAvailabilityCheckTimer != null)
                {
                    // Once connected, polling stops: the timer is halted, disposed and cleared so
                    // StartCheck knows to create a new one.
                    this.NetworkAvailabilityCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    this.NetworkAvailabilityCheckTimer.Dispose();
                    this.NetworkAvailabilityCheckTimer = null;
                }

                // 重开本机P2P监听
                DispatchInvoker.Invoke(App.RootFrame, new Action(() =>
                {
                    // The timer callback runs on a thread-pool thread, so reading the frame's
                    // current page and restarting presence are marshalled to the UI thread through
                    // DispatchInvoker.
                    Type rootFrameCurrentSourcePageType = App.RootFrame.CurrentSourcePageType;

                    // Only SendToPage and ReceivePage restart presence, in SEND or RECEIVE mode;
                    // on any other page peering stays stopped from StartCheck.
                    if (rootFrameCurrentSourcePageType == typeof(SendToPage))
                    {
                        PeeringManager.Instance.Start(PresenceStatusModeEnum.SEND);
                    }

                    if (rootFrameCurrentSourcePageType == typeof(ReceivePage))
                    {
                        PeeringManager.Instance.Start(PresenceStatusModeEnum.RECEIVE);
                    }
                }), CoreDispatcherPriority.Normal);

                // From here on, system network-change events start new checks instead of the
                // timer.
                NetworkInformation.NetworkStatusChanged += this.NetworkInformation_NetworkStatusChanged;

                Logger.I(TAG, "Current network SSID : {0}...", this.NetworkInterfaceNameString);
                Logger.I(TAG, "Stop networking check...");
            }

            // Cleared at the end of both branches so the next timer tick, or a later StartCheck,
            // can run a full check.
            this.isCheckNetwork = false;
        }

        /// <summary>
        /// 网络状态变较时调用
        /// </summary>
        /// <param name="sender"></param>
        private async void NetworkInformation_NetworkStatusChanged(object sender)
        {
            // Changes that leave no profile are ignored and the displayed status stays as it was;
            // any non-null profile restarts the full probe, which also stops peering until the
            // check succeeds again.
            this.CurrentConnectionProfile = await NetworkInfo.GetConectionProfile();

            if (this.CurrentConnectionProfile != null)
            {
                this.StartCheck();
            }
        }

        /// <summary>
        /// 定义改变网络状态的委托.
        /// </summary>
        /// <param name="NetworkingStatus">网络状态.</param>
        public delegate void NetworkingStatusChangedHandle(NetworkingStatusEnum NetworkingStatus);

        /// <summary>
        /// 本地菜单是否隐藏属性
        /// </summary>
        public Visibility MenuNotificationVisibility
        {
            get { return AppSettings.MenuNotificationVisible ? Visibility.Visible : Visibility.Collapsed; }
            set
            {
                // Any value other than Visible is stored as false, and the notification is raised
                // even when the value did not change.
                if (value.Equals(Visibility.Visible))
                {
                    AppSettings.MenuNotificationVisible = true;
                }
                else
                {
                    AppSettings.MenuNotificationVisible = false;
                }

                NotifyPropertyChanged("MenuNotificationVisibility");
            }
        }

        /// <summary>
        /// 用户nickname属性
        /// </summary>
        public string UserNickName
        {
            get
            {
                return AppSettings.UserNickName;
            }

            set
            {
                // Writes straight through to AppSettings with no check for null or an unchanged
                // value, and notifies every time.
                AppSettings.UserNickName = value;
                NotifyPropertyChanged("UserNickName");
            }
        }

        /// <summary>
        /// 用户加载Icon属性
        /// </summary>
        public int UserIconIndex
        {
            get
            {
                return AppSettings.UserIcon;
            }

            set
            {
                AppSettings.UserIcon = value;
                NotifyPropertyChanged("UserIconIndex");
                // UserIconUri is derived from the same setting, so it is notified too and bound
                // images reload.
                NotifyPropertyChanged("UserIconUri");
            }
        }

        /// <summary>
        /// 用于加载用户图像的路径
        /// </summary>
        public Uri UserIconUri
        {
            // A new relative Uri is built on each read from the stored index through
            // UserIcons.GetUserIconPath.
            get { return new Uri(UserIcons.GetUserIconPath(AppSettings.UserIcon), UriKind.Relative); }
        }

        /// <summary>
        /// 标识是否已经同意声明属性
        /// </summary>
        public bool HadAgreedToPolicy
        {
            get { return AppSettings.AgreedToPolicy; }
            set
            {
                // Stored in AppSettings rather than in a field, so the answer survives beyond this
                // instance.
                AppSettings.AgreedToPolicy = value;
                NotifyPropertyChanged("HadAgreedToPolicy");
            }
        }

        /// <summary>
        /// 是否正在加载属性
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return this._isLoading;
            }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                this._isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// ReceviePage网络提示信息
        /// </summary>
        private string _receivedPagenetworkTipString;
        public string ReceivedPagenetworkTipString
        {
            get
            {
                return this._receivedPagenetworkTipString;
            }
            set
            {
                // Equal strings return early so bindings are not refreshed for nothing; both tip
                // strings are only written by NetworkInterfaceNameString.
                if (value == this._receivedPagenetworkTipString)
                {
                    return;
                }

                this._receivedPagenetworkTipString = value;
                NotifyPropertyChanged("ReceivedPagenetworkTipString");
            }
        }

        /// <summary>
        /// SendToPage网络提示信息
        /// </summary>
        private string _sendtoPagenetworkTipString;
        public string SendtoPagenetworkTipString
        {
            get
            {
                return this._sendtoPagenetworkTipString;
            }
            set
            {
                if (value == this._sendtoPagenetworkTipString)
                {
                    return;
                }

                this._sendtoPagenetworkTipString = value;
                NotifyPropertyChanged("SendtoPagenetworkTipString");
            }
        }

        /// <summary>
        /// 网口名属性
        /// </summary>
        private string _networkInterfaceNameString;
        public string NetworkInterfaceNameString
        {
            get { return this._networkInterfaceNameString; }
            set
            {
                // An unchanged name returns early, which also skips recomputing the page tips.
                if (this._networkInterfaceNameString == value)
                {
                    return;
                }

                // 网络未开启提示
                if (value == LocalizedStrings.GetString("Tabpage_Device_WIFIState_Close") || value == LocalizedStrings.GetString("Tabpage_Device_WIFIState_None"))
                {
                    // Tips are chosen by comparing the new name with the localized closed and none
                    // labels written by NetworkingStatus; any other text, such as a profile name
                    // or the hotspot label, selects the connected tips for both pages.
                    this.ReceivedPagenetworkTipString = LocalizedStrings.GetString("ReceivePage_WIFIState_None_Tips");
                    this.SendtoPagenetworkTipString = LocalizedStrings.GetString("SendToPage_WIFIState_None_Tips");
                }
                else
                {
                    this.ReceivedPagenetworkTipString = LocalizedStrings.GetString("ReceivePage_WIFIState_Connected_Tips");
                    this.SendtoPagenetworkTipString = LocalizedStrings.GetString("SendToPage_WIFIState_Connected_Tips");
                }

                this._networkInterfaceNameString = value;
                NotifyPropertyChanged("NetworkInterfaceNameString");
            }
        }

        /// <summary>
        /// 网络状态属性
        /// </summary>
        private NetworkingStatusEnum _networkingStatus;
        public NetworkingStatusEnum NetworkingStatus
        {
            get { return this._networkingStatus; }
            set
            {
                // Setting the current value again does nothing, so NetworkingStatusChanged fires
                // only on real transitions.
                if (this._networkingStatus == value)
                {
                    return;
                }

                if (value == NetworkingStatusEnum.Disable)
                {
                    // Going through the property setter also switches both pages' tips to the
                    // not-available text.
                    this.NetworkInterfaceNameString = LocalizedStrings.GetString("Tabpage_Device_WIFIState_Close");
                }
                else if (value == NetworkingStatusEnum.Connected)
                {
                    // The profile is read through App.AppViewModel, not this instance; when that
                    // or its profile is null, the connecting text is written to the backing field
                    // without a notification or tip update.
                    if (App.AppViewModel != null && App.AppViewModel.CurrentConnectionProfile != null)
                    {
                        this.NetworkInterfaceNameString = App.AppViewModel.CurrentConnectionProfile.ProfileName;
                    }
                    else
                    {
                        // “连接中”
                        this._networkInterfaceNameString = LocalizedStrings.GetString("Tabpage_Device_WIFIState_Connecting");
                    }
                }
                else if (value == NetworkingStatusEnum.Connecting)
                {
                    // “连接中”
                    this._networkInterfaceNameString = LocalizedStrings.GetString("Tabpage_Device_WIFIState_Connecting");
                    // Connecting writes the backing field and notifies by hand, bypassing the
                    // setter, so both page tips keep their previous text while connecting.
                    NotifyPropertyChanged("NetworkInterfaceNameString");
                }
                else
                {
                    // Any other status value falls back to the none label.
                    this.NetworkInterfaceNameString = LocalizedStrings.GetString("Tabpage_Device_WIFIState_None");
                }

                // The interface name changes before the new status is stored, so listeners of
                // NetworkInterfaceNameString still read the old NetworkingStatus.
                this._networkingStatus = value;
                NotifyPropertyChanged("NetworkingStatus");

                // 触发网络状态改变事件
                if (this.NetworkingStatusChanged != null)
                {
                    // Handlers receive the new value, since it is stored before the event is
                    // raised.
                    this.NetworkingStatusChanged(this.NetworkingStatus);
                }
                // Raised on each status transition so the hotspot tip binding re-reads its value;
                // the value itself is only written by StartCheck and the cellular branch of
                // CheckNetworkStatus.
                NotifyPropertyChanged("LocalAPTipVisibility");
            }
        }

        /// <summary>
        /// 当前网络配置文件
        /// </summary>
        public ConnectionProfile CurrentConnectionProfile
        {
            // Written only inside this class, by CheckNetworkStatus and the network-change
            // handler, with no change notification.
            get;
            private set;
        }

        /// <summary>
        /// 表示当前网络连接的连接信息.
        /// </summary>
        private HostName _localHostInfo;
        public HostName LocalHostInfo
        {
            get { return this._localHostInfo; }
            // No notification is raised here, so views bound to LocalHostInfo do not refresh when
            // it changes.
            set { this._localHostInfo = value; }
        }

        /// <summary>
        /// 网络提示信息可见属性
        /// </summary>
        private Visibility _localAPTipVisibility = Visibility.Collapsed;
        public Visibility LocalAPTipVisibility
        {
            get
            {
                return this._localAPTipVisibility;
            }

            private set
            {
                // Notifies on every set; the setter is private, so views cannot change the tip.
                this._localAPTipVisibility = value;
                NotifyPropertyChanged("LocalAPTipVisibility");
            }
        }

        /// <summary>
        /// 总视频大小
        /// </summary>
        public string TotalVideoSize
        {
            get
            {
                // A null stored total falls back to the text 0KB so the view never shows an empty
                // value; the same fallback is used by each total below.
                if (AppSettings.TotalVideoSize == null)
                {
                    return "0KB";
                }

                return AppSettings.TotalVideoSize;
            }
        }

        /// <summary>
        /// 总音乐大小
        /// </summary>
        public string TotalMusicSize
        {
            get
            {
                if (AppSettings.TotalMusicSize == null)
                {
                    return "0KB";
                }

                return AppSettings.TotalMusicSize;
            }
        }

        /// <summary>
        /// 总图片大小
        /// </summary>
        public string TotalPictureSize
        {
            get
            {
                if (AppSettings.TotalPictureSize == null)
                {
                    return "0KB";
                }

                return AppSettings.TotalPictureSize;
            }
        }

        /// <summary>
        /// 总文件大小
        /// </summary>
        public string TotalFileSize
        {
            get
            {
                if (AppSettings.TotalFileSize == null)
                {
                    return "0KB";
                }

                return AppSettings.TotalFileSize;
            }
        }

        /// <summary>
        /// 总传输大小
        /// </summary>
        public string TotalTransferSize
        {
            get
            {
                if (AppSettings.TotalTransferSize == null)
                {
                    return "0KB";
                }

                // The overall total is read from AppSettings like the category totals; every
                // recorder above notifies it.
                return AppSettings.TotalTransferSize;
            }
        }

        /// <summary>
        /// 是否使用蜂窝数据的属性
        /// </summary>
        public bool PicturesWallViaMobileData
        {
            get { return AppSettings.PicturesWallViaMobileData; }
            set
            {
                // Persists the choice in AppSettings and notifies even when unchanged.
                AppSettings.PicturesWallViaMobileData = value;
                NotifyPropertyChanged("PicturesWallViaMobileData");
            }
        }

        /// <summary>
        /// 网络检测计时器间隔
        /// </summary>
        private int _timerInterval = 1000;

        /// <summary>
        /// 网络检测循环次数
        /// </summary>
        private int _timerLoopCount;

        /// <summary>
        /// 网络可用性检测计时器
        /// </summary>
        private Timer NetworkAvailabilityCheckTimer;

        /// <summary>
        /// 是否正在检测网络
        /// </summary>
        private bool isCheckNetwork;

        /// <summary>
        /// 选中文件列表记录
        /// </summary>
        public IList<FileInfoModel> ChosenItemList
        {
            get;
            private set;
        }

        /// <summary>
        /// 调试模式的可见值
        /// </summary>
        private Visibility debugModeVisibility = Visibility.Collapsed;
        public Visibility DebugModeVisibility
        {
            get
            {
                return this.debugModeVisibility;
            }

            private set
            {
                // The private setter is the only writer and always notifies; the initial value is
                // Collapsed.
                this.debugModeVisibility = value;
                NotifyPropertyChanged("DebugModeVisibility");
            }
        }

        /// <summary>
        /// 返回按键的可见值
        /// </summary>
        private Visibility backKeyVisibility = Visibility.Collapsed;
        public Visibility BackKeyVisibility
        {
            get
            {
                return backKeyVisibility;
            }

            private set
            {
                // Same private-setter pattern as DebugModeVisibility, starting Collapsed.
                backKeyVisibility = value;
                NotifyPropertyChanged("BackKeyVisibility");
            }
        }

        /// <summary>
        /// 声明一个应用视图模型的类.
        /// </summary>
        public ApplicationViewModel()
        {
            // Each command wraps one private handler above; PlayFileItemCommand is the only one
            // whose handler uses the command parameter.
            this.GoToStoreForFileCommand = new Command(this.GoToStoreForFile, true);
            this.GobackCommand = new Command(this.Goback, true);
            this.GotoQSGCommand = new Command(this.GotoQSG, true);
            this.GotoWiFiSettingCommand = new Command(this.GoToWiFiSetting, true);
            this.PlayFileItemCommand = new Command(this.PlayFileItem, true);

            // An ObservableCollection sits behind the IList type, so views bound to the list see
            // additions and removals, while the private setter keeps the reference fixed from
            // outside.
            this.ChosenItemList = new System.Collections.ObjectModel.ObservableCollection<FileInfoModel>();

            // 启动网络检测
            this.StartCheck();
        }

        /// <summary>
        /// 去商店获取文件
        /// </summary>
        public Command GoToStoreForFileCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 返回命令
        /// </summary>
        public Command GobackCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 快速入门的命令
        /// </summary>
        public Command GotoQSGCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// WiFi页面的跳转
        /// </summary>
        public Command GotoWiFiSettingCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 播放命令
        /// </summary>
        public Command PlayFileItemCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 网络状态改变事件.
        /// </summary>
        public event NetworkingStatusChangedHandle NetworkingStatusChanged;
    }
}
