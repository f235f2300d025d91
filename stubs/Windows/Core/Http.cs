// Stand-in for Windows.Web.Http over System.Net.Http; connections go through the host map and stay in 127.0.0.0/8.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Storage.Streams;
using N = System.Net.Http;

namespace Windows.Web.Http
{
    /// <summary>
    /// Only these three codes are named here, while Windows.Web.Http.HttpStatusCode names the
    /// standard codes, so any other status shows up as an unnamed numeric value.
    /// </summary>
    public enum HttpStatusCode { Ok = 200, NotFound = 404, InternalServerError = 500 }
    public enum HttpCompletionOption { ResponseContentRead, ResponseHeadersRead }

    public interface IHttpContent : IDisposable
    {
        HttpContentHeaderCollection Headers { get; }
        Task<string> ReadAsStringAsync();
        Task<IInputStream> ReadAsInputStreamAsync();
    }

    public sealed class HttpContentHeaderCollection : Dictionary<string, string>
    {
        internal HttpContentHeaderCollection(N.Headers.HttpContentHeaders h) : base(StringComparer.OrdinalIgnoreCase)
        {
            foreach (var x in h) this[x.Key] = string.Join(", ", x.Value);
            if (h.ContentLength is long l) this["Content-Length"] = l.ToString();
        }
    }

    // As on the phone, ToString() gives the body text.
    public class HttpStreamContent : IHttpContent
    {
        internal readonly N.HttpContent C;
        internal HttpStreamContent(N.HttpContent c) { C = c; }
        public HttpContentHeaderCollection Headers => new HttpContentHeaderCollection(C.Headers);
        public Task<string> ReadAsStringAsync() => C.ReadAsStringAsync();
        public async Task<IInputStream> ReadAsInputStreamAsync() => new NetStream(await C.ReadAsStreamAsync());
        public override string ToString() => C.ReadAsStringAsync().GetAwaiter().GetResult();
        public void Dispose() => C.Dispose();
    }

    public sealed class HttpFormUrlEncodedContent : HttpStreamContent
    {
        public HttpFormUrlEncodedContent(IEnumerable<KeyValuePair<string, string>> content) : base(new N.FormUrlEncodedContent(content)) { }
    }

    public sealed class HttpResponseMessage : IDisposable
    {
        readonly N.HttpResponseMessage m;
        internal HttpResponseMessage(N.HttpResponseMessage m) { this.m = m; Content = new HttpStreamContent(m.Content); }
        public IHttpContent Content { get; }
        public HttpStatusCode StatusCode => (HttpStatusCode)(int)m.StatusCode;
        public bool IsSuccessStatusCode => m.IsSuccessStatusCode;
        public HttpResponseMessage EnsureSuccessStatusCode() { m.EnsureSuccessStatusCode(); return this; }
        public void Dispose() => m.Dispose();
    }

    // The request URI's host is mapped through WINRT_HOSTS; each connection binds to WINRT_IP and fails outside 127.0.0.0/8.
    // An HTTPS request keeps its host name, which the server's certificate must match; WINRT_TRUSTED_CERT names a
    // certificate file that the device trusts as a root, as a phone trusts an installed certificate.
    public sealed class HttpClient : IDisposable
    {
        static readonly N.HttpClient C = new N.HttpClient(new N.SocketsHttpHandler
        {
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.All,
            ConnectCallback = async (c, ct) => new NetworkStream(await Net.Connect(c.DnsEndPoint.Host, c.DnsEndPoint.Port, ct), true),
            SslOptions = Trusted(Env.Get("WINRT_TRUSTED_CERT"))
        });

        static SslClientAuthenticationOptions Trusted(string file)
        {
            var o = new SslClientAuthenticationOptions();
            if (file == "") return o;
            o.CertificateChainPolicy = new X509ChainPolicy { TrustMode = X509ChainTrustMode.CustomRootTrust };
            o.CertificateChainPolicy.CustomTrustStore.Add(X509CertificateLoader.LoadCertificateFromFile(file));
            return o;
        }

        static Uri Map(Uri u)
        {
            if (u.Scheme == Uri.UriSchemeHttps) return u;
            var ep = Net.Resolve(u.Host, u.Port);
            return ep == null ? u : new UriBuilder(u) { Host = ep.Address.ToString(), Port = ep.Port }.Uri;
        }

        public async Task<HttpResponseMessage> GetAsync(Uri uri, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead) =>
            new HttpResponseMessage(await C.GetAsync(Map(uri), (N.HttpCompletionOption)completionOption));

        /// <summary>
        /// Content that is not an HttpStreamContent is sent with no body here, while Windows sends
        /// any IHttpContent implementation.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(Uri uri, IHttpContent content) =>
            new HttpResponseMessage(await C.PostAsync(Map(uri), (content as HttpStreamContent)?.C));

        /// <summary>
        /// Does nothing here, because every instance shares the one static client; in Windows,
        /// disposing an HttpClient releases that client's resources.
        /// </summary>
        public void Dispose() { }
    }
}
