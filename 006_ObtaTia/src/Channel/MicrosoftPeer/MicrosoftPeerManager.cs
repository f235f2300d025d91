/*
 * Wraps the static Windows Runtime PeerFinder in one shared instance that tracks whether discovery
 * is running. FindOthers and ConnectTo start discovery on demand. On any failure they stop it and
 * return null, so the next call starts afresh. Incoming requests are accepted in a handler
 * attached by Start and reported through ConnectedByUserEvent. That handler passes true as the
 * third MicrosoftPeerUserInfo argument, and outgoing connections pass false.
 */
using Shared.BaseClass;
using Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Networking.Proximity;
using Windows.Networking.Sockets;

namespace ObtaTia.Channel.MicrosoftPeer
{
    public class MicrosoftPeerManager
    {
        private const string TAG = "MicrosoftPeerManager";
        public delegate void ConnectedByUserHandler(MicrosoftPeerUserInfo user);
        public event ConnectedByUserHandler ConnectedByUserEvent;
        private static MicrosoftPeerManager _instance;
        private bool _peerManagerStarted = false;

        /// <summary>
        /// Created lazily on first read; the constructor is private, so this property is the only
        /// way to obtain the manager.
        /// </summary>
        public static MicrosoftPeerManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MicrosoftPeerManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Any caller can set the flag, but only this class reads it, and Start, Stop, FindOthers
        /// and ConnectTo all branch on it.
        /// </summary>
        public bool PeerManagerStarted
        {
            set { _peerManagerStarted = value; }
            private get { return _peerManagerStarted; }
        }

        private MicrosoftPeerManager()
        {
        }

        public void Start()
        {
            // If discovery is already running it is stopped first, so the next block always runs
            // and Start acts as a restart.
            if (PeerManagerStarted)
            {
                PeerFinder.Stop();
                PeerManagerStarted = false;
            }

            if (!PeerManagerStarted)
            {
                PeerFinder.ConnectionRequested -= PeerFinder_ConnectionRequested;
                PeerFinder.ConnectionRequested += PeerFinder_ConnectionRequested;
                PeerFinder.Role = PeerRole.Peer;
                // The device's friendly name is what nearby phones see for this one in their peer
                // lists.
                PeerFinder.DisplayName = DeviceInfos.Instance.DeviceInfo.FriendlyName;
                PeerFinder.Start();
                PeerManagerStarted = true;
            }
        }

        public async Task<IReadOnlyList<PeerInformation>> FindOthers()
        {
            if (!PeerManagerStarted)
            {
                Start();
            }

            try
            {
                IReadOnlyList<PeerInformation> peers = await PeerFinder.FindAllPeersAsync();
                return peers;
            }
            catch (Exception e)
            {
                // Stopping clears the flag, so the next call restarts discovery; callers must
                // handle the null result.
                Stop();
                Logger.E(TAG, "FindAllPeersAsync throws exception" + e.Message);
                return null;
            }
        }

        public async Task<MicrosoftPeerUserInfo> ConnectTo(PeerInformation info)
        {
            if (!PeerManagerStarted)
            {
                Start();
            }

            StreamSocket socket = null;

            try
            {
                socket = await PeerFinder.ConnectAsync(info);
            }
            catch (Exception e)
            {
                // As with FindOthers, a failed connect leaves discovery stopped and yields null
                // instead of throwing.
                Stop();
                Logger.E(TAG, "ConnectTo throws exception" + e.Message);
                return null;
            }

            // false marks a connection this side opened; the incoming-request handler passes true.
            MicrosoftPeerUserInfo peerUser = new MicrosoftPeerUserInfo(info, socket, false);
            return peerUser;
        }

        public void Stop()
        {
            if (PeerManagerStarted)
            {
                PeerFinder.Stop();
                PeerManagerStarted = false;
            }
        }

        /// <summary>
        /// Every incoming request is accepted by connecting back with the requester's
        /// PeerInformation. The event fires only when that connection succeeds. Failures are only
        /// logged, because an async void handler has no caller to report to.
        /// </summary>
        private async void PeerFinder_ConnectionRequested(object sender, ConnectionRequestedEventArgs args)
        {
            try
            {
                StreamSocket socket = await PeerFinder.ConnectAsync(args.PeerInformation);
                MicrosoftPeerUserInfo peerUser = new MicrosoftPeerUserInfo(args.PeerInformation, socket,true);
                if (ConnectedByUserEvent != null)
                {
                    ConnectedByUserEvent(peerUser);
                }
            }
            catch (Exception e)
            {
                Logger.E(TAG, "PeerFinder_ConnectionRequested throws exception" + e.Message);
            }
        }
    }
}
