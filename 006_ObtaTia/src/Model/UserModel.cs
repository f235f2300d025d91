/*
 * Represents one peer user: it holds profile properties taken from that peer's presence messages
 * for data binding, owns the Pipe connection to the peer, and dispatches whatever the pipe
 * delivers. A pipe is either opened outward (client role) by ConnectTo or SendMessage through
 * CreatePipe, or adopted from an incoming socket (server role) by ReceiveSession, and InitPipe
 * then wires both pipe events and starts it. Incoming MessageData is queued and drained in order
 * only while Status is Online, except that a USER_PRESENCE carrying presence=true jumps the queue
 * so it can bring the user online first. Pipe disconnection and kick messages are reported to
 * UserManagement.UserOffline, and going Offline empties the queue.
 */
using Windows.Networking;
using Windows.Networking.Sockets;
using ObtaTia.Channel;
using ObtaTia.DataSources;
using ObtaTia.Managements;
using ObtaTia.Utilities;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.MessageProtocol.MessagePacket;
using Shared.MvvmHelper;
using Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Shared.MessageProtocol.JsonMessage.Utility;
using Shared.MessageProtocol.JsonMessage.MessageBody;

namespace ObtaTia.Model
{
    public class UserModel : Notifier
    {
        private const String TAG = "UserModel";
        /// <summary>
        /// Raised only from the Status setter, and only when the value actually changes.
        /// </summary>
        public delegate void UserStatusHandler(UserModel user);
        public event UserStatusHandler UserStatusEvent;
        #region Status and Presence

        /// <summary>
        /// Starts Offline, so messages received before a positive presence wait in the queue
        /// unprocessed.
        /// </summary>
        private UserStatusEnum _status = UserStatusEnum.Offline;

        /// <summary>
        /// Set only by FillUserInfo, so it stays null for a user built from an IP until
        /// RefillUserInfo runs; ContentBaseUrl reads it.
        /// </summary>
        private PresenceMessage _currentPresence;
        public PresenceMessage CurrentPresence
        {
            get { return _currentPresence; }
        }

        private String _from;
        public String From
        {
            get { return _from; }
            set
            {
                _from = value;
                NotifyPropertyChanged("From");
            }
        }

        private HostName _userHostName;
        public HostName UserHostName
        {
            get { return _userHostName; }
            set
            {
                _userHostName = value;
                NotifyPropertyChanged("UserHostName");
            }
        }

        private String _userIcon;
        public String UserIcon
        {
            get { return _userIcon; }
            set
            {
                _userIcon = value;
                NotifyPropertyChanged("UserIcon");
            }
        }

        private String _userDeviceIcon;
        public String UserDeviceIcon
        {
            get { return _userDeviceIcon; }
            set
            {
                _userDeviceIcon = value;
                NotifyPropertyChanged("UserDeviceIcon");
            }
        }

        private String _nickName;
        public String NickName
        {
            get { return _nickName; }
            set
            {
                _nickName = value;
                NotifyPropertyChanged("NickName");
            }
        }

        private Boolean _isDisplayedInGrid;
        public Boolean IsDisplayedInGrid
        {
            get { return _isDisplayedInGrid; }
            set
            {
                _isDisplayedInGrid = value;
                NotifyPropertyChanged("IsDisplayedInGrid");
            }
        }

        private Boolean _recieveWithoutAllowance;
        public Boolean RecieveWithoutAllowance
        {
            get { return _recieveWithoutAllowance; }
            set
            {
                _recieveWithoutAllowance = value;
                NotifyPropertyChanged("RecieveWithoutAllowance");
            }
        }

        private PresenceStatusModeEnum _presenceStatus;
        public PresenceStatusModeEnum PresenceStatus
        {
            get { return _presenceStatus; }
            set { _presenceStatus = value; NotifyPropertyChanged("PresenceStatus"); }
        }

        public UserStatusEnum Status
        {
            get { return _status; }
            set
            {
                // Assigning the same status again is a no-op: no property notification, no queue
                // clearing and no UserStatusEvent.
                if (_status == value) return;
                _status = value;
                NotifyPropertyChanged("Status");

                //Clear the received queue if the user is offline
                if (_status == UserStatusEnum.Offline)
                {
                    // Resetting the flag and clearing the queue together also stops a running
                    // StartProcessQueue loop after its current message, because the loop condition
                    // sees Count 0.
                    isProcessing = false;
                    MessageQueue.Clear();
                }

                // Subscribers are notified only after the queue has already been cleared for an
                // Offline change.
                if (UserStatusEvent != null)
                    UserStatusEvent(this);
            }
        }

        /// <summary>
        /// Client when this side opened the pipe, Server when it adopted an incoming socket;
        /// ProcessMessage uses Server to decide whether to answer a presence.
        /// </summary>
        private PipeRoleEnum _pipeRole;
        public PipeRoleEnum PipeRole
        {
            get { return _pipeRole; }
            set { _pipeRole = value; }
        }

        /// <summary>
        /// True only for users created from a bare IP; cleared once the first presence is processed
        /// through RefillUserInfo.
        /// </summary>
        public Boolean NeedRefill
        {
            get;
            private set;
        }
        #endregion

        public String ContentBaseUrl
        {
            get { return String.Format("http://{0}:{1}/{2}", CurrentPresence.ip, CurrentPresence.port, "download"); }
        }

        #region UserOpertions
        /// <summary>
        /// A presence-built user is complete at once, so NeedRefill keeps its default false.
        /// </summary>
        public UserModel(PresenceMessage user)
        {
            FillUserInfo(user);
        }

        public UserModel(String IP)
        {
            // Both the host name and From are the raw IP string until a presence fills in the real
            // profile.
            UserHostName = new HostName(IP);

            From = IP;
            NeedRefill = true;
        }

        private Pipe _piper;
        public Pipe Piper
        {
            get { return _piper; }
            private set  { _piper = value; }
        }

        /// <summary>
        /// async void, so callers cannot await the result; an existing pipe is left as is and a
        /// failed connection is only logged.
        /// </summary>
        public async void ConnectTo()
        {
            if (Piper == null)
            {
                if (!await CreatePipe())
                {
                    Logger.E(TAG, "Connect to user({0}) failed", NickName);
                }
            }
        }

        public void Disconnect()
        {
            if (Piper != null)
            {
                PresenceMessage presence = new PresenceMessage(PresenceStatusModeEnum.IDLE, false, false);
                if (!String.Equals(presence.ip, "0.0.0.0"))
                {
                    Piper.SendMessage(presence);
                }
                else
                {
                    Logger.I(TAG, "Can not send TCP message in method CREATEPIPE, because networking is disable...");
                }

                // Handlers are detached before Close so that any status change raised while
                // closing no longer reaches Piper_PipeStatusChanged.
                Piper.MessageRecieved -= Piper_MessageRecieved;
                Piper.PipeStatusChanged -= Piper_PipeStatusChanged;
                Piper.Close();
                // Clearing the field lets a later ConnectTo, SendMessage or ReceiveSession build a
                // fresh pipe.
                Piper = null;
            }
        }

        private void FillUserInfo(PresenceMessage user)
        {
            this._currentPresence = user;
            this.From = _currentPresence.from;
            this.NickName = _currentPresence.nickname;
            // The host name is replaced by the presence's ip, so later client pipes target the
            // address the peer last announced.
            this.UserHostName = new HostName(user.ip);
            this.UserDeviceIcon = UserIcons.GetUserDeviceIconPath(user.os_type);
            this.UserIcon = UserIcons.GetUserIconPath(_currentPresence.user_icon);

            PresenceStatusModeEnum mode;
            // Enum.TryParse is case-sensitive here; "IDLE" would map to IDLE, while an unknown or
            // mis-cased string falls back to NONE.
            this.PresenceStatus = Enum.TryParse<PresenceStatusModeEnum>(user.status, out mode) ? mode : PresenceStatusModeEnum.NONE;
        }

        public void RefillUserInfo(PresenceMessage user)
        {
            FillUserInfo(user);
            NeedRefill = false;
        }

        private async Task<Boolean> CreatePipe()
        {
            PipeRole = PipeRoleEnum.Client;

            // The local presence is built first, so its ip can show whether networking is
            // available before any connection attempt.
            PresenceMessage presence = new PresenceMessage(PeeringManager.Instance.PresenceStatusMode, true, true);
            if (presence.ip.Equals("0.0.0.0"))
            {
                // Without networking any existing pipe is torn down and the caller gets false.
                Disconnect();
                return false;
            }
            Piper = await Pipe.CreatePipe(UserHostName);

            if (Piper != null)
            {
                // Handlers are wired and the pipe started before the presence goes out, so the
                // peer's reply is not missed.
                InitPipe();
                Piper.SendMessage(presence);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The server side sends nothing at first; it waits for the peer's presence, which
        /// ProcessMessage answers because the role is Server.
        /// </summary>
        private void CreatePipe(StreamSocket session)
        {
            PipeRole = PipeRoleEnum.Server;

            Piper = Pipe.CreatePipe(session);
            InitPipe();
        }

        private void InitPipe()
        {
            if (Piper == null)
            {
                Logger.I(TAG, "Piper is null...");
                return;
            }
            // Subscribing before Start ensures no message or status change arrives unhandled.
            Piper.MessageRecieved += Piper_MessageRecieved;
            Piper.PipeStatusChanged += Piper_PipeStatusChanged;
            Piper.Start();
        }

        private void Piper_PipeStatusChanged(PipeStatusEnum status)
        {
            Logger.I(TAG, "pipe ({0}) status : {1}...", NickName, status.ToString());
            if (status == PipeStatusEnum.Disconnected)
            {
                // Only the Disconnected status acts; other statuses are just logged.
                UserManagement.UserOffline(this);
            }
        }

        /// <summary>
        /// An incoming socket is ignored when a pipe to this user already exists.
        /// </summary>
        public void ReceiveSession(StreamSocket session)
        {
            if (Piper == null)
            {
                CreatePipe(session);
            }
        }
        #endregion

        /// <summary>
        /// Created lazily on the first received message.
        /// </summary>
        private List<MessageData> MessageQueue { get; set; }

        private void Piper_MessageRecieved(MessageData data)
        { 
            if (MessageQueue == null)
                MessageQueue = new List<MessageData>();

            // Worked case: an Offline user gets CONTENT_ITEMS and then USER_PRESENCE with
            // presence=true. The content is appended but not processed; the presence goes to index
            // 0 and starts the drain, sets Status Online, and then the content is handled.
            if (Status == UserStatusEnum.Offline && data.Protocol == ProtocolTypeEnum.USER_PRESENCE)
            {
                if (JsonSerializer.ReadToObject<PresenceMessage>(data.MessageBody).presence)
                {
                    MessageQueue.Insert(0, data);
                    if (!isProcessing)
                    {
                        isProcessing = true;
                        StartProcessQueue();
                        return;
                    }
                    return;
                }
            }

            // Anything else, including a presence=false presence while offline, is appended and
            // waits until the user is Online.
            MessageQueue.Add(data);

            // If a drain is already running, its loop picks up the appended item, so no second
            // drain starts.
            if (Status == UserStatusEnum.Online && !isProcessing)
            {
                isProcessing = true;
                StartProcessQueue();
            }
        }

        Boolean isProcessing = false;

        /// <summary>
        /// Runs synchronously on the caller's thread until the queue is empty, then allows the next
        /// drain.
        /// </summary>
        private void StartProcessQueue()
        {
            while (MessageQueue.Count > 0)
            {
                ProcessMessage();
            }
            isProcessing = false;
        }

        private void ProcessMessage()
        {
            // The head is taken out before dispatch, so every exit path, early returns included,
            // consumes the message.
            MessageData data = MessageQueue[0];
            MessageQueue.Remove(data);
            switch (data.Protocol)
            {
                case ProtocolTypeEnum.USER_PRESENCE:
                    {
                        PresenceMessage presenceMessage = JsonSerializer.ReadToObject<PresenceMessage>(data.MessageBody);
                        if (presenceMessage == null) return;

                        // Refill happens before going online, so an IP-built user has its profile
                        // when observers are notified.
                        if (NeedRefill) RefillUserInfo(presenceMessage);

                        if (presenceMessage.presence)
                        {
                            if (PipeRole == PipeRoleEnum.Server)
                            {
                                // The reply presence is built with flags (true, false), unlike the
                                // (true, true) presence sent when this side opens a pipe.
                                SendMessage(new PresenceMessage(PeeringManager.Instance.PresenceStatusMode, true, false));
                                Logger.I(TAG, "Pipe role is {0}, send response presence...", PipeRole);
                            }

                             // This raises UserStatusEvent before UserManagement.UserOnline is
                             // told about the presence.
                             Status = UserStatusEnum.Online;

                            UserManagement.UserOnline(presenceMessage);
                        }
                        else
                        {
                            // A presence with presence=false closes the pipe here without changing
                            // Status.
                            Disconnect();
                        }
                        break;
                    }
                case ProtocolTypeEnum.CONTENT_ITEMS:
                case ProtocolTypeEnum.ShareFriendRecommendation:
                case ProtocolTypeEnum.ShareFriendApp:
                    {
                        NorvoMexemsMessage message = JsonSerializer.ReadToObject<NorvoMexemsMessage>(data.MessageBody);
                        // The sender is looked up by the message's from field rather than assumed
                        // to be this user.
                        UserModel user = UserManagement.GetUserByIdentityId(message.from);

                        if (user == null)
                        {
                            // For an unknown sender, the known users are listed for the statistics
                            // report and the message is dropped.
                            var userBuilder = new StringBuilder();
                            foreach (var foundUser in UserManagement.UserList)
                            {
                                userBuilder.AppendLine($"{foundUser.NickName} - {foundUser.From} : {foundUser.Status.ToString()} : {foundUser.UserHostName.CanonicalName}");
                            }

                            StatisticAnalysisHelper.Exception_Received_Content_Items_Message_From_Null_User(message.from, userBuilder.ToString());
                            Logger.I(TAG, "Received unknow from ({0}) share items message...", message.from);
                            break;
                        }

                        // A null item list and an empty one both end handling of just this
                        // message; the drain continues.
                        if (message.ContentItems == null)
                            break;

                        if (message.ContentItems.Count <= 0)
                            return;

                        // UI work runs through DispatchInvoker on the root frame: it navigates to
                        // TransferListPage unless already there, then registers the received
                        // items.
                        DispatchInvoker.Invoke(App.RootFrame, () =>
                            {
                                if (!App.RootFrame.CurrentSourcePageType.Equals(typeof(Pages.TransferListPage)))
                                {
                                    App.RootFrame.NavigateAsync(typeof(Pages.TransferListPage));
                                    Logger.I(TAG, "Navigate to TransferListPage...");
                                    StatisticAnalysisHelper.Event_Report_Transfer_Connection_Success(TransferTypeEnum.Receive);
                                }
                                TransferManagement.Instance.AddTransferItem(message, TransferTypeEnum.Receive, user);
                            });
                        Logger.I(TAG, "Received share items message from {0} that has {1} items", message.nickname, message.ContentItems.Count);
                        break;
                    }
                case ProtocolTypeEnum.USER_KICKED:
                    {
                        KickoffMessage requestMessage = JsonSerializer.ReadToObject<KickoffMessage>(data.MessageBody);
                        if (requestMessage == null) break;
                        // A kick is treated the same way as a pipe disconnection.
                        UserManagement.UserOffline(this);
                        Logger.I(TAG, "Requesting has been rejected...");
                        break;
                    }
                case ProtocolTypeEnum.CONTENTS_EXISTS:
                    {
                        ItemExistsMessage message = JsonSerializer.ReadToObject<ItemExistsMessage>(data.MessageBody);
                        // Existence and cancel notices are forwarded to TransferManagement by item
                        // id or record id.
                        TransferManagement.Instance.TransferItemExist(message.Item.item_id, message.Item.item_type);
                        Logger.I(TAG, "Items(id : {0}) exist...", message.Item.item_id);
                        break;
                    }
                case ProtocolTypeEnum.CONTENTS_CANCEL:
                    {
                        CancelItemMessage message = JsonSerializer.ReadToObject<CancelItemMessage>(data.MessageBody);
                        TransferManagement.Instance.TransferItemCanceled(message.Item.record_id);
                        Logger.I(TAG, "Items(id : {0}) canceled...", message.Item.record_id);
                        break;
                    }
                // CONTENT_ITEM is consumed with no action.
                case ProtocolTypeEnum.CONTENT_ITEM:
                    break;
                default:
                    Logger.I(TAG, "Can not decode GeneralPacket type is {0} message...", data.Protocol.ToString());
                    break;
            }
        }
        #region SendMessages
        /// <summary>
        /// Send sharing items to partner
        /// Make sure check the session connected status before send message
        /// </summary>
        /// <param name="message"></param>
        public void SendNorvoMexemsMessage(NorvoMexemsMessage message)
        {
            // The caller's message object is modified: its ContentItems is null after this call.
            message.ContentItems = null;
            SendMessage(message);
        }

        public void SendCancelItemMessage(String recordId,int shareType = 0)
        {
            SendMessage(new CancelItemMessage(recordId,shareType));
        }

        /// <summary>
        /// A client pipe is created on demand, and its presence goes out first; if creation fails
        /// the message is dropped without notice to the caller.
        /// </summary>
        private async void SendMessage(BaseMessage message)
        {
            if (Piper == null)
            {
                if (!await CreatePipe())
                    return;
            }
            Piper.SendMessage(message);
        }
        #endregion
    }
}
