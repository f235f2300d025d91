/*
 * Runs one shared UDP presence channel on a fixed port. It announces this device to others, learns
 * about peers from their announcements, and reacts to kick messages. Start records the discovery
 * and presence modes, binds the socket once, sends an online presence and arms a timer that
 * repeats the announcement every 5 seconds. Stop undoes these steps. Datagrams from other hosts
 * become UDPMessage objects, are queued, and are handled oldest first by ProcessMessage, while
 * isProcessing keeps a receive from starting a second drain loop.
 */
using ObtaTia.Channel.Messager;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.MessageProtocol.JsonMessage.Utility;
using Shared.Utilities;
using Shared.Utilities.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.UI.Core;
namespace ObtaTia.Channel.Messager
{
    public class UDPMessager
    {
        private const string TAG = "UDPMessager";
        public delegate void UDPMessageReceivedHandler(UDPMessage Package);
        public event UDPMessageReceivedHandler UDPMessageReceived;

        /// <summary>
        /// Set by Start. It chooses between sending to the given address (LAN) and sending to every
        /// known cloud peer, and it turns on the cloud-only peer bookkeeping in ProcessMessage.
        /// </summary>
        private DiscoveryModeEnum _DiscoveryMode;
        /// <summary>
        /// This device's own role. Outgoing presences carry it as status, and incoming presences
        /// with the same status are ignored.
        /// </summary>
        private PresenceStatusModeEnum _PresenceStatusMode = PresenceStatusModeEnum.NONE;
        /// <summary>
        /// Entries are taken from index 0, so messages are handled in arrival order.
        /// </summary>
        private List<UDPMessage> MessageQueue { get; set; }

        private bool isProcessing = false;
        private UDPMessager()
        {
            if (MessageQueue == null)
                MessageQueue = new List<UDPMessage>();
        }

        private const string UDP_BROADCAST_IP = "255.255.255.255";
        /// <summary>
        /// Serves both as the local port the socket binds and as the destination port of every
        /// send, so peers must listen on the same port.
        /// </summary>
        private const string UDP_BROADCAST_PORT = "55526";
        private const int UDP_BROADCAST_REQUIREMENT_LOOPTIME = 5000;
        private static UDPMessager _udpMessager;
        public static UDPMessager Instance
        {
            get { if (_udpMessager == null) _udpMessager = new UDPMessager(); return _udpMessager; }
        }

        /// <summary>
        /// The modes must be stored before the listener starts, because its first presence send
        /// reads them. The listener is async void, so Start returns before the bind finishes.
        /// </summary>
        public void Start(DiscoveryModeEnum discoveryMode, PresenceStatusModeEnum presenceStatusMode)
        {
            _DiscoveryMode = discoveryMode;
            _PresenceStatusMode = presenceStatusMode;

            InitDefaultUDPListener();
        }

        private DatagramSocket _broadcaster = null;
        private Timer _loopTimer = null;
        /// <summary>
        /// Discards unhandled messages, then stops and frees the timer. If a socket exists, it
        /// announces offline and disposes the socket. Nulling both fields lets a later Start create
        /// them again.
        /// </summary>
        public void Stop()
        {
            MessageQueue.Clear();

            if (_loopTimer != null)
            {
                _loopTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _loopTimer.Dispose();
                _loopTimer = null;
            }


            if (_broadcaster != null)
            {
                // Must run before the socket is disposed and nulled, since SendMessage calls
                // GetOutputStreamAsync on _broadcaster.
                SendOfflinePresence(false);
                _broadcaster.Dispose(); _broadcaster = null;
            }
        }

        /// <summary>
        /// Any failure, including a failed bind, is swallowed, and the announcement and timer setup
        /// are then skipped.
        /// </summary>
        private async void InitDefaultUDPListener()
        {
            try
            {
                if (_broadcaster == null)
                {
                    _broadcaster = new DatagramSocket();
                    _broadcaster.MessageReceived += _broadcaster_MessageReceived;
                    await _broadcaster.BindServiceNameAsync(UDP_BROADCAST_PORT);
                }
                // The first announcement passes needResponse true, while the later timed ones pass
                // false.
                SendOnlinePresence(true, UDP_BROADCAST_IP);

                LoopSendReqPresece();
            }
            catch (Exception)
            {
            }
        }

        private void _broadcaster_MessageReceived(DatagramSocket sender, DatagramSocketMessageReceivedEventArgs args)
        {
            try
            {
                // Drops datagrams whose sender name matches this host's, so this device's own
                // broadcasts arriving on the bound port are not handled.
                if (args.RemoteAddress.CanonicalName == Shared.Utilities.Network.NetworkInfo.GetLocalHostName().CanonicalName) return;

                using (var reader = args.GetDataReader())
                {
                    uint len = reader.UnconsumedBufferLength;
                    byte[] jsonByte = new byte[len];
                    reader.ReadBytes(jsonByte);
                    reader.DetachBuffer();
                    reader.Dispose();
                    MessageQueue.Add(new UDPMessage(jsonByte, args.RemoteAddress.CanonicalName));

                    // If a drain loop is already running, it picks up the new entry, so only the
                    // first receiver starts StartProcessQueue.
                    if (isProcessing) return;
                    isProcessing = true;
                    StartProcessQueue();
                }
            }
            catch (Exception e)
            {
                Logger.I(TAG, "Got a UDP received exception : {0}", e.Message);
            }
        }

        private void StartProcessQueue()
        {
            while (MessageQueue.Count > 0)
            {
                ProcessMessage();
            }
            isProcessing = false;
        }

        /// <summary>
        /// The message is removed before it is parsed, so a message that fails or returns early is
        /// not retried.
        /// </summary>
        private void ProcessMessage()
        {
            UDPMessage Message = MessageQueue[0];
            MessageQueue.Remove(Message);

            switch (Message.ProtocolType)
            {
                case ProtocolTypeEnum.USER_PRESENCE:
                    PresenceMessage OnlineMsg = JsonSerializer.ReadToObject<PresenceMessage>(Message.MessageBody);
                    if (OnlineMsg == null) return;
                    if (OnlineMsg.presence == true)
                    {
                        // receive online presences
                        // check the info
                        if (OnlineMsg.status != PresenceStatusModeEnum.SEND.ToString() && OnlineMsg.status != PresenceStatusModeEnum.RECEIVE.ToString())
                            return;

                        // Ignores peers in the same role; for example, a SEND device only handles
                        // RECEIVE presences.
                        if (OnlineMsg.status == _PresenceStatusMode.ToString())
                            return;

                        // In cloud mode, presences from windows peers are dropped. Other senders
                        // are added to the CloudDiscoverer peer table under the ip the message
                        // reports, only if that key is new.
                        if (this._DiscoveryMode == DiscoveryModeEnum.CloudDiscovery)
                        {
                            if (OnlineMsg.os_type == "windows") return;
                            if (!(PeeringManager.Instance.Discoverer as Channel.Discoverer.CloudDiscoverer).Peers.ContainsKey(OnlineMsg.ip))
                            {
                                (PeeringManager.Instance.Discoverer as Channel.Discoverer.CloudDiscoverer).Peers.Add(OnlineMsg.ip, OnlineMsg.from);
                            }
                        }

                        // The reported ip is replaced by the datagram's real source address before
                        // the user lookup and any reply.
                        OnlineMsg.ip = Message.From;
                        // The reply goes only to the sender, carries this device's role as status,
                        // and is built with the response flag false.
                        if (Managements.UserManagement.UserFound(OnlineMsg) && OnlineMsg.force_response)
                        {
                            PresenceMessage responseMsg = new PresenceMessage(PeeringManager.Instance.PresenceStatusMode, true, false);
                            responseMsg.status = this._PresenceStatusMode.ToString();
                            SendMessage(responseMsg, OnlineMsg.ip);
                        }
                    }
                    else
                    {
                        // receive offline
                        Managements.UserManagement.UserOffline(OnlineMsg.from);
                    }
                    break;
                case ProtocolTypeEnum.USER_KICKED:
                    KickoffMessage kickoffMessage = JsonSerializer.ReadToObject<KickoffMessage>(Message.MessageBody);
                    // A kick makes this device announce itself offline before calling IQuite.
                    SendOfflinePresence(false);
                    Managements.UserManagement.IQuite();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// The timer is created once in a stopped state and then armed. A second call reuses it and
        /// restarts its 5-second schedule instead of adding another timer.
        /// </summary>
        private void LoopSendReqPresece()
        {
            if (_loopTimer == null)
            {
                _loopTimer = new Timer((state) =>
                {
                    try
                    {
                        SendOnlinePresence(false, UDP_BROADCAST_IP);
                    }
                    catch (Exception e)
                    {
                        Logger.E(TAG, "LoopSendReqPresece's TimerCallback failed ex:{0}", e.Message);
                    }
                }
                , null, Timeout.Infinite, Timeout.Infinite);

            }
            _loopTimer.Change(UDP_BROADCAST_REQUIREMENT_LOOPTIME, UDP_BROADCAST_REQUIREMENT_LOOPTIME);
        }

        private void SendPresenceBroadcast(bool presence, bool needResponse, string remoteIP)
        {
            PresenceMessage message = new PresenceMessage(PeeringManager.Instance.PresenceStatusMode, presence, needResponse);

            if (message.ip.Equals("0.0.0.0"))
            {
                if (presence) Stop();
                Logger.I(TAG, "Can not send UDP message, because networking is disable...");
                return;
            }
            message.status = _PresenceStatusMode.ToString();
            switch (_DiscoveryMode)
            {
                case DiscoveryModeEnum.LAN:
                    SendMessage(message, remoteIP);
                    break;
                case DiscoveryModeEnum.CloudDiscovery:
                    // The same message object goes to every peer, with its to field changed per
                    // peer. This works because SendMessage serializes it before its first await.
                    foreach (var item in (PeeringManager.Instance.Discoverer as ObtaTia.Channel.Discoverer.CloudDiscoverer).Peers)
                    {
                        message.to = item.Value;
                        string[] ipList = null;
                        // A key may hold several addresses joined by '#'; for example, "A#B"
                        // yields two sends with the same to value.
                        if (item.Key.Contains("#"))
                        {
                            ipList = item.Key.Split('#');
                        }
                        else
                        {
                            ipList = new string[] { item.Key };
                        }
                        foreach (var ip in ipList)
                        {
                            if (ip == Shared.Utilities.Network.NetworkInfo.GetLocalHostName().CanonicalName) continue;
                            SendMessage(message, ip);
                        }
                    }
                    break;
            }

        }
        public void SendOnlinePresence(bool NeedResponse = false, string remoteIP = UDP_BROADCAST_IP)
        {
            SendPresenceBroadcast(true, NeedResponse, remoteIP);
        }

        public void SendOfflinePresence(bool NeedResponse = false)
        {
            SendPresenceBroadcast(false, NeedResponse, UDP_BROADCAST_IP);
        }

        /// <summary>
        /// Errors, including a null socket after Stop, are caught and only logged, and callers do
        /// not wait.
        /// </summary>
        public async void SendMessage(BaseMessage message, string IPAddress)
        {
            var jsonText = JsonSerializer.WriteFromObject(message);
            try
            {
                var outputStream = await _broadcaster.GetOutputStreamAsync(new Windows.Networking.HostName(IPAddress), UDP_BROADCAST_PORT);
                using (var stream = outputStream)
                {
                    using (var writer = new DataWriter(stream))
                    {
                        byte[] sendData = Encoding.UTF8.GetBytes(jsonText);
                        // The payload is written and flushed three times, so a receiver running
                        // this class queues and processes up to three copies.
                        for (int i = 0; i < 3; i++)
                        {
                            writer.WriteBytes(sendData);
                            await writer.StoreAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.I(TAG, "Send Broadcast to {0} : {1} err : {2}", IPAddress, UDP_BROADCAST_PORT, ex.Message);
            }
        }
    }

    /// <summary>
    /// Keeps the raw JSON for a later typed parse, along with the sender address and the protocol
    /// type read from the base fields.
    /// </summary>
    public class UDPMessage
    {
        public byte[] MessageBody { get; private set; }
        public ProtocolTypeEnum ProtocolType { get; private set; }
        public string From { get; private set; }

        public string MessageString;
        public UDPMessage(byte[] jsonBody, string from)
        {
            this.From = from;
            this.MessageBody = jsonBody;
            // Parsed only as BaseMessage to read the type. ProcessMessage parses MessageBody again
            // into the concrete class.
            var baseMsg = JsonSerializer.ReadToObject<BaseMessage>(jsonBody);
            this.ProtocolType = MessageFilter.GetJsonMessageType(baseMsg);
            MessageString = Encoding.UTF8.GetString(jsonBody, 0, jsonBody.Length);
        }
        public override string ToString()
        {
            return MessageString;
        }
    }

}
