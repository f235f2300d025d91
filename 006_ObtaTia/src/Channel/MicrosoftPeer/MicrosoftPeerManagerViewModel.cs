/*
 * Exposes peer discovery, connection and file sending from the MicrosoftPeerManager singleton to a
 * XAML view through bindable commands and observable collections. FindUsers fills PeerFoundUsers
 * from a search. ConnectToUser takes an entry from that list and adds the connected user to
 * PeerConnectedUsers, and connections opened from the other side arrive through the manager's
 * event and land in the same collection. Collection changes go through DispatchInvoker on
 * App.RootFrame.
 */
namespace ObtaTia.Channel.MicrosoftPeer
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Windows.Networking.Proximity;
    using Windows.UI.Xaml;
    using Shared.BaseClass;
    using System.Collections.ObjectModel;
    using Shared.Utilities;
    using Shared.MvvmHelper;

    public class MicrosoftPeerManagerViewModel : ObtaTia.Utilities.Notifier
    {
        const string TAG = "PeerManagerViewModel";
        PeerManagerStatusEnum _peerManagerStatus;
        public Command FindUserCommand { get; private set; }

        public Command SendToUserCommand { get; private set; }

        public Command ConnectToUserCommand { get; private set; }

        public ObservableCollection<MicrosoftPeerUserInfo> PeerConnectedUsers
        {
            get;
            private set;
        }

        public ObservableCollection<PeerInformation> PeerFoundUsers
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter raises a notification for PeerManagerStatusString too, because that property
        /// is derived from this one. The getter is private, so views can bind only to the string
        /// form.
        /// </summary>
        public PeerManagerStatusEnum PeerManagerStatus {
            private get
            {
                return _peerManagerStatus;
            }

            set
            {
                _peerManagerStatus = value;
                this.NotifyPropertyChanged("PeerManagerStatus");
                this.NotifyPropertyChanged("PeerManagerStatusString");
            }
        }

        public String PeerManagerStatusString
        {
            get
            {
                return PeerManagerStatus.ToString();
            }
        }

        public String LocalPeerId
        {
            get
            {
                return _localPeerId;
            }

            set
            {
                _localPeerId = value;
                this.NotifyPropertyChanged("LocalPeerId");
            }
        }

        String _localPeerId = String.Empty;

        public MicrosoftPeerManagerViewModel()
        {
            // Auto-properties are still null when the constructor starts, so both collections are
            // always created here.
            if (null == PeerFoundUsers)
            {
                PeerFoundUsers = new ObservableCollection<PeerInformation>();
            }

            if (null == PeerConnectedUsers)
            {
                PeerConnectedUsers = new ObservableCollection<MicrosoftPeerUserInfo>();
            }

            LocalPeerId = DeviceInfos.Instance.DeviceInfo.FriendlyName;

            FindUserCommand = new Command(FindUsers, true);
            SendToUserCommand = new Command(SendToUser, true);
            ConnectToUserCommand = new Command(ConnectToUser, true);

            // Subscribing to the singleton's event means the manager holds a reference to this
            // view model for as long as the handler stays attached.
            MicrosoftPeerManager.Instance.ConnectedByUserEvent += Instance_ConnectedByUserEvent;
        }

        public void StartMicrosoftPeerManager()
        {
            MicrosoftPeerManager.Instance.Start();
        }

        public void StopMicrosoftPeerManager()
        {
            MicrosoftPeerManager.Instance.Stop();
        }

        /// <summary>
        /// Status is set to Searching, then to Finished, even when the search returns null.
        /// </summary>
        public async void FindUsers()
        {
            PeerManagerStatus = PeerManagerStatusEnum.Searching;

            var result = await MicrosoftPeerManager.Instance.FindOthers();

            // A null result is logged as zero users.
            Logger.I(TAG, "Found {0} users...", result == null ? "0" : result.Count.ToString());

            if (null != result)
            {
                DispatchInvoker.Invoke(App.RootFrame, () =>
                {
                    // Each search replaces the list rather than merging with earlier results.
                    PeerFoundUsers.Clear();
                    foreach (var r in result)
                    {
                        PeerFoundUsers.Add(r);
                    }
                });
            }

            PeerManagerStatus = PeerManagerStatusEnum.Finished;
        }

        public async void ConnectToUser(object Args)
        {
            // Args must be a FrameworkElement whose DataContext is a PeerInformation, normally an
            // item bound from PeerFoundUsers.
            var info = (Args as FrameworkElement).DataContext as PeerInformation;
            var user = await MicrosoftPeerManager.Instance.ConnectTo(info);
            if (null != user)
            {
                DispatchInvoker.Invoke(App.RootFrame, async () =>
                {
                    // The message handler is attached before Start is called on the user.
                    user.MessageRecievedEvent += user_MessageRecievedEvent;
                    user.Start();
                    PeerConnectedUsers.Add(user);
                    Logger.E(TAG, "Connected to {0}...", info.DisplayName);
                    // The presence message is sent one second after the user is added. Only
                    // connections made from this side send one.
                    await Task.Delay(1000);
                    await user.SendPresenceMessage(true, true);
                });
            }
        }

        /// <summary>
        /// Handles connections opened by the remote peer, using the same set of steps as
        /// ConnectToUser but with no presence message.
        /// </summary>
        void Instance_ConnectedByUserEvent(MicrosoftPeerUserInfo user)
        {
            DispatchInvoker.Invoke(App.RootFrame, () =>
            {
                user.MessageRecievedEvent += user_MessageRecievedEvent;
                user.Start();
                PeerConnectedUsers.Add(user);
                Logger.E(TAG, "Been connected from {0}...", user.Info.DisplayName);
            });
        }

        void user_MessageRecievedEvent(PeerMessage message)
        {
            Logger.I("PAGE", "Received {0} message from {1}, id : {2}...", message.PeerMessageType.ToString(),message.NickName, message.PeerId);
        }

        public async void SendToUser(object Args)
        {
            // Args must be a FrameworkElement whose DataContext is a MicrosoftPeerUserInfo,
            // normally an item from PeerConnectedUsers.
            var u = (Args as FrameworkElement).DataContext as MicrosoftPeerUserInfo;
            var filesToSend = await Windows.Storage.KnownFolders.PicturesLibrary.GetFilesAsync();
            // Only the first file in the Pictures library is sent, and nothing happens when the
            // library is empty.
            if (filesToSend.Count > 0)
            {
                var message = new PeerMessage();
                message.Presence = true;
                message.PeerMessageType = PeerMessageTypeEnum.SendData;
                // NickName and PeerId are taken from the remote user's info, not from LocalPeerId.
                message.NickName = u.Info.DisplayName;
                message.PeerId = u.Info.Id;
                message.FileName = filesToSend[0].Name;
                message.FileType = FileInfoHelper.GetFileType(filesToSend[0].FileType);
                message.IsThumbnail = false;
                // The stream is opened only to read its length and is disposed before sending. The
                // file itself is passed separately to SendMessage.
                using (var stream = await filesToSend[0].OpenStreamForReadAsync())
                {
                    message.FileSize = stream.Length;
                }
                await u.SendMessage(message, filesToSend[0]);
            }
        }

    }
}
