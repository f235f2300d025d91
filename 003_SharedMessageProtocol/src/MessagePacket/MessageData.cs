/*
 * Pairs a protocol type with the raw message bytes; both are set once in the constructor, and the
 * body may be null.
 */
using Shared.MessageProtocol.JsonMessage.Utility;

namespace Shared.MessageProtocol.MessagePacket
{
    public sealed class MessageData
    {
        public MessageData(ProtocolTypeEnum protocol, byte[] messageBody)
        {
            this.Protocol = protocol;
            this.MessageBody = messageBody;
        }

        public ProtocolTypeEnum Protocol { get; private set; }
        public byte[] MessageBody { get; private set; }
    }
}
