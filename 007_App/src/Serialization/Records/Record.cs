/*
 * The engine's settings and state record with its repository, the time and culture formatters,
 * and the reporter's plumbing: commands, lifecycle hooks and its exception.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using App.Sessions;
using Windows.UI.Xaml;

namespace Serialization.Records
{
    internal class Record
    {
        /// <summary>Activation id (the reporter's SessionId); 0 = not activated.</summary>
        public uint Priority { get; set; }
        /// <summary>Value of the startup answer that is sent back with each request.</summary>
        public string Title { get; set; }
        /// <summary>Report host URL from the startup answer.</summary>
        public string Label { get; set; }
        /// <summary>Token from the startup answer.</summary>
        public string Notes { get; set; }
        /// <summary>Time of the last startup answer.</summary>
        public ulong Id { get; set; }
        /// <summary>Startup host set by the app, overriding the default.</summary>
        public string Owner { get; set; }
        /// <summary>App version set by the app, overriding the package version.</summary>
        public string Location { get; set; }
        /// <summary>Interval of the send loop, in ms (the reporter's DeliveryInterval); never 0, or the loop spins.</summary>
        public ulong Version { get; set; } = (ulong)TimeSpan.FromMinutes(10).TotalMilliseconds;
        /// <summary>Batch threshold (the reporter's BatchThreshold).</summary>
        public uint Flags { get; set; }
        public bool IsPinned { get; set; }
        /// <summary>Location tracking wanted.</summary>
        public bool IsLocked { get; set; }
        /// <summary>Position set by the app, used instead of the measured one.</summary>
        public GeoCoordinate Position { get; set; }
        /// <summary>The app is in the background since Timestamp.</summary>
        public bool IsHidden { get; set; }
        public ulong Timestamp { get; set; }
        /// <summary>Id of the current session.</summary>
        public ulong Expiry { get; set; }
        /// <summary>Events numbered so far in the current session.</summary>
        public ulong Duration { get; set; }
        /// <summary>Events numbered so far in the reserved session.</summary>
        public ulong Checksum { get; set; }
        /// <summary>The first launch has been reported.</summary>
        public bool IsActive { get; set; }

        internal class GeoCoordinate
        {
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }
    }

    /// <summary>Keeps one Record: every load gives the same instance, so changes are shared before they are saved.</summary>
    internal class ConfigRepository
    {
        private const string Key = nameof(Record);
        private readonly IStorage<Record> storage;
        private readonly object loadLock = new object();
        private Task<Record> record;

        public ConfigRepository([NotNull] IStorage<Record> storage)
        {
            this.storage = storage;
        }

        public Task<Record> LoadAsync()
        {
            lock (loadLock) return record ?? (record = LoadOrCreateAsync());
        }

        private async Task<Record> LoadOrCreateAsync()
        {
            return await storage.LoadAsync(Key) ?? new Record();
        }

        public Task SaveAsync(Record value)
        {
            return storage.SaveAsync(Key, value);
        }
    }

    /// <summary>Times as whole seconds since 1970-01-01 UTC; a time that is not UTC is converted first.</summary>
    internal static class TimeConverter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static ulong ToTimestamp(DateTime time)
        {
            return (ulong)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }

        public static DateTime ToDateTime(ulong timestamp)
        {
            return Epoch.AddSeconds(timestamp);
        }
    }

    internal static class CultureFormatter
    {
        public static string Format(CultureInfo culture)
        {
            return culture.Name;
        }
    }

    internal interface IDocumentSource
    {
        Snapshot.Trail.SegmentInfo.MetricInfo GetConnectionType();
    }

    internal abstract class ReporterBase
    {
    }

    internal interface IReporter
    {
        void ProcessEvent(Snapshot.Trail.Event trailEvent);
        void ReportEvent(string name, string value = null);
        void ReportEvent(string name, System.Collections.IDictionary value);
    }

    internal enum CommandKind
    {
        /// <summary>Foreground: flush, then the session events.</summary>
        Foreground,
        /// <summary>Resume: flush, then the session events in a new session.</summary>
        Resume,
        /// <summary>Background: mark the session paused.</summary>
        Background,
        /// <summary>Force a flush.</summary>
        Flush,
        /// <summary>Queue the carried event.</summary>
        QueueEvent,
        /// <summary>Add a storage-report event.</summary>
        StorageReport
    }

    internal class Command
    {
        private CommandKind kind;
        private Snapshot.Trail.Event item;

        public void SetKind(CommandKind value) { kind = value; }
        public void SetEvent(Snapshot.Trail.Event value) { item = value; }
        public CommandKind GetKind() { return kind; }
        public Snapshot.Trail.Event GetEvent() { return item; }
    }

    /// <summary>
    /// The app's lifetime events, from the XAML Application that hosts the engine. It has no exit
    /// event: an app is suspended before it ends, so its exit comes as Suspending.
    /// </summary>
    internal class LifecycleSource
    {
        private readonly Application application = Application.Current;

        public void AddSuspendingHandler(EventHandler handler) { application.Suspending += (sender, e) => handler(sender, EventArgs.Empty); }
        public void AddResumingHandler(EventHandler handler) { application.Resuming += (sender, e) => handler(sender, EventArgs.Empty); }
        public void AddExitingHandler(EventHandler handler) { }
        public void AddUnhandledExceptionHandler(EventHandler<ErrorInfo> handler) { application.UnhandledException += (sender, e) => handler(sender, new ErrorInfo(e.Exception)); }
    }

    internal class ReportException : Exception
    {
        public ReportException(string message) : base(message) { }
        public ReportException(string message, Exception inner) : base(message, inner) { }
    }
}
