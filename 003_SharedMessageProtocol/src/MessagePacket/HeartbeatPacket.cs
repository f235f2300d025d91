/*
 * A body-less packet of type TYPE_HEARTBEAT, which Create builds from a header.
 */
namespace Shared.MessageProtocol.MessagePacket
{
    public class HeartbeatPacket : BasePacket
    {
        public HeartbeatPacket()
            : base(BasePacket.TYPE_HEARTBEAT)
        {
        }
    }
}
