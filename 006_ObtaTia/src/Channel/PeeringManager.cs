/*
 * Chooses how peers are found on the current network, then runs that discovery alongside a TCP
 * listener for incoming sessions. Start asks GetPeeringMessagerWorkMode for a mode based on the
 * active connection profile, builds the matching discoverer, starts it with the presence mode, and
 * binds the listener. Sockets the listener accepts are handed to UserManagement. Stop calls
 * UserManagement.IQuite, stops the discoverer and disposes the listener; Reset runs Stop and then
 * Start with the last presence mode. All of this state lives in one shared instance, created on
 * first access through Instance.
 */
using System;
using System.Collections.Generic;
using ObtaTia.Channel.Discoverer;
using ObtaTia.Managements;
using ObtaTia.Utilities;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.MessageProtocol.JsonMessage.Utility;
using Shared.MessageProtocol.MessagePacket;
using Shared.Utilities;
using Shared.Utilities.Network;
using Windows.Networking.Sockets;

namespace ObtaTia.Channel
{
    public class PeeringManager
    {
        private const string TAG = "PeeringManager";

        #region Members...

        /// <summary>
        /// SSIDs checked against the lower-cased profile name; a match selects cloud discovery.
        /// </summary>
        private List<string> _specialSSIDList;
        /// <summary>
        /// Filled only while the mode is being chosen, by decoding the profile name, and passed to
        /// APDiscoverer; set to null when decoding throws.
        /// </summary>
        private HotspotInfo _hotspotInfo;

        /// <summary>
        /// InitTCPListener creates a listener only when this is null, so Stop must dispose and
        /// clear it before a restart can bind a new one.
        /// </summary>
        private StreamSocketListener _listener;
        private IDiscoverer _discoverer;     
        internal IDiscoverer Discoverer
        {
            get { return _discoverer; }
        }

        private static PeeringManager _peeringManager;

        #endregion

        #region Properties...

        public DiscoveryModeEnum DiscoveryMode { get; private set; }
        public PresenceStatusModeEnum PresenceStatusMode { get; private set; }
        public PeeringManagerStatusEnum PeeringManagerStatus { get; private set; }

        /// <summary>
        /// Created on first access; later calls return the same object and the state it holds.
        /// </summary>
        public static PeeringManager Instance
        {
            get
            {
                if (_peeringManager == null)
                {
                    _peeringManager = new PeeringManager();
                }
                return _peeringManager;
            }
        }

        #endregion

        #region Constructor & Desctructor...

        private PeeringManager()
        {
            _specialSSIDList = new List<string>()
                {
                    "le-wifi",
                    "evritra",
                    "evritra-guest"
                };

            // Mode and discoverer stay unset until Start runs.
            PeeringManagerStatus = PeeringManagerStatusEnum.Stopped;
        }

        #endregion

        #region Public Methods...

        /// <summary>
        /// 开启点对点消息处理者
        /// </summary>
        /// <param name="rsType">呈现状态</param>
        public void Start(PresenceStatusModeEnum rsType)
        {
            // The mode is worked out again on every Start, so a Reset after a network change can
            // pick a different discoverer. With NoDiscovery, Start returns before touching status,
            // discoverer or listener.
            DiscoveryMode = GetPeeringMessagerWorkMode();
            Shared.Utilities.Logger.I(TAG, "Discovery mode : {0}", DiscoveryMode.ToString());
            if (DiscoveryMode == DiscoveryModeEnum.NoDiscovery)
            {
                return;
            }

            // ConnectedAP depends on _hotspotInfo, which GetPeeringMessagerWorkMode has just
            // filled; LocalAP and LAN both fall through to the LAN discoverer.
            switch (DiscoveryMode)
            {
                //云端发现模式
                case DiscoveryModeEnum.CloudDiscovery:
                    _discoverer = new CloudDiscoverer();
                    break;
                //AP发现模式
                case DiscoveryModeEnum.ConnectedAP:
                    _discoverer = new APDiscoverer(_hotspotInfo);
                    break;
                //其他都是默认LAN发现模式
                default:
                    _discoverer = new LANDiscoverer();
                    break;
            }

            try
            {
                // Stored so that Reset can restart with the same presence mode.
                PresenceStatusMode = rsType;
                if (_discoverer != null)
                {
                    _discoverer.Start(PresenceStatusMode);
                }

                //监听端口
                InitTCPListener();

                Logger.I(TAG, "{0} start...", TAG);
                // InitTCPListener is not awaited, so status becomes Working before the bind
                // completes; a bind failure later sets it back to Stopped from inside
                // InitTCPListener.
                PeeringManagerStatus = PeeringManagerStatusEnum.Working;
            }
            catch (Exception ex)
            {
                // Reached when the discoverer's Start throws; the listener is then never bound,
                // and the discoverer stays in the field for Stop to stop.
                Logger.W(TAG, "Got a exception : {0}...", ex.Message);
                PeeringManagerStatus = PeeringManagerStatusEnum.Stopped;
            }
        }

        /// <summary>
        /// 复位包括断掉会话，重新建立会话。
        /// </summary>
        public void Reset()
        {
            // Blocks re-entry while a reset is running. Stop sets Stopped and Start sets Working
            // or Stopped, so the Reset state lasts only for the length of this call.
            if (PeeringManagerStatus == PeeringManagerStatusEnum.Reset)
            {
                return;
            }

            Logger.I(TAG, "Peering manager reseting...");
            PeeringManagerStatus = PeeringManagerStatusEnum.Reset;

            Stop();

            Start(this.PresenceStatusMode);
        }

        /// <summary>
        /// 关闭点对点消息处理者
        /// </summary>
        public void Stop()
        {
            UserManagement.IQuite();

            // Each resource is cleared after release, so a second Stop is harmless and the next
            // Start builds fresh ones.
            if (_discoverer != null)
            {
                _discoverer.Stop();
                _discoverer = null;
            }

            if (_listener != null)
            {
                _listener.Dispose();
                _listener = null;
            }

            Logger.I(TAG, "{0} stop...", TAG);
            PeeringManagerStatus = PeeringManagerStatusEnum.Stopped;
        }

        #endregion

        #region Private Methods...

        /// <summary>
        /// 初始化TCP监听
        /// </summary>
        private async void InitTCPListener()
        {
            // If a listener already exists, nothing happens, so calling Start twice without Stop
            // keeps the first listener and its binding.
            if (_listener == null)
            {
                _listener = new StreamSocketListener();
                _listener.Control.QualityOfService = SocketQualityOfService.Normal;
                // The handler is wired before the bind, so every connection accepted after binding
                // reaches it.
                _listener.ConnectionReceived += _listener_ConnectionReceived;
                try
                {
                    await _listener.BindServiceNameAsync(Consts.TCP_MESSAGE_LISTEN_PORT);
                }
                catch (Exception ex)
                {
                    Logger.W(TAG, "Got a exception : {0}...", ex.Message);
                    PeeringManagerStatus = PeeringManagerStatusEnum.Stopped;
                }
            }
        }

        /// <summary>
        /// 接收Socket在线回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void _listener_ConnectionReceived(StreamSocketListener sender, StreamSocketListenerConnectionReceivedEventArgs args)
        {
            // Each accepted socket goes straight to UserManagement; nothing here keeps or disposes
            // it.
            UserManagement.ReceiveSession(args.Socket);
        }

        private void MessageSwitcher(MessageData data)
        {
            // Only USER_PRESENCE is acted on: the body is deserialized to a PresenceMessage and
            // passed to UserManagement.UserOnline. A body that deserializes to null is dropped,
            // and other protocols do nothing.
            switch (data.Protocol)
            {
                case ProtocolTypeEnum.USER_PRESENCE:
                    PresenceMessage presenceMessage =
                        JsonSerializer.ReadToObject<PresenceMessage>(data.MessageBody);

                    if (presenceMessage == null)
                    {
                        return;
                    }

                    UserManagement.UserOnline(presenceMessage);
                    break;
            }
        }

        /// <summary>
        /// 获取点对点消息者工作状态
        /// </summary>
        /// <returns></returns>
        private DiscoveryModeEnum GetPeeringMessagerWorkMode()
        {
            //判断当前网络环境是否支持点对点发现机制，如果支持则获取当前工作模式。
            if (App.AppViewModel.CurrentConnectionProfile == null)
            {
                // No active profile is the only case that yields NoDiscovery, which is what makes
                // Start return early.
                return DiscoveryModeEnum.NoDiscovery;
            }

            // 三具连接模式
            if (!App.AppViewModel.CurrentConnectionProfile.IsWlanConnectionProfile
                && App.AppViewModel.CurrentConnectionProfile.IsWwanConnectionProfile
                && App.AppViewModel.LocalHostInfo != null
                && App.AppViewModel.LocalHostInfo.DisplayName.Contains("192.168.137.1"))
            {
                // Reached only for a profile that is WWAN and not WLAN, with local host info
                // present and a display name containing that address text.
                return DiscoveryModeEnum.LocalAP;
            }

            Logger.I(TAG, "Current SSID : {0}", App.AppViewModel.CurrentConnectionProfile.ProfileName);
            // The profile name is lower-cased before the lookup, so a profile named LE-WiFi
            // matches le-wifi.
            if (_specialSSIDList.Contains(App.AppViewModel.CurrentConnectionProfile.ProfileName.ToLower()))
            {
                return DiscoveryModeEnum.CloudDiscovery;
            }

            bool isOurAnyType = SSIDHelper.IsOurAnyType(App.AppViewModel.CurrentConnectionProfile.ProfileName);
            if (isOurAnyType)
            {
                try
                {
                    _hotspotInfo = SSIDHelper.Decode(App.AppViewModel.CurrentConnectionProfile.ProfileName);
                }
                catch (Exception ex)
                {
                    // If decoding throws, the failure is reported and the mode falls back to LAN,
                    // with _hotspotInfo cleared so it holds no partly decoded value.
                    _hotspotInfo = null;
                    StatisticAnalysisHelper.Event_Report_SSIDHelper_Decode_Failed(
                        App.AppViewModel.CurrentConnectionProfile.ProfileName, ex);
                    return DiscoveryModeEnum.LAN;
                }

                if (_hotspotInfo != null)
                {
                    // Only these four hotspot work modes give ConnectedAP; any other decoded work
                    // mode, or a null decode result, drops to LAN below.
                    switch (_hotspotInfo.Workmode)
                    {
                        case WorkMode.WorkModeEnum.Hotspot11A:
                        case WorkMode.WorkModeEnum.Hotspot11B:
                        case WorkMode.WorkModeEnum.Hotspot11N_2_4:
                        case WorkMode.WorkModeEnum.Hotspot11N_5:
                            return DiscoveryModeEnum.ConnectedAP;
                    }
                }
            }

            return DiscoveryModeEnum.LAN;
        }

        #endregion
    }
}
