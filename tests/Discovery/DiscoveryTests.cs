// Discovery and the control pipe between devices on this machine. Each device is the program loaded anew in its own
// AssemblyLoadContext after its WINRT_* settings are set (one process is one device in the stand-in), started by its
// generated Main and driven through its own classes; a tap is the command the page binds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace ObtaTia.DiscoveryTests
{
    /// <summary>A device on a network of devices on this machine (the shared TestDevice), under a nickname.</summary>
    internal sealed class PeerDevice : SharedTests.TestDevice
    {
        public readonly string Ip;

        public PeerDevice(string ip, string nickName, string ssid = "HomeWiFi", string broadcast = "", string hosts = "", bool cellular = false, string root = null) : base("peer", root)
        {
            Ip = ip;
            Start(new Dictionary<string, string> { ["WINRT_IP"] = ip, ["WINRT_SSID"] = ssid, ["WINRT_BROADCAST"] = broadcast, ["WINRT_HOSTS"] = hosts, ["WINRT_CELLULAR"] = cellular ? "1" : "" });
            Static("Shared.BaseClass.AppSettings").GetProperty("UserNickName").SetValue(null, nickName);
        }

        public Type Static(string name) => Type(name);
        public dynamic Peering => Type("ObtaTia.Channel.PeeringManager").GetProperty("Instance").GetValue(null);

        /// <summary>The users this device's UserManagement lists, read on its UI thread.</summary>
        public List<dynamic> Users => Ui(() => ((IEnumerable<object>)Type("ObtaTia.Managements.UserManagement").GetProperty("UserList").GetValue(null)).Cast<dynamic>().ToList());

        public dynamic User(string nickName) => Users.FirstOrDefault(u => u.NickName == nickName);

        /// <summary>The user taps Receive on the hub.</summary>
        public void GoToReceivePage() => GoTo("ReceivePage", () => PageViewModel("MainPageViewModel").OnReceiveCommand.Execute(null));

        /// <summary>The navigation that "next" on the chosen files makes.</summary>
        public void GoToSendToPage() => GoTo("SendToPage", () => Frame.NavigateAsync(Type("ObtaTia.Pages.SendToPage")));

        private void GoTo(string page, Action navigate)
        {
            Ui(navigate);
            Assert.True(Until(() => Ui(() => Frame.Content.GetType().Name == page)));
        }

        /// <summary>The user taps a user of the send page's grid (the element's DataContext is the user).</summary>
        public void TapUser(dynamic user) => Ui(() => { PageViewModel("SendToPageViewModel").UserGridItemCommand.Execute(Element(user)); });

        /// <summary>The nicknames the send page shows.</summary>
        public List<string> Shown => Ui(() => ((IEnumerable<object>)PageViewModel("SendToPageViewModel").Users).Select(u => (string)((dynamic)u).NickName).ToList());

        public override void Dispose()
        {
            try { Ui(() => { Peering.Stop(); }); } catch (Exception) { }
            base.Dispose();
        }
    }

    public class LanDiscoveryTests
    {
        [Fact]
        public void ASenderListsTheReceiverNotAnotherSenderAndDropsItWhenItGoesBackToTheHub()
        {
            const string all = "127.0.0.61,127.0.0.62,127.0.0.63";
            using (var receiver = new PeerDevice("127.0.0.61", "Rita", broadcast: all))
            using (var sender = new PeerDevice("127.0.0.62", "Sam", broadcast: all))
            using (var other = new PeerDevice("127.0.0.63", "Sue", broadcast: all))
            {
                receiver.GoToReceivePage();
                sender.GoToSendToPage();
                other.GoToSendToPage();

                // The network check starts each page's mode; presence goes both ways, the same mode is left out.
                Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rita") && other.Shown.Contains("Rita")), string.Join(",", sender.Shown));
                Assert.True(PeerDevice.Until(() => receiver.User("Sam") != null && receiver.User("Sue") != null));
                Assert.Equal("127.0.0.61", (string)sender.User("Rita").UserHostName.CanonicalName);
                Assert.Equal("LAN", receiver.Ui(() => (string)receiver.Peering.DiscoveryMode.ToString()));
                Assert.Null(sender.User("Sue"));
                Assert.Equal(new[] { "Rita" }, sender.Shown);

                // Reset on the receiver: it goes offline and comes back; Rescan on the sender finds it again.
                var first = sender.User("Rita");
                receiver.Ui(() => { receiver.Peering.Reset(); });
                Assert.True(PeerDevice.Until(() => { var u = sender.User("Rita"); return u != null && !ReferenceEquals(u, first); }));
                var second = sender.User("Rita");
                sender.Ui(() => { sender.PageViewModel("SendToPageViewModel").RescanCommand.Execute(null); });
                Assert.True(PeerDevice.Until(() => { var u = sender.User("Rita"); return u != null && !ReferenceEquals(u, second) && sender.Shown.Contains("Rita"); }));

                // Back to the hub: the receiver says it is offline and the senders drop it.
                receiver.Ui(() => { receiver.Frame.GoBack(); });
                Assert.True(PeerDevice.Until(() => sender.User("Rita") == null && !sender.Shown.Contains("Rita") && other.User("Rita") == null));
            }
        }

        [Fact]
        public void AFailedSendLeavesThePresenceSocketListening()
        {
            using (var receiver = new PeerDevice("127.0.0.64", "Ria", broadcast: "127.0.0.65"))
            using (var peer = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.65"), 55526)))
            {
                receiver.GoToReceivePage();
                peer.Client.ReceiveTimeout = 10000;
                var from = new IPEndPoint(IPAddress.Any, 0);
                Assert.Contains("\"status\":\"RECEIVE\"", Encoding.UTF8.GetString(peer.Receive(ref from)));

                // A send to an address the socket may not reach fails; a sender's presence is still heard.
                receiver.Ui(() => { ((dynamic)receiver.Type("ObtaTia.Channel.Messager.UDPMessager").GetProperty("Instance").GetValue(null)).SendMessage(receiver.New("Shared.MessageProtocol.JsonMessage.PresenceMessage"), "127.255.255.255"); });
                var presence = "{\"msg_type\":\"user_presence\",\"from\":\"WP.sol\",\"nickname\":\"Sol\",\"presence\":true,\"status\":\"SEND\",\"ip\":\"127.0.0.65\",\"port\":\"2999\",\"os_type\":\"wp\",\"user_icon\":1}";
                peer.Send(Encoding.UTF8.GetBytes(presence), new IPEndPoint(IPAddress.Parse("127.0.0.64"), 55526));
                Assert.True(PeerDevice.Until(() => receiver.User("Sol") != null));
            }
        }

        [Fact]
        public void ADeviceWhoseAddressIsZeroClosesItsPresenceSocketOnce()
        {
            // Its Wi-Fi address reads 0.0.0.0 (networking gone); its sockets are at 127.0.0.66.
            using (var device = new PeerDevice("0.0.0.0", "Zed", hosts: "0.0.0.0=127.0.0.66"))
            {
                device.GoToReceivePage();
                Assert.True(PeerDevice.Until(() => device.Ui(() => device.Peering.PeeringManagerStatus.ToString()) == "Working"));
                Assert.True(PeerDevice.Until(() => { try { new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.66"), 55526)).Dispose(); return true; } catch (SocketException) { return false; } }));
            }
        }
    }

    public class ControlPipeTests
    {
        [Fact]
        public void TappedUsersGetAFramedPipeHeartbeatsHoldItASilentPeerIsDroppedAndAKickOffEndsTheSession()
        {
            const string all = "127.0.0.71,127.0.0.72,127.0.0.73";
            using (var receiver = new PeerDevice("127.0.0.71", "Rob", broadcast: all))
            using (var sender = new PeerDevice("127.0.0.72", "Sara", broadcast: all))
            using (var silentUdp = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.73"), 55526)))
            {
                var silentListener = new TcpListener(IPAddress.Parse("127.0.0.73"), 55283);
                silentListener.Start();
                try
                {
                    receiver.GoToReceivePage();
                    sender.GoToSendToPage();
                    Assert.True(PeerDevice.Until(() => receiver.User("Sara") != null));
                    var presence = "{\"msg_type\":\"user_presence\",\"from\":\"WP.silent\",\"nickname\":\"Quiet\",\"presence\":true,\"status\":\"RECEIVE\",\"ip\":\"127.0.0.73\",\"port\":\"2999\",\"os_type\":\"wp\",\"user_icon\":1}";
                    silentUdp.Send(Encoding.UTF8.GetBytes(presence), new IPEndPoint(IPAddress.Parse("127.0.0.72"), 55526));
                    Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Rob") && sender.Shown.Contains("Quiet")), string.Join(",", sender.Shown));

                    var rob = sender.User("Rob");
                    sender.TapUser(rob);
                    sender.TapUser(sender.User("Quiet"));

                    // The silent peer gets the framed presence (version 1, type 1, little-endian length, JSON) and a heartbeat (type 0).
                    Assert.True(silentListener.Server.Poll(10_000_000, SelectMode.SelectRead));
                    using (var silent = silentListener.AcceptTcpClient())
                    {
                        silent.ReceiveTimeout = 10000;
                        var stream = silent.GetStream();
                        var types = new HashSet<int>();
                        string json = null;
                        while (types.Count < 2)
                        {
                            var header = new byte[6];
                            stream.ReadExactly(header);
                            Assert.Equal(1, header[0]);
                            types.Add(header[1]);
                            var body = new byte[BitConverter.ToInt32(header, 2)];
                            stream.ReadExactly(body);
                            if (header[1] == 1) json = Encoding.UTF8.GetString(body);
                        }
                        Assert.Contains("\"user_presence\"", json);
                        Assert.Contains("\"force_response\":true", json);

                        // Both sides of the real pipe are online; after more than three heartbeat periods the silent peer is
                        // dropped and the pipe with heartbeats still holds.
                        Assert.True(PeerDevice.Until(() => rob.Status.ToString() == "Online" && receiver.User("Sara")?.Status.ToString() == "Online"));
                        var sara = receiver.User("Sara");
                        Assert.True(PeerDevice.Until(() => sender.User("Quiet") == null, 50));
                        Assert.True(PeerDevice.Until(() => !sender.Shown.Contains("Quiet")));
                        Assert.Equal("Connected", (string)rob.Piper.PipeStatus.ToString());
                        Assert.Equal("Connected", (string)sara.Piper.PipeStatus.ToString());
                        Assert.Same(rob, sender.User("Rob"));

                        // A kick-off ends the session: the kicked device quits its users and closes their pipes, and the peer's pipe closes.
                        var kickoff = "{\"msg_type\":\"message\",\"subject\":\"kickoff\",\"from\":\"WP.silent\"}";
                        silentUdp.Send(Encoding.UTF8.GetBytes(kickoff), new IPEndPoint(IPAddress.Parse("127.0.0.72"), 55526));
                        Assert.True(PeerDevice.Until(() => rob.Piper == null && sara.Piper == null));
                    }
                }
                finally
                {
                    silentListener.Stop();
                }
            }
        }
    }

    public class PipePortTests
    {
        [Fact]
        public void WhenThePipePortIsTakenPeeringEndsStoppedAndTheDeviceGoesOn()
        {
            var taken = new TcpListener(IPAddress.Parse("127.0.0.74"), 55283);
            taken.Start();
            try
            {
                using (var device = new PeerDevice("127.0.0.74", "Tak"))
                {
                    device.GoToReceivePage();
                    Assert.True(PeerDevice.Until(() => device.Ui(() => device.Peering.DiscoveryMode.ToString() == "LAN" && device.Peering.PeeringManagerStatus.ToString() == "Stopped")));
                }
            }
            finally
            {
                taken.Stop();
            }
        }
    }

    public class HotspotDiscoveryTests
    {
        [Fact]
        public void ADeviceOnAPeersHotspotConnectsToItsGatewayAndBothListEachOther()
        {
            // The host is a phone on cellular sharing its own hotspot (its address 192.168.137.1, here at 127.0.0.82).
            // The guest's Wi-Fi name: "NM" + mode 3 (11n 2.4 GHz) + icon 1 + C0A889 (192.168.137) + the user name; the gateway .1 is the host.
            const string gateway = "192.168.137.1=127.0.0.82";
            using (var host = new PeerDevice("192.168.137.1", "Bea", ssid: "Operator", hosts: gateway, cellular: true))
            using (var guest = new PeerDevice("127.0.0.81", "Gil", ssid: "NM31C0A889Bea", hosts: gateway))
            {
                host.GoToSendToPage();
                Assert.True(PeerDevice.Until(() => host.Ui(() => host.Peering.PeeringManagerStatus.ToString()) == "Working"));
                Assert.Equal("LocalAP", host.Ui(() => (string)host.Peering.DiscoveryMode.ToString()));
                Assert.Equal("Visible", host.Ui(() => (string)((dynamic)host.Type("ObtaTia.App").GetProperty("AppViewModel").GetValue(null)).LocalAPTipVisibility.ToString()));
                guest.GoToReceivePage();

                Assert.True(PeerDevice.Until(() => guest.User("Bea")?.Status.ToString() == "Online"));
                Assert.Equal("ConnectedAP", guest.Ui(() => (string)guest.Peering.DiscoveryMode.ToString()));
                Assert.Equal("192.168.137.1", (string)guest.User("Bea").UserHostName.CanonicalName);
                Assert.True(PeerDevice.Until(() => host.Shown.Contains("Gil")));
            }
        }
    }

    public class CloudDiscoveryTests
    {
        [Fact]
        public void OnARelayNetworkDevicesRegisterFindEachOtherThroughTheRelayAndUnregisterOnStop()
        {
            var port = 18000 + Environment.ProcessId % 1000;
            using (var relay = PeerDevice.StartServer(port))
            {
                try
                {
                    var hosts = "relay.example=127.0.0.1:" + port;
                    using (var http = new System.Net.Http.HttpClient())
                    using (var receiver = new PeerDevice("127.0.0.91", "Cleo", ssid: "Evritra", hosts: hosts))
                    using (var sender = new PeerDevice("127.0.0.92", "Carl", ssid: "Evritra", hosts: hosts))
                    {
                        Func<string> others = () => http.GetStringAsync($"http://127.0.0.1:{port}/relayserver/unregister?device_id=probe&net_id=evritra").Result;
                        Assert.True(PeerDevice.Until(() => { try { others(); return true; } catch (Exception) { return false; } }));
                        receiver.GoToReceivePage();
                        sender.GoToSendToPage();

                        // No broadcast reaches anyone here: the relay's peer list is where presence goes.
                        Assert.True(PeerDevice.Until(() => sender.Shown.Contains("Cleo") && receiver.User("Carl") != null, 30));
                        Assert.Equal("CloudDiscovery", sender.Ui(() => (string)sender.Peering.DiscoveryMode.ToString()));
                        Assert.Contains("127.0.0.91", others());

                        receiver.Ui(() => { receiver.Frame.GoBack(); });
                        Assert.True(PeerDevice.Until(() => !others().Contains("127.0.0.91")));
                        Assert.Contains("127.0.0.92", others());
                    }
                }
                finally
                {
                    relay.Kill(true);
                    relay.WaitForExit(5000);
                }
            }
        }
    }
}
