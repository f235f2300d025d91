/*
 * Contracts of the Serialization namespace (stores, stream serializers, the position source and
 * the trail factory) and the two stream serializers the engine stores with: the session list as a
 * Snapshot in its own wire form, other values as JSON.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Serialization
{
    /// <summary>Values of one type kept under a key, the key being a file name in the local folder.</summary>
    internal interface IStorage<T>
    {
        Task DeleteFileAsync(string fileName);
        Task SaveAsync(string fileName, T value);
        Task<T> LoadAsync(string fileName);
    }

    /// <summary>Read must finish before it returns: the stream is disposed right after.</summary>
    internal interface IStreamSerializer<T>
    {
        void Write(Stream stream, T value);
        T Read(Stream stream);
    }

    internal interface LocationProvider
    {
        Task<Snapshot.GeoPosition> GetPositionAsync();
    }

    /// <summary>Builds a new session (trail) and updates one before events are added to it.</summary>
    internal interface IItemProvider
    {
        Task<Snapshot.Trail> BuildReportAsync();
        Task SendReportAsync(Snapshot.Trail trail);
    }

    internal class TrailListSerializer : IStreamSerializer<List<Snapshot.Trail>>
    {
        public void Write(Stream stream, List<Snapshot.Trail> value) { Snapshot.WriteTo(stream, Snapshot.CreateSnapshot(value)); }

        public List<Snapshot.Trail> Read(Stream stream) { return Snapshot.FromStream(stream).Trails; }
    }

    internal class JsonStreamSerializer<T> : IStreamSerializer<T>
    {
        public void Write(Stream stream, T value)
        {
            using (var writer = new StreamWriter(stream)) new JsonSerializer().Serialize(writer, value);
        }

        public T Read(Stream stream)
        {
            using (var reader = new StreamReader(stream)) return (T)new JsonSerializer().Deserialize(reader, typeof(T));
        }
    }
}
