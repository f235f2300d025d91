/*
 * Contracts between the engine's parts (session store and controller, network client, startup
 * check, query builder, providers), the startup answer's reader, the upload result and the
 * attributes' flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Serialization;

namespace App.Sessions
{
    internal abstract class RepositoryBase
    {
        public abstract Task<Snapshot.Trail> GetAsync(ulong id);
        /// <summary>Adds the session to the list kept in memory.</summary>
        public abstract Task SaveAsync(Snapshot.Trail session);
        /// <summary>The live list kept in memory.</summary>
        public abstract Task<IList<Snapshot.Trail>> GetAllAsync();
        /// <summary>Deletes the stored list and starts a new one.</summary>
        public abstract Task ClearAsync();
        /// <summary>Stores the list.</summary>
        public abstract Task Save();
    }

    internal interface SessionController
    {
        Task<IList<Snapshot.Trail>> LoadAllSessionsAsync();
        Task<Dictionary<ulong, string>> LoadRequestParametersAsync();
        Task RemoveSentAsync(ulong trailId, ulong eventNumber);
        Task PreloadSessionAsync(bool needNewSession);
        Task AddEntriesAsync(IEnumerable<Snapshot.Trail.Event> entries);
        Task StoreAsync();
    }

    /// <summary>The identity query each session was created under, keyed by its id.</summary>
    internal interface ISessionParametersSource
    {
        Task AddSessionIdAsync(Snapshot.Trail trail);
        Task RemoveSessionIdAsync(Snapshot.Trail trail);
        Task<Dictionary<ulong, string>> GetSessionsAsync();
        Task StoreSessionsAsync();
        void Reset();
    }

    internal interface ReportClient
    {
        Task<ConfigResponse> FetchSettingsAsync(CancellationToken token);
        Task<SendResult> UploadBatchesAsync(List<Snapshot.Trail> records, Dictionary<ulong, string> urlsById, CancellationToken token);
    }

    internal interface StartupController
    {
        Task<bool> RefreshConfigAsync(CancellationToken cancellationToken);
    }

    internal interface QueryBuilder
    {
        Task<Uri> GetStartupUriAsync();
        Task<Uri> GetIdentityUriAsync();
        Task<Uri> GetSuffixedUriAsync(string suffix);
        Task<string> BuildIdentityQueryAsync();
    }

    internal interface HostProvider
    {
        Uri GetEndpointUri();
    }

    internal interface DevicePropertiesProvider
    {
        Task<DeviceInfo> GetDeviceInfoAsync();
    }

    internal interface ProductInfoProvider
    {
        Task<ProductInfo> GetProductInfoAsync();
    }

    internal interface ApiKeyProvider
    {
        string GetApiKey();
    }

    /// <summary>The device as the startup and report queries describe it.</summary>
    internal class DeviceInfo : Snapshot.DeviceInfo
    {
        public string DeviceType { get; set; }
        public string ScreenFormat { get; set; }

        public string GetModel() { return Model; }
        public string GetManufacturer() { return Manufacturer; }
        public string GetOsVersion() { return OsVersion; }
        public string GetOsName() { return OsName; }
        public uint GetScreenWidth() { return ScreenWidth; }
        public uint GetScreenHeight() { return ScreenHeight; }
        public uint GetScreenDpi() { return Dpi; }
        public string GetScreenFormat() { return ScreenFormat; }
    }

    /// <summary>
    /// Reads the startup answer. Its format is not visible in the code: it is read as an XML document
    /// whose root holds one child element per value, named as the value; anything else gives null.
    /// </summary>
    internal class SettingsSerializer
    {
        public SettingsDocument Deserialize(Stream stream)
        {
            try { return new SettingsDocument(XDocument.Load(stream).Root); }
            catch (XmlException) { return null; }
        }
    }

    internal class SettingsDocument
    {
        private readonly XElement root;

        public SettingsDocument(XElement root) { this.root = root; }

        private string Get(string name)
        {
            var element = XmlHelpers.FindChildElement(root, name);
            return element == null ? null : element.Value;
        }

        public string GetSessionId() { return Get("SessionId"); }
        public string GetClientId() { return Get("ClientId"); }
        public string GetToken() { return Get("Token"); }
        public string GetDeviceId() { return Get("DeviceId"); }
    }

    internal class SendResult
    {
        public SendResult(bool anySucceeded, ulong lastTrailId, ulong lastEventNumber)
        {
            AnySucceeded = anySucceeded;
            LastTrailId = lastTrailId;
            LastEventNumber = lastEventNumber;
        }

        public bool AnySucceeded { get; private set; }
        public ulong LastTrailId { get; private set; }
        public ulong LastEventNumber { get; private set; }
    }

    /// <summary>No report host is known yet.</summary>
    internal class MissingHostException : Exception
    {
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    public enum AccessFlags
    {
        AllAccess
    }

    public enum LogFlags
    {
        None
    }
}
