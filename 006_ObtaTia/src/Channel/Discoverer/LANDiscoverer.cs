/*
 * Discovers peers by local broadcast, handing both Start and Stop to UDPMessager.Instance, which
 * Start runs in LAN mode with the requested presence status.
 */
using Shared.BaseClass;
using ObtaTia.Channel.Messager;

namespace ObtaTia.Channel.Discoverer
{
    public class LANDiscoverer : IDiscoverer
    {
        public UDPMessager Broadcaster { get; private set; }

        /// <summary>
        /// 基于广播的节点发现驱动
        /// </summary>
        public LANDiscoverer()
        {
            if (this.Broadcaster == null)
            {
                this.Broadcaster = UDPMessager.Instance;
            }
        }

        public void Start(PresenceStatusModeEnum rsType)
        {
            this.Broadcaster.Start(DiscoveryModeEnum.LAN, rsType);
        }

        /// <summary>
        /// Stops the same messager instance taken in the constructor.
        /// </summary>
        public void Stop()
        {
            this.Broadcaster.Stop();
        }
    }
}
