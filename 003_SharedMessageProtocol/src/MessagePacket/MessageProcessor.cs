/*
 * Reads one framed message from a socket and classifies it. The async ProcessMessage reads a
 * fixed-size header, then returns heartbeats directly or reads a body whose length the header
 * gives. The byte-array overload parses that body as JSON and picks the type through
 * MessageFilter. Failures at each step are reported as ERROR with a null body.
 */
using System;
using System.Threading.Tasks;
using Windows.Networking.Sockets;
using Shared.Utilities;
using Shared.MessageProtocol.JsonMessage.Utility;
using Shared.MessageProtocol.JsonMessage;
using Shared.BaseClass;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Shared.MessageProtocol.MessagePacket
{
    public class MessageProcessor
    {
        const string TAG = "MessageProcessor";

        public static async Task<MessageData> ProcessMessage(StreamSocket session)
        {
            byte[] packetBuffer = await ReadData(session, BasePacket.HEADER_LENGTH);
            BasePacket packet = BasePacket.Create(packetBuffer);
            if (packet == null)
            {
                Logger.E(TAG, "Packet is null...");
                return new MessageData(ProtocolTypeEnum.ERROR, null);
            }

            // A heartbeat has no body, so nothing more is read from the stream.
            if (packet.type == BasePacket.TYPE_HEARTBEAT)
            {
                return new MessageData(ProtocolTypeEnum.HEART_BEATS, null);
            }
            else if (packet.type == BasePacket.TYPE_GENERAL)
            {
                GeneralPacket gp = (GeneralPacket)packet;
                // The length is checked before reading, so a header cannot make ReadData allocate
                // more than MAX_LENGTH bytes.
                if (gp.length > BasePacket.MAX_LENGTH)
                {
                    Logger.E(TAG, "Data lenth[{0}] > buffer length[{1}]", gp.length, BasePacket.MAX_LENGTH);
                    return new MessageData(ProtocolTypeEnum.ERROR, null);
                }

                byte[] messageBodyBuffer = await ReadData(session, (uint)gp.length);
                // A short read, for example 6 of 10 bytes arriving before the stream ends, yields
                // ERROR instead of a retry.
                if (messageBodyBuffer.Length != (uint)gp.length)
                {
                    Logger.E(TAG, "GeneralPacket message body length wrong...");
                    return new MessageData(ProtocolTypeEnum.ERROR, null);
                }
                gp.SetBody(messageBodyBuffer);
                return ProcessMessage(messageBodyBuffer);
            }

            Logger.I(TAG, "I have no idea about what I had recieved...");
            // Any other packet type gives NONE without reading further.
            return new MessageData(ProtocolTypeEnum.NONE, null);
        }

        public static MessageData ProcessMessage(byte[] body)
        {
            BaseMessage baseMessage = JsonSerializer.ReadToObject<BaseMessage>(body);
            // An unparseable body still comes back attached to the ERROR result.
            return new MessageData(baseMessage == null ? ProtocolTypeEnum.ERROR : MessageFilter.GetJsonMessageType(baseMessage), body);
        }

        static async Task<byte[]> ReadData(StreamSocket session, uint length)
        {
            var buffer = new byte[length].AsBuffer();
            // A single ReadAsync may return fewer bytes than requested; ToArray keeps only those
            // actually read.
            IBuffer result = await session.InputStream.ReadAsync(buffer, length, InputStreamOptions.None);
            return result.ToArray();
        }
    }
}
