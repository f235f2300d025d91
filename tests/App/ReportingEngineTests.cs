// The usage-reporting engine (007) as the facade joins it: reports land in sessions, sessions are
// stored in their wire form, oversize data is trimmed and planned into batches, invalid JSON is refused.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Sessions;
using Serialization;
using Serialization.Records;
using Xunit;
using Yandex.Metrica;
using Event = Serialization.Snapshot.Trail.Event;
using Record = Serialization.Records.Record;

namespace AppReportingTests
{
    /// <summary>One engine per test run (on the tests' temporary device storage root).</summary>
    internal static class Engine
    {
        /// <summary>
        /// Set once by the static constructor, so every test that reads it shares the one engine;
        /// tests that need only storage read it just to run that constructor first.
        /// </summary>
        public static readonly Bootstrapper Bootstrapper;

        static Engine()
        {
            // The null check keeps a second Application from being made when one already exists in
            // this test process.
            if (Windows.UI.Xaml.Application.Current == null) new Windows.UI.Xaml.Application(); // the app that hosts the engine
            Bootstrapper = new Bootstrapper { ApiKey = "12345" };
        }
    }

    /// <summary>Keeps values in memory, under any key (the engine's session key is not shipped: null).</summary>
    internal class MemoryStorage<T> : IStorage<T>
    {
        /// <summary>
        /// Null names map to the empty string because a Dictionary throws on a null key; a save and
        /// a load under null then hit the same entry.
        /// </summary>
        private readonly Dictionary<string, T> values = new Dictionary<string, T>();
        public Task DeleteFileAsync(string fileName) { values.Remove(fileName ?? ""); return Task.CompletedTask; }
        public Task SaveAsync(string fileName, T value) { values[fileName ?? ""] = value; return Task.CompletedTask; }
        /// <summary>
        /// A missing name leaves the out value at default(T), so the load gives null for reference
        /// types instead of throwing.
        /// </summary>
        public Task<T> LoadAsync(string fileName) { T value; values.TryGetValue(fileName ?? "", out value); return Task.FromResult(value); }
    }

    internal class LoopbackQueries : QueryBuilder
    {
        public Task<Uri> GetStartupUriAsync() { return Task.FromResult(new Uri("http://127.0.0.1/startup")); }
        public Task<Uri> GetIdentityUriAsync() { return Task.FromResult(new Uri("http://127.0.0.1/report?default")); }
        /// <summary>
        /// The suffix becomes the whole query, so a saved query "a" gives a URI whose Query is
        /// "?a"; the identity URI's "?default" marks a batch that has no saved query (checked at
        /// 351).
        /// </summary>
        public Task<Uri> GetSuffixedUriAsync(string suffix) { return Task.FromResult(new Uri("http://127.0.0.1/report?" + suffix)); }
        public Task<string> BuildIdentityQueryAsync() { return Task.FromResult("q"); }
    }

    /// <summary>Holds what is posted to it until the test runs it, so a test sees what an async void method throws.</summary>
    internal class PumpedContext : SynchronizationContext
    {
        public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();
        /// <summary>
        /// Callbacks are queued, not run; nothing posted here runs until the test drains Posted on
        /// its own thread, so an exception surfaces in the test.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) { Posted.Add(() => callback(state)); }
    }

    public class ReportingEngineTests
    {
        private static Event NewEvent(string name, int sourceKb = 0)
        {
            // The source is sourceKb times 1024 'x' characters, so 100 gives 102,400; the default
            // 0 gives an empty source.
            return new Event { Kind = Event.EventKind.Resume, Name = name, Source = new string('x', sourceKb * 1024) };
        }

        private static Snapshot.Trail NewTrail(ulong id, params Event[] events)
        {
            // The trail id is also used as the segment's timestamp.
            return new Snapshot.Trail { TrailId = id, Segment = new Snapshot.Trail.SegmentInfo { Name = "ru-RU", Timestamp = new Message { Timestamp = id, UtcOffset = -19800 } }, Events = events.ToList() };
        }

        [Fact]
        public async Task EventReportedThroughTheFacadeLandsInTheSessionWithItsNumber()
        {
            var sessions = Engine.Bootstrapper.Sessions;
            YandexMetrica.ReportEvent("User - view", "{\"page\":\"main\"}");
            YandexMetrica.ReportError("Exception_Test", new InvalidOperationException("boom")); // error kind: stored at once

            var session = (await sessions.LoadAllSessionsAsync()).Single(s => s.Events.Any(e => e.Name == "User - view"));
            var view = session.Events.Single(e => e.Name == "User - view");
            var error = session.Events.Single(e => e.Name == "Exception_Test");
            Assert.Equal("{\"page\":\"main\"}", view.Source);
            Assert.Equal(Event.EventKind.Pause, error.Kind);
            Assert.Contains("boom", error.Source);
            // The error must be numbered right after the view, so nothing else was recorded
            // between the two reports.
            Assert.Equal(view.Number + 1, error.Number);
            // Numbers must run 0, 1, … Count-1 with no gap: a session with two events must hold
            // exactly 0 and 1.
            Assert.Equal(Enumerable.Range(0, session.Events.Count).Select(i => (ulong)i), session.Events.Select(e => e.Number));
        }

        [Fact]
        public async Task SessionWrittenWithSnapshotReadsBackEqual()
        {
            var trail = NewTrail(1700000000, new Event { Number = 3, SecondsSinceStart = 42, Kind = Event.EventKind.Close, Name = "вид", Source = "{}", Position = new Snapshot.GeoPosition { Latitude = 55.75, Longitude = -37.6, Altitude = -28, Heading = 300 } });
            var store = new SerializingStore<List<Snapshot.Trail>>(new TrailListSerializer());
            // Reading the field runs Engine's static constructor, so the engine is set up before
            // the store writes.
            _ = Engine.Bootstrapper;
            await store.SaveAsync("sessions.bin", new List<Snapshot.Trail> { trail });

            var read = Assert.Single(await store.LoadAsync("sessions.bin"));
            // Comparing the wire bytes rather than the objects checks that every serialized field
            // comes back unchanged, including negative offsets, altitude and non-ASCII names.
            Assert.Equal(Snapshot.Trail.ToBytes(trail), Snapshot.Trail.ToBytes(read));
            Assert.Equal(-19800, read.Segment.Timestamp.UtcOffset);
            Assert.Equal(-28, read.Events[0].Position.Altitude);
            Assert.Equal("вид", read.Events[0].Name);
            // The timestamp must not depend on DateTimeKind: the same instant given in UTC and as
            // local time has to convert to the same value.
            Assert.Equal(TimeConverter.ToTimestamp(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc)), TimeConverter.ToTimestamp(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime()));
        }

        [Fact]
        public async Task UnreadableSessionFileGivesNoSessions()
        {
            _ = Engine.Bootstrapper;
            await new SerializingStore<string>(new JsonStreamSerializer<string>()).SaveAsync("broken.bin", "not a snapshot");
            // The file holds a JSON string, not a trail list, and the load must give null rather
            // than throw.
            Assert.Null(await new SerializingStore<List<Snapshot.Trail>>(new TrailListSerializer()).LoadAsync("broken.bin"));
        }

        [Fact]
        public async Task SessionsOverTheSizeLimitAreTrimmedOldestFirst()
        {
            var config = new ConfigRepository(new MemoryStorage<Record>());
            // A SessionManager of its own over in-memory storages, so this test does not touch the
            // shared engine's sessions.
            var sessions = new SessionManager(new TelemetryBuilder(new DeviceProperties(), config), config, new SessionRepository(new MemoryStorage<List<Snapshot.Trail>>()), new SessionIdRequestParameters(new MemoryStorage<Dictionary<ulong, string>>(), new LoopbackQueries()));
            // 30 events of 102,400 characters each make 3,072,000 characters of source, far over
            // the 0x100000 (1,048,576) bound checked at 330.
            await sessions.AddEntriesAsync(Enumerable.Range(0, 30).Select(i => NewEvent("old" + i, 100)).ToList());
            await Task.Delay(1100); // session ids are in seconds
            await sessions.PreloadSessionAsync(true);
            await sessions.AddEntriesAsync(Enumerable.Range(0, 10).Select(i => NewEvent("new" + i, 100)).ToList());

            var all = (await sessions.LoadAllSessionsAsync()).ToList();
            Assert.True(Snapshot.CreateSnapshot(all).CalculateSize() <= 0x100000);
            Assert.DoesNotContain(all, s => s.Events.Any(e => e.Name.StartsWith("old")));
            // The ten new events, 1,024,000 characters, must all survive in the one non-empty
            // session while every old event is trimmed.
            Assert.Equal(10, all.Single(s => s.Events.Count > 0).Events.Count);
        }

        [Fact]
        public void BatchesFollowSavedQueriesAndStayUnderTheSizeLimit()
        {
            var records = new List<Snapshot.Trail>
            {
                NewTrail(1, NewEvent("a1", 200)), NewTrail(2, NewEvent("a2", 100)),
                NewTrail(3, NewEvent("b1", 150), NewEvent("b2", 150)),
                NewTrail(4, NewEvent("oversize", 300)), NewTrail(5, NewEvent("small")),
            };
            var queries = new Dictionary<ulong, string> { { 1, "a" }, { 2, "a" }, { 3, "b" } };
            List<List<Snapshot.Trail>> groups;
            List<Snapshot> payloads;
            List<Uri> uris;
            // Trails 1 and 2 share query "a" but would be 300 KiB together, over the 262,144-byte
            // limit, so each gets its own batch; trail 3's two 150 KiB events are split into two
            // batches; trail 4's single 300 KiB event can't fit and is left out; trail 5 has no
            // saved query and goes to "?default".
            new UploadService.BatchPlanner(records, queries, new LoopbackQueries()).PlanBatches(out groups, out payloads, out uris);

            Assert.Equal(new[] { "a1", "a2", "b1", "b2", "small" }, groups.Select(g => Assert.Single(Assert.Single(g).Events).Name));
            Assert.Equal(new[] { "?a", "?a", "?b", "?b", "?default" }, uris.Select(u => u.Query));
            // Only as many payloads as groups are checked.
            Assert.All(payloads.Take(groups.Count), p => Assert.True(p.CalculateSize() < 262144));
        }

        [Fact]
        public async Task InvalidJsonIsRefusedByTheEngineAndDroppedByTheFacade()
        {
            var sessions = Engine.Bootstrapper.Sessions;
            Assert.Throws<ReportException>(() => YandexMetrica.Reporter.ReportEvent("bad", "{\"a\":"));
            // The literal "null" is valid JSON but not an object, and it is refused as well.
            Assert.Throws<ReportException>(() => YandexMetrica.Reporter.ReportEvent("bad", "null"));

            YandexMetrica.ReportEvent("bad", "{\"unescaped \"quote\":\"x\"}");
            // An error report is stored at once (see 283), so a "bad" event accepted earlier would
            // be in the sessions by the check below.
            YandexMetrica.ReportError("flush", null);
            Assert.DoesNotContain(await sessions.LoadAllSessionsAsync(), s => s.Events.Any(e => e.Name == "bad"));
        }

        [Fact]
        public async Task TrackingSwitchedOffBeforeTheFirstFixStopsQuietly()
        {
            var context = new PumpedContext();
            var previous = SynchronizationContext.Current;
            var tracker = new LocationTracker();
            // The context is set only around the two assignments, so continuations started by the
            // switch post to PumpedContext and the previous context is back before the test
            // awaits.
            SynchronizationContext.SetSynchronizationContext(context);
            tracker.Tracking = true;
            tracker.Tracking = false;
            SynchronizationContext.SetSynchronizationContext(previous);

            Action posted;
            while (context.Posted.TryTake(out posted, 1000)) posted(); // the rest of the start, after its first fix
            // Stopping before the first fix must leave no position and must not throw from the
            // drained continuations.
            Assert.Null(await tracker.GetPositionAsync());
        }
    }
}
