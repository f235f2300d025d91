// Stand-in for Windows.Networking (HostName, sockets, connectivity, proximity) over System.Net.Sockets, bound to WINRT_IP.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using NetSocketError = System.Net.Sockets.SocketError;

namespace Windows.Networking
{
    public enum HostNameType { DomainName, Ipv4, Ipv6, Bluetooth }

    public sealed class HostName
    {
        public HostName(string hostName)
        {
            RawName = hostName;
            if (IPAddress.TryParse(hostName, out var a))
            {
                Type = a.AddressFamily == AddressFamily.InterNetworkV6 ? HostNameType.Ipv6 : HostNameType.Ipv4;
                CanonicalName = a.ToString();
            }
            else CanonicalName = hostName.ToLowerInvariant();
        }
        public string RawName { get; }
        public string CanonicalName { get; }
        public string DisplayName => RawName;
        public HostNameType Type { get; }
    }

    // The device's address (WINRT_IP), the host map (WINRT_HOSTS) and the guard that keeps all traffic in 127.0.0.0/8.
    internal static class Net
    {
        internal static readonly IPAddress Ip = IPAddress.Parse(Env.Get("WINRT_IP", "127.0.0.1"));
        // The address sockets bind to: WINRT_IP, or the one WINRT_HOSTS maps it to.
        internal static IPAddress Local => Resolve(Ip.ToString(), 0)?.Address ?? Ip;
        internal static readonly string[] Broadcast = Env.List("WINRT_BROADCAST");
        static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static Net()
        {
            foreach (var x in Env.List("WINRT_HOSTS").Select(x => x.Split('=', 2)).Where(x => x.Length == 2)) Hosts[x[0].Trim()] = x[1].Trim();
        }

        internal static IPEndPoint Resolve(string host, int port)
        {
            if (Hosts.TryGetValue(host, out var m))
            {
                var i = m.LastIndexOf(':');
                if (i > 0) { port = int.Parse(m.Substring(i + 1)); m = m.Substring(0, i); }
                host = m;
            }
            if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase)) host = "127.0.0.1";
            return IPAddress.TryParse(host, out var a) && a.AddressFamily == AddressFamily.InterNetwork && IPAddress.IsLoopback(a) ? new IPEndPoint(a, port) : null;
        }

        internal static Socket Tcp(int port)
        {
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (OperatingSystem.IsLinux()) s.SetRawSocketOption(1, 2, BitConverter.GetBytes(1)); // SO_REUSEADDR alone: rebind over TIME_WAIT
            s.Bind(new IPEndPoint(Local, port));
            return s;
        }

        internal static Socket Listen(int port) { var s = Tcp(port); s.Listen(); return s; }

        internal static async Task<Socket> Connect(string host, int port, CancellationToken ct = default)
        {
            var ep = Resolve(host, port) ?? throw new SocketException((int)NetSocketError.HostUnreachable);
            var s = Tcp(0);
            try { await s.ConnectAsync(ep, ct); return s; }
            catch { s.Dispose(); throw; }
        }
    }
}

namespace Windows.Networking.Sockets
{
    public enum SocketQualityOfService { Normal, LowLatency }
    public enum SocketErrorStatus { Unknown }

    public static class SocketError
    {
        /// <summary>
        /// Always gives Unknown here, whatever the HRESULT, and the enum above has only that one
        /// member; Windows maps known socket errors to specific SocketErrorStatus values such as
        /// ConnectionTimedOut.
        /// </summary>
        public static SocketErrorStatus GetStatus(int hresult) => SocketErrorStatus.Unknown;
    }

    public sealed class StreamSocketInformation
    {
        public HostName LocalAddress { get; internal set; }
        public string LocalPort { get; internal set; }
        public HostName RemoteAddress { get; internal set; }
        public HostName RemoteHostName { get; internal set; }
        public string RemotePort { get; internal set; }
    }

    public sealed class StreamSocket : IDisposable
    {
        Socket s;
        NetStream ns;
        public StreamSocket() { }
        internal StreamSocket(Socket socket, HostName remote) { Attach(socket, remote); }

        void Attach(Socket socket, HostName remote)
        {
            s = socket;
            ns = new NetStream(new NetworkStream(socket, false));
            IPEndPoint l = (IPEndPoint)socket.LocalEndPoint, r = (IPEndPoint)socket.RemoteEndPoint;
            remote ??= new HostName(r.Address.ToString());
            Information = new StreamSocketInformation
            {
                LocalAddress = new HostName(l.Address.ToString()), LocalPort = l.Port.ToString(),
                RemoteAddress = remote, RemoteHostName = remote, RemotePort = r.Port.ToString()
            };
        }

        public StreamSocketInformation Information { get; private set; } = new StreamSocketInformation();
        public IInputStream InputStream => ns;
        public IOutputStream OutputStream => ns;

        /// <summary>
        /// The service name must be a port number here, since int.Parse throws FormatException on a
        /// name such as "http"; Windows also accepts service names.
        /// </summary>
        public async Task ConnectAsync(HostName remoteHostName, string remoteServiceName) =>
            Attach(await Net.Connect(remoteHostName.CanonicalName, int.Parse(remoteServiceName)), remoteHostName);

        public void Dispose()
        {
            try { s?.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            s?.Dispose();
        }
    }

    public sealed class StreamSocketListenerControl
    {
        /// <summary>
        /// Stored but never read here, so it has no effect on the socket, unlike Windows, where
        /// LowLatency changes how the socket's traffic is prioritized.
        /// </summary>
        public SocketQualityOfService QualityOfService { get; set; }
    }

    public sealed class StreamSocketListenerConnectionReceivedEventArgs
    {
        internal StreamSocketListenerConnectionReceivedEventArgs(StreamSocket s) { Socket = s; }
        public StreamSocket Socket { get; }
    }

    public sealed class StreamSocketListener : IDisposable
    {
        Socket s;
        public StreamSocketListenerControl Control { get; } = new StreamSocketListenerControl();
        public event TypedEventHandler<StreamSocketListener, StreamSocketListenerConnectionReceivedEventArgs> ConnectionReceived;

        /// <summary>
        /// An empty service name throws FormatException from int.Parse here, while Windows binds to
        /// a port the system picks.
        /// </summary>
        public Task BindServiceNameAsync(string localServiceName) => Task.Run(() => { s = Net.Listen(int.Parse(localServiceName)); Loop(s); });

        async void Loop(Socket l)
        {
            while (true)
            {
                Socket c;
                try { c = await l.AcceptAsync(); } catch (Exception) { return; }
                _ = Task.Run(() => ConnectionReceived?.Invoke(this, new StreamSocketListenerConnectionReceivedEventArgs(new StreamSocket(c, null))));
            }
        }

        public void Dispose() => s?.Dispose();
    }

    public sealed class DatagramSocketMessageReceivedEventArgs
    {
        readonly byte[] d;
        internal DatagramSocketMessageReceivedEventArgs(IPEndPoint from, byte[] data) { RemoteAddress = new HostName(from.Address.ToString()); RemotePort = from.Port.ToString(); d = data; }
        public HostName RemoteAddress { get; }
        public string RemotePort { get; }
        public DataReader GetDataReader() => new DataReader(d);
    }

    // A datagram to 255.255.255.255 goes to each address of WINRT_BROADCAST; one to an address outside 127.0.0.0/8 is dropped.
    public sealed class DatagramSocket : IDisposable
    {
        Socket s;
        public event TypedEventHandler<DatagramSocket, DatagramSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// As with StreamSocketListener, an empty service name throws FormatException here rather
        /// than letting the system choose a port as Windows does.
        /// </summary>
        public Task BindServiceNameAsync(string localServiceName) => Task.Run(() => Bind(int.Parse(localServiceName)));

        void Bind(int port)
        {
            s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            s.Bind(new IPEndPoint(Net.Local, port));
            Loop(s);
        }

        async void Loop(Socket u)
        {
            var b = new byte[65536];
            while (true)
            {
                SocketReceiveFromResult r;
                try { r = await u.ReceiveFromAsync(b.AsMemory(), SocketFlags.None, new IPEndPoint(IPAddress.Any, 0)); } catch (ObjectDisposedException) { return; } catch (SocketException) { if (s != u) return; continue; }
                try { MessageReceived?.Invoke(this, new DatagramSocketMessageReceivedEventArgs((IPEndPoint)r.RemoteEndPoint, b.AsSpan(0, r.ReceivedBytes).ToArray())); } catch (Exception) { }
            }
        }

        public Task<IOutputStream> GetOutputStreamAsync(HostName remoteHostName, string remoteServiceName)
        {
            if (s == null) Bind(0);
            int port = int.Parse(remoteServiceName);
            var to = (remoteHostName.CanonicalName == "255.255.255.255" ? Net.Broadcast : new[] { remoteHostName.CanonicalName })
                .Select(h => Net.Resolve(h, port)).Where(e => e != null).ToArray();
            return Task.FromResult<IOutputStream>(new Out(s, to));
        }

        sealed class Out : IOutputStream
        {
            readonly Socket s;
            readonly IPEndPoint[] to;
            internal Out(Socket s, IPEndPoint[] to) { this.s = s; this.to = to; }
            public async Task<uint> WriteAsync(IBuffer buffer)
            {
                var a = buffer.ToArray();
                foreach (var e in to) await s.SendToAsync(a.AsMemory(), SocketFlags.None, e);
                return buffer.Length;
            }
            public Task<bool> FlushAsync() => Task.FromResult(true);
            public void Dispose() { }
        }

        public void Dispose() { var u = s; s = null; u?.Dispose(); }
    }
}

namespace Windows.Networking.Connectivity
{
    public delegate void NetworkStatusChangedEventHandler(object sender);

    public sealed class ConnectionProfile
    {
        internal ConnectionProfile(string name, bool cellular) { ProfileName = name; IsWwanConnectionProfile = cellular; }
        public string ProfileName { get; }
        public bool IsWlanConnectionProfile => !IsWwanConnectionProfile;
        public bool IsWwanConnectionProfile { get; }
    }

    // One profile named WINRT_SSID with the address WINRT_IP, Wi-Fi or with WINRT_CELLULAR=1 cellular; none when WINRT_SSID is empty.
    public static class NetworkInformation
    {
        static readonly string Ssid = Env.Get("WINRT_SSID");
        static readonly bool Cellular = Env.Get("WINRT_CELLULAR") == "1";
        /// <summary>
        /// Nothing raises this event here, so its handlers never run; Windows raises it when the
        /// network status changes.
        /// </summary>
        public static event NetworkStatusChangedEventHandler NetworkStatusChanged;
        public static ConnectionProfile GetInternetConnectionProfile() => Ssid == "" ? null : new ConnectionProfile(Ssid, Cellular);
        public static IReadOnlyList<ConnectionProfile> GetConnectionProfiles() => Ssid == "" ? new ConnectionProfile[0] : new[] { new ConnectionProfile(Ssid, Cellular) };
        public static IReadOnlyList<HostName> GetHostNames() => Ssid == "" ? new HostName[0] : new[] { new HostName(Net.Ip.ToString()) };
    }
}

namespace Windows.Networking.Proximity
{
    public enum PeerRole { Peer, Host, Client }

    public sealed class PeerInformation
    {
        internal PeerInformation(string id, string name, string host, string port) { Id = id; DisplayName = name; HostName = new HostName(host); ServiceName = port; }
        public string Id { get; }
        public string DisplayName { get; }
        public HostName HostName { get; }
        public string ServiceName { get; }
    }

    public sealed class ConnectionRequestedEventArgs
    {
        internal ConnectionRequestedEventArgs(PeerInformation p) { PeerInformation = p; }
        public PeerInformation PeerInformation { get; }
    }

    // Finds the other programs on this machine that run PeerFinder: each announces its name and a TCP port in a
    // file named by its process id and load in WINRT_PEERS (default: winrt-peers in the temp folder). A connection
    // request is the line "id<TAB>name\n"; the requested side accepts with one byte by calling ConnectAsync.
    public static class PeerFinder
    {
        static Socket l;
        static readonly ConcurrentDictionary<string, Socket> pending = new ConcurrentDictionary<string, Socket>();
        static readonly string Dir = Env.Dir(Env.Get("WINRT_PEERS", Path.Combine(Path.GetTempPath(), "winrt-peers")));
        static readonly string Me = Environment.ProcessId + "." + Guid.NewGuid().ToString("N");

        public static PeerRole Role { get; set; }
        public static string DisplayName { get; set; } = "";
        public static event TypedEventHandler<object, ConnectionRequestedEventArgs> ConnectionRequested;

        public static void Start()
        {
            if (l != null) return;
            l = Net.Listen(0);
            File.WriteAllLines(Path.Combine(Dir, Me), new[] { DisplayName, Net.Local.ToString(), ((IPEndPoint)l.LocalEndPoint).Port.ToString() });
            Accept(l);
        }

        public static void Stop() { l?.Dispose(); l = null; File.Delete(Path.Combine(Dir, Me)); }

        static bool Alive(string id) { try { Process.GetProcessById(int.Parse(id.Split('.')[0])).Dispose(); return true; } catch (Exception) { return false; } }

        public static Task<IReadOnlyList<PeerInformation>> FindAllPeersAsync() => Task.Run(() => (IReadOnlyList<PeerInformation>)Directory.GetFiles(Dir)
            .Select(f => (id: Path.GetFileName(f), f)).Where(x => x.id != Me && Alive(x.id))
            .Select(x => { var a = File.ReadAllLines(x.f); return new PeerInformation(x.id, a[0], a[1], a[2]); }).ToList());

        public static async Task<StreamSocket> ConnectAsync(PeerInformation peerInformation)
        {
            if (pending.TryRemove(peerInformation.Id, out var s))
                await s.SendAsync(new byte[] { 1 }.AsMemory());
            else
            {
                s = await Net.Connect(peerInformation.HostName.CanonicalName, int.Parse(peerInformation.ServiceName));
                await s.SendAsync(Encoding.UTF8.GetBytes(Me + "\t" + DisplayName + "\n").AsMemory());
                if (await s.ReceiveAsync(new byte[1].AsMemory()) != 1) { s.Dispose(); throw new IOException("The peer refused the connection"); }
            }
            return new StreamSocket(s, peerInformation.HostName);
        }

        static async void Accept(Socket listener)
        {
            while (true)
            {
                Socket c;
                try { c = await listener.AcceptAsync(); } catch (Exception) { return; }
                _ = Task.Run(async () =>
                {
                    var line = new List<byte>();
                    var one = new byte[1];
                    while (await c.ReceiveAsync(one.AsMemory()) == 1 && one[0] != '\n') line.Add(one[0]);
                    var p = Encoding.UTF8.GetString(line.ToArray()).Split('\t');
                    if (p.Length < 2) { c.Dispose(); return; }
                    pending[p[0]] = c;
                    ConnectionRequested?.Invoke(null, new ConnectionRequestedEventArgs(new PeerInformation(p[0], p[1], ((IPEndPoint)c.RemoteEndPoint).Address.ToString(), "")));
                });
            }
        }
    }
}
