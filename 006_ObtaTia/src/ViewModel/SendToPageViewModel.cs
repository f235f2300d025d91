/*
 * Drives the send-target page: it keeps seven fixed grid slots (DisplayedUser1 to DisplayedUser7)
 * and the Users collection in step with the users reported by UserManagement, and turns a tap on a
 * user into a file transfer. Free slot numbers are held in _emptyGridSlots and taken ones in
 * _displayedUsers keyed by User.From, and DisplayOnlineUser and HideOfflineUser move each number
 * between the two. Share-target activation loads the shared files into PrepareToSendManagement. A
 * tap on an offline user connects first and waits for its status event; a tap on an online user
 * builds the message, opens TransferListPage and starts the transfer. SubscribeEvent and
 * UnsubscribeEvent attach and detach the list-change handler around the page's lifetime.
 */
using ObtaTia.Channel;
using ObtaTia.Managements;
using ObtaTia.Model;
using ObtaTia.Pages;
using ObtaTia.Utilities;
using Shared.BaseClass;
using Shared.MvvmHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.DataTransfer.ShareTarget;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Command = Shared.MvvmHelper.Command;
using DispatchInvoker = Shared.MvvmHelper.DispatchInvoker;
using Logger = Shared.Utilities.Logger;
using StoryboardManagement = Shared.MvvmHelper.StoryboardManagement;
using Visibility = Windows.UI.Xaml.Visibility;

namespace ObtaTia.ViewModel
{
    public sealed class SendToPageViewModel : Notifier
    {
        private const string TAG = "SendToPageViewModel";

        /// <summary>
        /// 显示GridView存放格子序号的集合
        /// </summary>
        private List<int> _emptyGridSlots;      

        /// <summary>
        /// 目前正在显示的用户用户Key(User.From)
        /// </summary>
        private Dictionary<string, int> _displayedUsers;

        /// <summary>
        /// These visibility fields start collapsed, so the overflow grid, the device list and the
        /// mask stay hidden until code shows them.
        /// </summary>
        private Visibility allUserGridVisibility = Visibility.Collapsed;
        private Visibility allUserListVisibility = Visibility.Collapsed;
        private Visibility _maskPanelVisibility = Visibility.Collapsed;
        /// <summary>
        /// One field per bound grid slot; slot number n from _emptyGridSlots or _displayedUsers
        /// maps to _displayedUserN, with null meaning the slot is empty.
        /// </summary>
        private UserModel _displayedUser1;
        private UserModel _displayedUser2;
        private UserModel _displayedUser3;
        private UserModel _displayedUser4;
        private UserModel _displayedUser5;
        private UserModel _displayedUser6;
        private UserModel _displayedUser7;

        private string _debugTipText = string.Empty;
        private Visibility _debugTipTextblockVisibility = Visibility.Collapsed;


        /// <summary>
        /// Builds empty slot bookkeeping, creates the commands, then fills the grid from the users
        /// UserManagement already knows about. Live changes only arrive after SubscribeEvent is
        /// called.
        /// </summary>
        public SendToPageViewModel()
        {
            this._displayedUsers = new Dictionary<string, int>();
            // All seven slot numbers start free; DisplayOnlineUser removes a number here when it
            // fills that slot and HideOfflineUser adds it back.
            this._emptyGridSlots = new List<int>
            {
                1, 2, 3, 4, 5, 6, 7
            };         

            // The auto-property is null on a new instance, so this branch runs in the constructor
            // and Users is never null afterwards.
            if (this.Users == null)
            {
                this.Users = new ObservableCollection<UserModel>();               
            }
            UserListItemTapCommand = new Command(UserlistItemTap, true);
            UserListCloseCommand = new Command(CloseUserList, true);
            UserGridItemCommand = new Command(OnUserGridTap, true);
            RescanCommand = new Command(Rescan, true);

            // Null entries are skipped; DisplayOnlineUser then filters by presence mode and
            // duplicate From values, so not every listed user ends up shown.
            foreach (UserModel item in UserManagement.UserList)
            {
                if (item != null)
                {
                    this.DisplayOnlineUser(item);
                }
            }
        }

        #region Properties

        /// <summary>
        /// The DisplayedUser setters raise PropertyChanged on every assignment, even when the value
        /// is unchanged, unlike the Visibility setters below.
        /// </summary>
        public UserModel DisplayedUser1
        {
            get { return this._displayedUser1; }
            set
            {
                this._displayedUser1 = value;
                this.NotifyPropertyChanged("DisplayedUser1");
            }
        }

        public UserModel DisplayedUser2
        {
            get { return this._displayedUser2; }
            set
            {
                this._displayedUser2 = value;
                this.NotifyPropertyChanged("DisplayedUser2");
            }
        }

        public UserModel DisplayedUser3
        {
            get { return this._displayedUser3; }
            set
            {
                this._displayedUser3 = value;
                this.NotifyPropertyChanged("DisplayedUser3");
            }
        }

        public UserModel DisplayedUser4
        {
            get { return this._displayedUser4; }
            set
            {
                this._displayedUser4 = value;
                this.NotifyPropertyChanged("DisplayedUser4");
            }
        }

        public UserModel DisplayedUser5
        {
            get { return this._displayedUser5; }
            set
            {
                this._displayedUser5 = value;
                this.NotifyPropertyChanged("DisplayedUser5");
            }
        }

        public UserModel DisplayedUser6
        {
            get { return this._displayedUser6; }
            set
            {
                this._displayedUser6 = value;
                this.NotifyPropertyChanged("DisplayedUser6");
            }
        }

        public UserModel DisplayedUser7
        {
            get { return this._displayedUser7; }
            set
            {
                this._displayedUser7 = value;
                this.NotifyPropertyChanged("DisplayedUser7");
            }
        }

        /// <summary>
        /// 搜寻到的设备
        /// </summary>
        public ObservableCollection<UserModel> Users { get; private set; }

        /// <summary>
        /// Display string of giftbox.
        /// </summary>
        public string GiftboxDisplayString
        {
            get { return PrepareToSendManagement.GiftboxDisplayString; }
        }

        /// <summary>
        /// 大图布局是否显示
        /// </summary>
        public Visibility AllUserGridVisibility
        {
            get { return this.allUserGridVisibility; }
            set
            {
                // Skips the notification when the value is unchanged, so repeated collapses from
                // HideOfflineUser raise no extra events.
                if (value == this.allUserGridVisibility)
                    return;
                this.allUserGridVisibility = value;
                this.NotifyPropertyChanged("AllUserGridVisibility");
            }
        }

        /// <summary>
        /// 设备列表是否显示
        /// </summary>
        public Visibility AllUserListVisibility
        {
            // Only this class opens or closes the device list; the tap and close commands collapse
            // it.
            get { return this.allUserListVisibility; }
            private set
            {
                if (value == this.allUserListVisibility)
                    return;
                this.allUserListVisibility = value;
                this.NotifyPropertyChanged("AllUserListVisibility");
            }
        }

        /// <summary>
        /// 蒙版
        /// </summary>
        public Visibility MaskPanelVisibility
        {
            get { return this._maskPanelVisibility; }
            set
            {
                if (value == this._maskPanelVisibility)
                    return;
                this._maskPanelVisibility = value;
                this.NotifyPropertyChanged("MaskPanelVisibility");
            }
        }

        /// <summary>
        /// 调试文本.
        /// </summary>
        public string DebugTipText
        {
            get { return _debugTipText; }
            set
            {
                _debugTipText = value;
                NotifyPropertyChanged("DebugTipText");
            }
        }

        /// <summary>
        /// 调试文本控件是否可见.
        /// </summary>
        public Visibility DebugTipTextblockVisibility
        {
            get { return _debugTipTextblockVisibility; }
            set
            {
                if (value == _debugTipTextblockVisibility)
                {
                    return;
                }

                _debugTipTextblockVisibility = value;
                NotifyPropertyChanged("DebugTipTextblockVisibility");
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Pair each call with UnsubscribeEvent, since UserManagement keeps the handler and with it
        /// this view model.
        /// </summary>
        public void SubscribeEvent()
        {
            UserManagement.UserListChanged += UserManagement_UserListChanged;
        }

        public void UnsubscribeEvent()
        {
            UserManagement.UserListChanged -= UserManagement_UserListChanged;

            // Also detaches status handlers added by the tap commands for users still in Users, so
            // a connection that finishes later does not start a send.
            foreach (UserModel item in Users)
            {
                item.UserStatusEvent -= OnUserStatusEvent;
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Routes each list change to show or hide a user, depending on whether its current
        /// presence is set.
        /// </summary>
        private void UserManagement_UserListChanged(UserModel user)
        {
            Logger.I(TAG, "UserManagement UsersListChanged : {0} - {1}...", user.NickName, user.Status.ToString());
            // Show and hide change bound properties and an ObservableCollection, so they run
            // through the dispatcher of the root frame.
            DispatchInvoker.Invoke(App.RootFrame, () =>
            {
                // A missing CurrentPresence counts as offline and leads to HideOfflineUser.
                if (user.CurrentPresence != null && user.CurrentPresence.presence)
                {
                    this.DisplayOnlineUser(user);
                }
                else
                {
                    this.HideOfflineUser(user);
                }
            });

            this.NotifyPropertyChanged("FoundUserCount");
        }

        #endregion

        #region Command

        public ICommand UserListItemTapCommand { get; private set; }

        public ICommand UserListCloseCommand { get; private set; }

        public ICommand UserGridItemCommand { get; private set; }

        public ICommand RescanCommand { get; private set; }

        /// <summary>
        /// Handles a tap in the device list; args is the tapped element and its DataContext carries
        /// the user.
        /// </summary>
        private void UserlistItemTap(object args)
        {
            if (args == null)
                return;
            var element = args as FrameworkElement;

            // The type check is exact, so a DataContext of a type derived from UserModel is
            // ignored.
            if (element.DataContext == null || element.DataContext.GetType() != typeof(UserModel))
                return;

            // Closes the list and shows the mask before either connecting or sending;
            // SendFileToSelectedUser collapses the mask again after it queues the transfer.
            AllUserListVisibility = Visibility.Collapsed;
            MaskPanelVisibility = Visibility.Visible;
            var user = element.DataContext as UserModel;
            // An offline user cannot receive yet, so the send is postponed until OnUserStatusEvent
            // reports the user as online.
            if (user.Status == UserStatusEnum.Offline)
            {
                // Removing before adding keeps at most one subscription from this handler when the
                // user is tapped more than once.
                user.UserStatusEvent -= OnUserStatusEvent;
                user.UserStatusEvent += OnUserStatusEvent;
                user.ConnectTo();

                StatisticAnalysisHelper.Event_Report_Transfer_Connection_Try(TransferTypeEnum.Send);
                return;
            }

            // Online users are sent the prepared files at once.
            SendFileToSelectedUser(user);
        }

        private void CloseUserList()
        {
            AllUserListVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same flow as UserlistItemTap but for a tap on one of the seven grid slots; the device
        /// list is left as it is.
        /// </summary>
        private void OnUserGridTap(object args)
        {
            if (args == null)
                return;
            MaskPanelVisibility = Visibility.Visible;
            var element = args as FrameworkElement;

            if (element.DataContext == null || element.DataContext.GetType() != typeof(UserModel))
                return;
            UserModel user = element.DataContext as UserModel;
            if (user.Status == UserStatusEnum.Offline)
            {
                user.UserStatusEvent -= OnUserStatusEvent;
                user.UserStatusEvent += OnUserStatusEvent;
                user.ConnectTo();
                StatisticAnalysisHelper.Event_Report_Transfer_Connection_Try(TransferTypeEnum.Send);
                return;
            }
            SendFileToSelectedUser(user);
        }

        /// <summary>
        /// Plays the rescan animation and restarts discovery. The peering manager is stopped first
        /// and UserManagement.IQuite runs before Start, so the new scan begins from a stopped state
        /// in SEND mode.
        /// </summary>
        private void Rescan()
        {
            StoryboardManagement.PlayStoryboard("Rescan", (obj) => { }, null);
            PeeringManager.Instance.Stop();           
            UserManagement.IQuite();
            PeeringManager.Instance.Start(PresenceStatusModeEnum.SEND);
        }

        /// <summary>
        /// Fires on every status change of a user tapped while offline. Only the switch to Online
        /// acts; other states keep the handler attached.
        /// </summary>
        private void OnUserStatusEvent(UserModel user)
        {
            if (user.Status == UserStatusEnum.Online)
            {
                // The handler removes itself before sending, so one connection produces one send.
                user.UserStatusEvent -= OnUserStatusEvent;
                SendFileToSelectedUser(user);
            }
        }

        #endregion

        #region Handles
        /// <summary>
        /// Handle navigation when page loaded.
        /// </summary>
        public async void HandleShareTargetActivated(NavigationEventArgs e)
        {
            // A null parameter is reported through DebugTipText before the other checks, on any
            // navigation mode.
            if (e.Parameter == null)
            {
                this.DebugTipText = "e.Parameter is null";
                return;
            }

            // Only a fresh navigation loads files; Back or Forward returns to the page without
            // adding the shared items again.
            if (e.NavigationMode != NavigationMode.New)
                return;

            // Exact type test: the page is also reached without a share, and then no files are
            // loaded.
            if (e.Parameter.GetType() != typeof(ShareOperation))
                return;

            try
            {
                // Folders and other non-file items are dropped next, so only files reach
                // PrepareToSendManagement.
                var items = await ((ShareOperation)e.Parameter).Data.GetStorageItemsAsync();
                IEnumerable<IStorageItem> fileItems = items.Where(item => (item.IsOfType(StorageItemTypes.File)));
                if (fileItems == null || fileItems.Count() <= 0)
                {
                    this.DebugTipText = "Items list is null or empty";
                    return;
                }
                // After this the gift box text and GetNorvoMexemsMessage are based on the added
                // files; DebugTipText shows the resulting FilesCount.
                await PrepareToSendManagement.AddPrepareToSendItems(fileItems);
                this.DebugTipText = "Prepare to send item count : " + PrepareToSendManagement.FilesCount;
            }
            catch (Exception ex)
            {
                // Any failure while reading or adding items is shown as DebugTipText rather than
                // thrown from this async void method.
                this.DebugTipText = ex.Message;
            }
        }

        /// <summary>
        /// Launches new transfer and navigate to <see cref="TransferListPage"/>.
        /// </summary>
        private void SendFileToSelectedUser(UserModel user)
        {
            // A null message means nothing is ready to send, so no navigation or transfer takes
            // place.
            var message = PrepareToSendManagement.GetNorvoMexemsMessage();
            if (message == null)
                return;

            // Navigates only when TransferListPage is not already the current page, so repeated
            // sends do not stack copies of it. The connection-success event is reported only on
            // this path.
            if (!App.RootFrame.CurrentSourcePageType.Equals(typeof(TransferListPage)))
            {
                App.RootFrame.NavigateAsync(typeof(TransferListPage));
                Logger.I(TAG, "Navigate to TransferListPage...");

                StatisticAnalysisHelper.Event_Report_Transfer_Connection_Success(TransferTypeEnum.Send);
            }

            // The transfer entry is added before the message is sent, so the list already holds
            // the item when the send starts.
            DispatchInvoker.Invoke(App.RootFrame, () =>
            {
                TransferManagement.Instance.AddTransferItem(message, TransferTypeEnum.Send, user);
                user.SendNorvoMexemsMessage(message);
            });

            // Hides the mask shown by the tap commands once the transfer is queued.
            MaskPanelVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Display user in GridView.
        /// </summary>
        private void DisplayOnlineUser(UserModel user)
        {
            // Only users announcing RECEIVE mode can take files, so senders are never placed in
            // the grid.
            if (user.PresenceStatus != PresenceStatusModeEnum.RECEIVE)
            {
                return;
            }

            //UI 上已经存在的user
            if (this._displayedUsers.ContainsKey(user.From))
            {
                // A user already shown, matched by From, is not added a second time.
                return;
            }

            //没有地方再放-不再需要排序
            if (this._emptyGridSlots.Count == 0)
            {
                //显示item详情
                if (this.AllUserGridVisibility == Visibility.Collapsed)
                {
                    // With all seven slots filled the new user is not placed or stored; the larger
                    // grid is opened instead.
                    this.AllUserGridVisibility = Visibility.Visible;
                }
                return;
            }

            // Users holds exactly the users that own a slot, so the list view and the grid show
            // the same set.
            this.Users.Add(user);

            //查找大图为空的索引，
            var index = this._emptyGridSlots[new Random().Next(this._emptyGridSlots.Count - 1)];

            // Slot numbers 1 to 6 map to their own property; 7 falls to the default case. For
            // example, if the chosen number is 3, DisplayedUser3 is set and 3 moves from
            // _emptyGridSlots to _displayedUsers.
            switch (index)
            {
                case 1:
                    this.DisplayedUser1 = user;
                    break;
                case 2:
                    this.DisplayedUser2 = user;
                    break;
                case 3:
                    this.DisplayedUser3 = user;
                    break;
                case 4:
                    this.DisplayedUser4 = user;
                    break;
                case 5:
                    this.DisplayedUser5 = user;
                    break;
                case 6:
                    this.DisplayedUser6 = user;
                    break;
                default:
                    this.DisplayedUser7 = user;
                    break;
            }
            // The dictionary entry and the removal from the free list keep each slot number in
            // exactly one of the two collections.
            user.IsDisplayedInGrid = true;
            this._displayedUsers.Add(user.From, index);
            this._emptyGridSlots.Remove(index);

        }

        /// <summary>
        /// Hide user in GridView.
        /// </summary>
        private void HideOfflineUser(UserModel user)
        {
            // Null users are ignored here, unlike in DisplayOnlineUser.
            if (user == null)
                return;

            //UI 上不存在的user
            if (!this._displayedUsers.ContainsKey(user.From))
            {
                // Users without a slot were never added to Users, so there is nothing to undo.
                return;
            }

            this.Users.Remove(user);
            user.IsDisplayedInGrid = false;
            // The slot comes from _displayedUsers, not from the user, so the right DisplayedUser
            // property is cleared.
            var index = this._displayedUsers[user.From];
            switch (index)
            {
                case 1:
                    this.DisplayedUser1 = null;
                    break;
                case 2:
                    this.DisplayedUser2 = null;
                    break;
                case 3:
                    this.DisplayedUser3 = null;
                    break;
                case 4:
                    this.DisplayedUser4 = null;
                    break;
                case 5:
                    this.DisplayedUser5 = null;
                    break;
                case 6:
                    this.DisplayedUser6 = null;
                    break;
                default:
                    this.DisplayedUser7 = null;
                    break;
            }

            this._displayedUsers.Remove(user.From);
            // Returning the number makes this slot available to the next DisplayOnlineUser call.
            this._emptyGridSlots.Add(index);

            // The number was just added back, so the count is at least one here and the overflow
            // grid is always collapsed.
            if (this._emptyGridSlots.Count != 0)
            {
                this.AllUserGridVisibility = Visibility.Collapsed;
            }
        }
        #endregion              

    }
}
