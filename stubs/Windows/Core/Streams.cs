// Stand-in for Windows.Storage.Streams and the .NET bridges (AsStreamForRead, AsBuffer, ToArray) over System.IO streams.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public enum InputStreamOptions : uint { None = 0, Partial = 1 }

    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    public interface IInputStream : IDisposable
    {
        Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options);
    }

    public interface IOutputStream : IDisposable
    {
        Task<uint> WriteAsync(IBuffer buffer);
        Task<bool> FlushAsync();
    }

    public sealed class Buffer : IBuffer
    {
        internal readonly byte[] A;
        internal readonly int O;
        uint len;
        public Buffer(uint capacity) { A = new byte[capacity]; Capacity = capacity; }
        internal Buffer(byte[] a, int offset, int length) { A = a; O = offset; Capacity = len = (uint)length; }
        public uint Capacity { get; }
        public uint Length { get => len; set => len = value <= Capacity ? value : throw new ArgumentException("Length exceeds Capacity"); }
    }

    internal interface IHasStream { Stream S { get; } }

    // An IInputStream/IOutputStream over a .NET stream (socket, file, HTTP body).
    internal sealed class NetStream : IInputStream, IOutputStream, IHasStream
    {
        readonly SemaphoreSlim w = new SemaphoreSlim(1);
        internal NetStream(Stream s) { S = s; }
        public Stream S { get; }

        // With None the read waits for count bytes or the end of the stream, as a socket does on the phone.
        internal static async Task<IBuffer> Read(Stream s, IBuffer buffer, uint count, InputStreamOptions options)
        {
            var b = (Buffer)buffer;
            int n = 0, max = (int)Math.Min(count, b.Capacity);
            while (n < max)
            {
                int r = await s.ReadAsync(b.A, b.O + n, max - n);
                if (r == 0) break;
                n += r;
                if ((options & InputStreamOptions.Partial) != 0) break;
            }
            b.Length = (uint)n;
            return b;
        }

        public Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options) => Read(S, buffer, count, options);

        public async Task<uint> WriteAsync(IBuffer buffer)
        {
            var b = (Buffer)buffer;
            await w.WaitAsync();
            try { await S.WriteAsync(b.A, b.O, (int)b.Length); } finally { w.Release(); }
            return b.Length;
        }

        public async Task<bool> FlushAsync() { await S.FlushAsync(); return true; }
        public void Dispose() => S.Dispose();
    }

    public sealed class DataReader : IDisposable
    {
        readonly IInputStream s;
        byte[] d = Array.Empty<byte>();
        int p;
        public DataReader(IInputStream inputStream) { s = inputStream; }
        internal DataReader(byte[] data) { d = data; }
        public uint UnconsumedBufferLength => (uint)(d.Length - p);

        public async Task<uint> LoadAsync(uint count)
        {
            var b = await s.ReadAsync(new Buffer(count), count, InputStreamOptions.None);
            d = d.Skip(p).Concat(b.ToArray()).ToArray();
            p = 0;
            return b.Length;
        }

        public byte ReadByte() => p < d.Length ? d[p++] : throw new InvalidOperationException("The buffer holds no unconsumed data");

        public void ReadBytes(byte[] value)
        {
            if (value.Length > d.Length - p) throw new InvalidOperationException("The buffer holds too little unconsumed data");
            Array.Copy(d, p, value, 0, value.Length);
            p += value.Length;
        }

        public IBuffer DetachBuffer() { var b = d.Skip(p).ToArray().AsBuffer(); d = Array.Empty<byte>(); p = 0; return b; }
        public void Dispose() => s?.Dispose();
    }

    public sealed class DataWriter : IDisposable
    {
        readonly IOutputStream s;
        readonly MemoryStream m = new MemoryStream();
        public DataWriter(IOutputStream outputStream) { s = outputStream; }
        public void WriteBytes(byte[] value) => m.Write(value);
        public async Task<uint> StoreAsync() { var a = m.ToArray(); m.SetLength(0); return await s.WriteAsync(a.AsBuffer()); }
        public void Dispose() => s.Dispose();
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        /// <summary>
        /// This stub only accepts a stream made here from a .NET stream and returns that same
        /// Stream without buffering, unlike the platform method, which wraps any IInputStream.
        /// </summary>
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream) => ((IHasStream)windowsRuntimeStream).S;
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source) => new global::Windows.Storage.Streams.Buffer(source, 0, source.Length);
        public static IBuffer AsBuffer(this byte[] source, int offset, int length) => new global::Windows.Storage.Streams.Buffer(source, offset, length);
        /// <summary>
        /// This stub casts to its own Buffer, so any other IBuffer throws InvalidCastException; the
        /// platform method accepts any IBuffer.
        /// </summary>
        public static byte[] ToArray(this IBuffer source) { var b = (global::Windows.Storage.Streams.Buffer)source; return b.A.AsSpan(b.O, (int)b.Length).ToArray(); }
    }
}
