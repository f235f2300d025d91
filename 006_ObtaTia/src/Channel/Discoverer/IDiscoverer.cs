/*
 * Peer discovery contract: start in a presence mode, stop, and expose the UDP broadcaster.
 */
using Shared.BaseClass;
using ObtaTia.Channel.Messager;

namespace ObtaTia.Channel.Discoverer
{
    public interface IDiscoverer
    {
        UDPMessager Broadcaster { get; }

        void Start(PresenceStatusModeEnum rsType);

        void Stop();
    }
}
