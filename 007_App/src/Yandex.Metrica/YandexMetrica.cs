/*
 * The app's entry to the reporting engine. The Bootstrapper, created from the app's XAML resources
 * with the API key, builds the engine's parts, starts it and hands it to the facade; the facade
 * passes every report on to it. Reporting never fails the app: what the engine refuses or cannot
 * do is dropped, as the engine does with unhandled exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Sessions;
using Serialization;
using Serialization.Records;
using Startup;

namespace Yandex.Metrica
{
    public static class YandexMetrica
    {
        internal static IReporter Reporter;

        /// <summary>Reported as an event of the error kind, which the engine stores at once.</summary>
        public static void ReportError(string name, Exception exception)
        {
            Report(r => r.ProcessEvent(new Snapshot.Trail.Event { Kind = Snapshot.Trail.Event.EventKind.Pause, Name = name, Source = exception == null ? null : exception.ToString() }));
        }

        public static void ReportEvent(string name)
        {
            Report(r => r.ReportEvent(name));
        }

        /// <summary>A value that is not JSON is refused by the engine (ReportException) and dropped.</summary>
        public static void ReportEvent(string name, string json)
        {
            Report(r => r.ReportEvent(name, json));
        }

        public static void ReportEvent(string name, IDictionary attributes)
        {
            Report(r => r.ReportEvent(name, attributes));
        }

        private static void Report(Action<IReporter> report)
        {
            try
            {
                var reporter = Reporter;
                if (reporter != null) report(reporter);
            }
            catch
            {
            }
        }
    }

    public class Bootstrapper : ApiKeyProvider
    {
        private string apiKey;

        /// <summary>The sessions of the engine this bootstrapper started.</summary>
        internal SessionManager Sessions;

        /// <summary>Setting the key starts the engine; a numeric key also activates it (its SessionId).</summary>
        public string ApiKey
        {
            get { return apiKey; }
            set
            {
                apiKey = value;
                try { Start(); }
                catch { }
            }
        }

        string ApiKeyProvider.GetApiKey()
        {
            return apiKey;
        }

        private void Start()
        {
            var config = new ConfigRepository(new SerializingStore<Record>(new JsonStreamSerializer<Record>()));
            var device = new DeviceProperties();
            var query = new StartupRequestBuilder(new ConfigEndpoint(), config, device, this, device);
            var client = new UploadService(query, new SettingsSerializer(), device);
            var parameters = new SessionIdRequestParameters(new SerializingStore<Dictionary<ulong, string>>(new JsonStreamSerializer<Dictionary<ulong, string>>()), query);
            var sessions = new SessionManager(new TelemetryBuilder(device, config), config, new SessionRepository(new SerializingStore<List<Snapshot.Trail>>(new TrailListSerializer())), parameters);
            var location = new LocationTracker();
            var reporter = new ReportingService(client, sessions, new SessionUpdateChecker(client, config), config, new LifecycleSource(), device, location);
            Sessions = sessions;
            YandexMetrica.Reporter = reporter;
            location.Tracking = reporter.IsLocationTracking;
            uint id;
            if (uint.TryParse(apiKey, out id) && id != 0u)
            {
                reporter.SessionId = id;
                reporter.EnterForeground();
            }
        }
    }
}
