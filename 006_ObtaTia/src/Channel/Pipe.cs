/*
 * Wraps one TCP StreamSocket to a peer as a message pipe whose liveness is checked by heartbeats.
 * A pipe is built either by connecting out to a host on the shared message port or from a socket
 * that was already accepted. Start then begins a read loop that repeats itself and a periodic
 * heartbeat timer, and marks the pipe Connected. Each message read is raised through
 * MessageRecieved, while outgoing messages are serialized to JSON, wrapped in a GeneralPacket and
 * written without waiting. Read or write errors, too many unanswered heartbeats, or Close move
 * PipeStatus to Disconnected.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Shared.BaseClass;
using Shared.MessageProtocol.MessagePacket;
using Shared.Utilities;
using Windows.Networking;
using Windows.Networking.Sockets;
using Shared.MessageProtocol.JsonMessage;
using Shared.MessageProtocol.JsonMessage.Utility;

namespace ObtaTia.Channel
{   
    /// <summary>
    /// 点对点消息处理者
    /// </summary>
    public class Pipe
    {
        private const string TAG = "Pipe";
        /// <summary>
        /// The pipe is marked Disconnected once the count of heartbeats sent since the last one
        /// received goes above this value.
        /// </summary>
        private const int SEND_HEARTBEAT_MAX = 3;

        public delegate void PipeStatusChangedHandler(PipeStatusEnum status);

        public delegate void MessageRecievedHandler(MessageData data);

        public event PipeStatusChangedHandler PipeStatusChanged;

        public event MessageRecievedHandler MessageRecieved;

        #region Properties...

        private string _remoteIP = string.Empty;
        private string _remotePort = string.Empty;
        private string _localPort = string.Empty;

        private PipeStatusEnum _pipeStatus = PipeStatusEnum.Disconnected;

        public PipeStatusEnum PipeStatus
        {
            get { return _pipeStatus; }
            // PipeStatusChanged is raised only on a real change, so several failure paths setting
            // Disconnected produce a single notification.
            private set
            {
                if (_pipeStatus == value)
                {
                    return;
                }
                _pipeStatus = value;

                if (PipeStatusChanged != null)
                {
                    PipeStatusChanged(_pipeStatus);
                }
            }
        }

        private StreamSocket _session;
        private Timer _heartBeatTimer;
        /// <summary>
        /// Reset to 0 by the read loop when a HEART_BEATS message arrives, and raised by one on
        /// each timer tick that sends.
        /// </summary>
        private int _sendHeartbeatCount;

        #endregion

        #region Constructors...

        /// <summary>
        /// Returns null instead of throwing when the connection fails, after disposing the socket;
        /// the caller must still call Start on any pipe returned.
        /// </summary>
        public static async Task<Pipe> CreatePipe(HostName userHost)
        {
            StreamSocket session = new StreamSocket();
            try
            {
                await session.ConnectAsync(userHost, Consts.TCP_MESSAGE_LISTEN_PORT);
                Pipe pipe = new Pipe(session);

                Logger.I(TAG, "Connected to user({0}:{1}) success from local({2}:{3})",
                    session.Information.RemoteHostName.CanonicalName,
                    session.Information.RemotePort,
                    session.Information.LocalAddress.CanonicalName,
                    session.Information.LocalPort);

                return pipe;
            }
            catch (Exception ex)
            {
                Logger.E(TAG, "Connect to {0} failed ex : {1}", userHost.CanonicalName, ex.Message);
                session.Dispose();
            }

            return null;
        }

        /// <summary>
        /// For sockets already accepted by a listener; there is no connect step here.
        /// </summary>
        public static Pipe CreatePipe(StreamSocket session)
        {
            Pipe pipe = new Pipe(session);

            return pipe;
        }

        private Pipe(StreamSocket session)
        {
            _session = session;
            _remoteIP = session.Information.RemoteAddress.CanonicalName;
            _remotePort = session.Information.RemotePort;
            _localPort = session.Information.LocalPort;
        }

        #endregion

        #region Public Methods...

        public void Start()
        {
            // 监听来自对方的消息
            ListenForIncomingMessage();
            // 循环发送心跳消息
            LoopSendHeartBeatMessage();

            // The heartbeat callback sends nothing while status is not Connected, so sending
            // starts only once this is set.
            PipeStatus = PipeStatusEnum.Connected;
        }

        public void Close()
        {
            try
            {
                if (_heartBeatTimer != null)
                {
                    // The timer is stopped before it is disposed, and the field is cleared so a
                    // callback already running sees null and returns.
                    _heartBeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    _heartBeatTimer.Dispose();
                    _heartBeatTimer = null;
                }
                if (_session != null)
                {
                    _session.Dispose();
                    _session = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even if disposal throws, so Close always ends in Disconnected.
                PipeStatus = PipeStatusEnum.Disconnected;
            }
        }

        #endregion

        #region Private Methods...

        /// <summary>
        /// Reads one message, then calls itself again; the loop ends only when a read throws.
        /// </summary>
        private async void ListenForIncomingMessage()
        {
            try
            {
                MessageData data = await MessageProcessor.ProcessMessage(_session);
                // Any incoming heartbeat clears the unanswered count, while other messages leave
                // it as it is.
                _sendHeartbeatCount = data.Protocol == ProtocolTypeEnum.HEART_BEATS ? 0 : _sendHeartbeatCount;

                if (MessageRecieved != null)
                {
                    MessageRecieved(data);
                }
            }
            catch (Exception ex)
            {
                SocketError.GetStatus(ex.HResult);
                // Any read failure marks the pipe Disconnected and ends the loop without reading
                // again.
                PipeStatus = PipeStatusEnum.Disconnected;
                return;
            }

            // 继续监听
            ListenForIncomingMessage();
        }

        private void LoopSendHeartBeatMessage()
        {
            // Runs once per pipe: a second call finds the timer already set and returns.
            if (_heartBeatTimer != null)
            {
                return;
            }

            _heartBeatTimer = new Timer(state =>
            {
                if (_heartBeatTimer == null)
                {
                    return;
                }

                if (PipeStatus != PipeStatusEnum.Connected)
                {
                    return;
                }

                SendPacket(new HeartbeatPacket());

                _sendHeartbeatCount++;
                // With a limit of 3 and no heartbeat coming back, ticks raise the count to 1, 2, 3
                // and 4, and the fourth tick marks the pipe Disconnected; after that, ticks send
                // nothing.
                if (_sendHeartbeatCount > SEND_HEARTBEAT_MAX)
                {
                    PipeStatus = PipeStatusEnum.Disconnected;
                }
            }, null, Timeout.Infinite, Timeout.Infinite);

            // The timer is created idle, then started with no delay and repeating every
            // TCP_HEARTBEAT_LOOPTIME milliseconds, so the first heartbeat goes out at once.
            _heartBeatTimer.Change(0, Consts.TCP_HEARTBEAT_LOOPTIME);
        }

        /// <summary>
        /// The write happens without waiting, so a failure reaches the caller only as a status
        /// change, not as an exception.
        /// </summary>
        public void SendMessage(BaseMessage message)
        {
            string messageString = JsonSerializer.WriteFromObject(message);

            GeneralPacket packet = new GeneralPacket(messageString);

            SendPacket(packet);
        }

        private void SendPacket(BasePacket packet)
        {
            // Dispatch checks the exact runtime type, so only GeneralPacket and HeartbeatPacket
            // are written; any other packet type, subclasses included, is dropped.
            if (packet.GetType() == typeof(GeneralPacket))
            {
                SendData((packet as GeneralPacket).GetBytes());
            }

            if (packet.GetType() == typeof(HeartbeatPacket))
            {
                SendData((packet as HeartbeatPacket).GetBytes());
            }
        }

        /// <summary>
        /// async void, so callers return before the write finishes; a failed write or flush marks
        /// the pipe Disconnected.
        /// </summary>
        private async void SendData(byte[] data)
        {
            try
            {
                await _session.OutputStream.WriteAsync(data.AsBuffer());
                await _session.OutputStream.FlushAsync();
            }
            catch (Exception)
            {
                PipeStatus = PipeStatusEnum.Disconnected;
            }
        }

        #endregion
    }
}
