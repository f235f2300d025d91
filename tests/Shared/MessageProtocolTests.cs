// The peer protocol of 003: framed packets over a socket, and how a message body is classified.
using System.Text;
using System.Threading.Tasks;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.MessageProtocol.JsonMessage.Utility;
using Shared.MessageProtocol.MessagePacket;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Xunit;

namespace SharedTests
{
    public class MessageProtocolTests
    {
        /// <summary>Writes the packets to a loopback socket and reads them back as the pipe does.</summary>
        private static async Task<MessageData[]> SendAndRead(string port, params byte[][] packets)
        {
            var listener = new StreamSocketListener();
            var received = new TaskCompletionSource<MessageData[]>();
            listener.ConnectionReceived += async (sender, args) =>
            {
                var data = new MessageData[packets.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    // Reads one after another from the same socket, so each call must consume
                    // exactly one framed packet or the later reads fall out of step.
                    data[i] = await MessageProcessor.ProcessMessage(args.Socket);
                }
                received.SetResult(data);
            };
            // Binding before ConnectAsync ensures the client has a listener to connect to.
            await listener.BindServiceNameAsync(port);
            var client = new StreamSocket();
            await client.ConnectAsync(new HostName("127.0.0.1"), port);
            var writer = new DataWriter(client.OutputStream);
            foreach (byte[] packet in packets)
            {
                writer.WriteBytes(packet);
            }
            // All packets leave in a single store, so they can arrive joined and only the framing
            // separates them.
            await writer.StoreAsync();
            // The ten-second limit turns a reader stuck waiting for more bytes into a failed test
            // instead of a hang.
            MessageData[] result = await received.Task.WaitAsync(System.TimeSpan.FromSeconds(10));
            client.Dispose();
            listener.Dispose();
            return result;
        }

        [Fact]
        public async Task FramedPacketsAreReadBackFromTheSocket()
        {
            string json = JsonSerializer.WriteFromObject(new CancelItemMessage("record-7", 2));
            MessageData[] data = await SendAndRead("55401", new HeartbeatPacket().GetBytes(), new GeneralPacket(json).GetBytes());

            Assert.Equal(ProtocolTypeEnum.HEART_BEATS, data[0].Protocol);
            Assert.Equal(ProtocolTypeEnum.CONTENTS_CANCEL, data[1].Protocol);
            // The body arrives as the UTF-8 bytes of the serialized JSON, unchanged.
            Assert.Equal(json, Encoding.UTF8.GetString(data[1].MessageBody));
            Assert.Equal("record-7", JsonSerializer.ReadToObject<CancelItemMessage>(data[1].MessageBody).Item.record_id);
        }

        [Fact]
        public async Task BadPacketsAreErrorsThatKeepTheStreamInStep()
        {
            var oversize = new GeneralPacket("{}");
            // Overstating the length field past the two-character body must make the third read an
            // ERROR.
            oversize.length = 4194305;
            byte[] header = new HeartbeatPacket().GetBytes();
            // Altering the first header byte makes BasePacket.Create return null rather than a
            // packet.
            header[0] = 9;
            // The unparsable body comes first, so the valid kickoff message after it shows that
            // the reader skipped the bad body's bytes and stayed aligned.
            MessageData[] data = await SendAndRead("55402", new GeneralPacket("not json").GetBytes(), new GeneralPacket("{\"msg_type\":\"message\",\"subject\":\"kickoff\"}").GetBytes(), oversize.GetBytes());

            Assert.Equal(ProtocolTypeEnum.ERROR, data[0].Protocol);
            Assert.Equal(ProtocolTypeEnum.USER_KICKED, data[1].Protocol);
            Assert.Equal(ProtocolTypeEnum.ERROR, data[2].Protocol);
            Assert.Null(BasePacket.Create(header));
        }

        /// <summary>
        /// The cases show an empty object classed as USER_PRESENCE, packet_type message winning
        /// over an unknown msg_type, and content_items with subject command giving NONE while
        /// content_item with the same subject gives CONTENT_ITEM.
        /// </summary>
        [Theory]
        [InlineData("{}", ProtocolTypeEnum.USER_PRESENCE)]
        [InlineData("{\"msg_type\":\"message\",\"subject\":\"item_exists\"}", ProtocolTypeEnum.CONTENTS_EXISTS)]
        [InlineData("{\"msg_type\":\"x\",\"packet_type\":\"message\",\"subject\":\"cancel_item\"}", ProtocolTypeEnum.CONTENTS_CANCEL)]
        [InlineData("{\"msg_type\":\"content_items\",\"subject\":\"notify\"}", ProtocolTypeEnum.CONTENT_ITEMS)]
        [InlineData("{\"msg_type\":\"content_items\",\"subject\":\"command\"}", ProtocolTypeEnum.NONE)]
        [InlineData("{\"msg_type\":\"content_item\",\"subject\":\"command\"}", ProtocolTypeEnum.CONTENT_ITEM)]
        public void MessageIsClassifiedByTypeAndSubject(string json, ProtocolTypeEnum expected)
        {
            Assert.Equal(expected, MessageFilter.GetJsonMessageType(JsonSerializer.ReadToObject<BaseMessage>(json)));
        }
    }
}
