/*
 * Collects app events and session lifecycle changes as queued commands, turns them into trail
 * events, stores them through the session controller and uploads them in batches from a background
 * loop. Public entry points and app lifetime handlers append Command objects under lockObj and may
 * wake the loop by pulsing deferredLock. The loop, started from the constructor, writes the
 * current settings back to the config repository, runs reportEvents once foreground has been
 * entered, and then waits for the rest of the delivery interval or an earlier pulse. reportEvents
 * drains the commands through processCommandsAsync and decides whether to upload. sendSemaphore
 * serializes command processing, flushing and removal of sent entries, and settings are loaded
 * from the repository once, before the loop starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Sessions;
using Newtonsoft.Json;
using TrailEvent = Serialization.Snapshot.Trail.Event;

namespace Serialization.Records
{
    internal class ReportingService : ReporterBase, IReporter
    {
        /// <summary>
        /// Source of suspending, resuming, exiting and unhandled-exception notifications; the
        /// handlers are subscribed in init.
        /// </summary>
        private readonly LifecycleSource applicationLifetimeEventSource;
        /// <summary>
        /// Its token is handed to sendingLoop; cancelling it ends the loop, whose finally block
        /// flushes pending commands.
        /// </summary>
        [NotNull] private readonly CancellationTokenSource backgroundCts = new CancellationTokenSource();
        private readonly ConfigRepository configRepository;
        /// <summary>
        /// Guards the commands list, which processCommandsAsync swaps for a new list rather than
        /// clearing.
        /// </summary>
        private readonly object lockObj = new object();
        private readonly DevicePropertiesProvider devicePropertiesProvider;
        /// <summary>
        /// Events built from commands and waiting for AddEntriesAsync; it is touched only by
        /// processCommandsAsync and flushQueueAsync, which run while sendSemaphore is held.
        /// </summary>
        private readonly List<TrailEvent> deferredQueue = new List<TrailEvent>();
        private readonly ReportClient metricaClient;
        private readonly SessionController sessionController;
        private readonly StartupController startupController;
        private readonly LocationProvider locationProvider;
        /// <summary>
        /// Monitor that sendingLoop waits on between rounds; ResetTimer pulses it to end the wait
        /// early.
        /// </summary>
        private readonly object deferredLock = new object();
        private List<Command> commands = new List<Command>();
        /// <summary>
        /// MinValue makes the first round count as long overdue, so any stored events qualify for
        /// sending.
        /// </summary>
        private DateTime lastSendTime = DateTime.MinValue;
        /// <summary>
        /// Count of 1, so it acts as an async mutex around queue processing and removal of sent
        /// entries.
        /// </summary>
        private readonly SemaphoreSlim sendSemaphore = new SemaphoreSlim(1);
        private readonly object listenerLock = new object();
        private uint sessionId;
        /// <summary>
        /// Set by EnterForeground and not cleared in this class; until then the loop saves settings
        /// but never processes or uploads.
        /// </summary>
        private bool foregroundEntered;
        private TimeSpan deliveryInterval;
        private uint eventsClearThreshold;
        private Action<string, string> configChangeHandler;
        private bool isEnabled;
        private Uri startupHost;
        private Version versionAndRevision;
        private bool isTracking;
        private bool locationTracking;
        private bool isStartupComplete;
        private Record.GeoCoordinate customPosition;


        public ReportingService(
            [NotNull] ReportClient metricaClient,
            [NotNull] SessionController sessionController,
            [NotNull] StartupController startupController,
            [NotNull] ConfigRepository configRepository,
            [NotNull] LifecycleSource applicationLifetimeEventSource,
            [NotNull] DevicePropertiesProvider devicePropertiesProvider,
            [NotNull] LocationProvider locationProvider)
        {
            if (metricaClient == null) throw new ArgumentNullException(Utilities.ErrorMessages.J());

            if (sessionController == null) throw new ArgumentNullException(Utilities.ErrorMessages.j());

            if (startupController == null) throw new ArgumentNullException(Utilities.ErrorMessages.K());

            if (configRepository == null) throw new ArgumentNullException(Utilities.ErrorMessages.k());

            if (applicationLifetimeEventSource == null)
                throw new ArgumentNullException(Utilities.ErrorMessages.h());

            if (devicePropertiesProvider == null)
                throw new ArgumentNullException(nameof(devicePropertiesProvider));
            if (locationProvider == null)
                throw new ArgumentNullException(Utilities.ErrorMessages.H());

            this.metricaClient = metricaClient;
            this.sessionController = sessionController;
            this.startupController = startupController;
            this.configRepository = configRepository;
            this.applicationLifetimeEventSource = applicationLifetimeEventSource;
            this.devicePropertiesProvider = devicePropertiesProvider;
            this.locationProvider = locationProvider;
            // Construction blocks until settings are loaded, then starts the loop and queues a
            // Resume command.
            init();
        }

        public uint SessionId
        {
            get { return sessionId; }
            set
            {
                // Zero is kept as the "not activated" value that ensureActivated checks for, so it
                // cannot be assigned.
                if (value == 0u) throw new ArgumentException(Utilities.ErrorMessages.M());
                sessionId = value;
            }
        }

        public TimeSpan DeliveryInterval
        {
            get { return deliveryInterval; }
            set
            {
                deliveryInterval = value;
                // Wakes the loop so a new interval takes effect now instead of after the current
                // wait.
                ResetTimer();
            }
        }

        public uint BatchThreshold
        {
            get { return eventsClearThreshold; }
            set
            {
                eventsClearThreshold = value;
                ResetTimer();
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public Uri StartupHost
        {
            get { return startupHost; }
            set { startupHost = value; }
        }

        public Version AppVersion
        {
            get { return versionAndRevision; }
            set { versionAndRevision = value; }
        }

        public bool IsTracking
        {
            get { return isTracking; }
            set { isTracking = value; }
        }

        public bool IsLocationTracking
        {
            get { return locationTracking; }
            set { locationTracking = value; }
        }

        public bool IsStartupComplete
        {
            get { return isStartupComplete; }
            set { isStartupComplete = value; }
        }

        public Record.GeoCoordinate CustomPosition
        {
            get { return customPosition; }
            set { customPosition = value; }
        }

        /// <summary>
        ///     Start session
        /// </summary>
        public void StartSession()
        {
            ensureActivated();
            var cmd = new Command();
            // A Flush command makes processCommandsAsync report pending events and persist the
            // queue with StoreAsync.
            cmd.SetKind(CommandKind.Flush);
            addCommandAndResetTimer(cmd);
            // Pulses unconditionally, whereas addCommandAndResetTimer pulses only once the command
            // count exceeds BatchThreshold.
            ResetTimer();
        }

        /// <summary>
        ///     Resume session
        /// </summary>
        public void ResumeSession()
        {
            ensureActivated();
            resumeSession();
        }

        /// <summary>
        ///     Mark session as in background
        /// </summary>
        public void EnterBackground()
        {
            // Unlike the other lifecycle methods, this does not call ensureActivated.
            moveToBackground();
            // Blocks the caller until the queued commands, including the background ones just
            // added, are processed and stored.
            flushData(CancellationToken.None);
        }

        /// <summary>
        ///     Mark session as in foreground
        /// </summary>
        public void EnterForeground()
        {
            ensureActivated();
            // From now on each loop round runs reportEvents.
            foregroundEntered = true;
            moveToForeground();
        }

        public async void AddReportListener(Action<string, string> listener)
        {
            lock (listenerLock)
            {
                // Listeners are combined and fired together at most once; reportConfigurationEvent
                // clears them after invoking.
                configChangeHandler += listener;
            }

            // Fires the listener straight away when the stored Title is already non-blank.
            await reportConfigurationEvent();
        }

        /// <summary>
        ///     Send report
        /// </summary>
        public void ProcessEvent(TrailEvent trailEvent)
        {
            // With tracking off the event is dropped, but a Pause event still triggers the
            // synchronous flush below.
            if (IsTracking)
            {
                var cmd = new Command();
                cmd.SetKind(CommandKind.QueueEvent);
                cmd.SetEvent(trailEvent);
                addCommandAndResetTimer(cmd);
            }

            // Pause events, such as those raised for unhandled exceptions, are stored immediately
            // instead of waiting for the loop.
            if (trailEvent.Kind == TrailEvent.EventKind.Pause)
            {
                flushData(CancellationToken.None);
            }
        }

        public void ReportEvent(string name, string value = null)
        {
            if (value != null)
            {
                // value must parse as JSON into a non-null object; for example "null" deserializes
                // to null and is rejected, as is malformed text.
                object eventAttributes = null;
                try
                {
                    eventAttributes = JsonConvert.DeserializeObject(value);
                }
                catch (Exception ex)
                {
                    throw new ReportException(Utilities.ErrorMessages.L(), ex);
                }

                if (eventAttributes == null)
                    throw new ReportException(Utilities.ErrorMessages.L());
            }

            var trailEvent = new TrailEvent();
            trailEvent.Name = name;
            // The original JSON string, not the parsed object, is kept as the event source.
            trailEvent.Source = value;
            trailEvent.Kind = TrailEvent.EventKind.Resume;
            ProcessEvent(trailEvent);
        }

        public void ReportEvent(string name, IDictionary value)
        {
            // A null dictionary serializes to "null", which the string overload then rejects with
            // ReportException.
            string json = JsonConvert.SerializeObject(value);

            ReportEvent(name, json);
        }

        private async Task markSessionPausedAsync()
        {
            // Load-modify-save: marks stored state hidden and stamps the current UTC time, the
            // counterpart of markSessionActiveAsync.
            var config = await configRepository.LoadAsync();
            config.IsHidden = true;
            config.Timestamp = TimeConverter.ToTimestamp(DateTime.UtcNow);
            await configRepository.SaveAsync(config);
        }

        private async Task markSessionActiveAsync()
        {
            var config = await configRepository.LoadAsync();
            config.IsHidden = false;
            // Zero timestamp clears the pause time written by markSessionPausedAsync.
            config.Timestamp = 0ul;
            await configRepository.SaveAsync(config);
        }

        private async Task reportConfigurationEvent()
        {
            Action<string, string> handler = null;
            string previousSerializedConfig = null;
            string appVersion = null;
            // The check and hand-off happen under listenerLock so two callers cannot both take the
            // same handler.
            lock (listenerLock)
            {
                if (configChangeHandler != null)
                {
                    var previousConfig = configRepository.LoadAsync().Result;
                    previousSerializedConfig = previousConfig.Title;
                    if (!string.IsNullOrWhiteSpace(previousSerializedConfig))
                    {
                        var deviceProps = devicePropertiesProvider.GetDeviceInfoAsync().Result;
                        appVersion = deviceProps.AppVersion;
                        handler = configChangeHandler;
                        // Clearing here means each registered handler runs once, even if later
                        // rounds see a title again.
                        configChangeHandler = null;
                    }
                }
            }

            if (handler != null)
                handler.Invoke(previousSerializedConfig, appVersion);
        }

        private void moveToForeground()
        {
            var first = new Command();
            first.SetKind(CommandKind.Foreground);
            var second = new Command();
            second.SetKind(CommandKind.StorageReport);
            // Order matters: the Foreground command writes queued events and adds session events
            // before the storage report event is queued.
            addCommandAndResetTimer(first, second);
        }

        private void resumeSession()
        {
            var first = new Command();
            first.SetKind(CommandKind.Resume);
            var second = new Command();
            second.SetKind(CommandKind.StorageReport);
            // Same as moveToForeground, but Resume preloads the session with force set to true.
            addCommandAndResetTimer(first, second);
        }

        private void moveToBackground()
        {
            var cmd = new Command();
            cmd.SetKind(CommandKind.QueueEvent);
            var backgroundEvent = new TrailEvent();
            // An Open-kind event is queued ahead of the Background command, so it is written
            // before the queue is stored and the session marked paused.
            backgroundEvent.Kind = TrailEvent.EventKind.Open;
            cmd.SetEvent(backgroundEvent);
            var pause = new Command();
            pause.SetKind(CommandKind.Background);
            addCommandAndResetTimer(cmd, pause);
        }

        private void init()
        {
            applicationLifetimeEventSource.AddSuspendingHandler(new EventHandler(appLifetime_Suspending));
            applicationLifetimeEventSource.AddResumingHandler(new EventHandler(appLifetime_Resuming));
            applicationLifetimeEventSource.AddExitingHandler(new EventHandler(appLifetime_Exiting));
            applicationLifetimeEventSource.AddUnhandledExceptionHandler(new EventHandler<ErrorInfo>(appLifetime_UnhandledException));

            // Settings load before the loop starts, so the loop's first saveConfiguration writes
            // the loaded values rather than defaults.
            IsStartupComplete = true;
            IsTracking = true;
            Task.Run(async () => await realUpdateConfiguration()).Wait();
            // Not awaited; the loop runs on the thread pool for the object's lifetime.
            Task.Run(() => sendingLoop(backgroundCts.Token));

            var cmd = new Command();
            cmd.SetKind(CommandKind.Resume);
            // The Resume command is processed on the first reportEvents round or the first flush,
            // whichever comes first.
            addCommandAndResetTimer(cmd);
        }

        /// <summary>
        ///     Catch exceptions from dying code and try process them normally if we could.
        /// </summary>
        private void appLifetime_UnhandledException(object sender, ErrorInfo e)
        {
            // Every error is swallowed so that reporting cannot throw out of the exception
            // handler.
            try
            {
                var exception = e.Error;

                if (exception == null) return;

                var trailEvent = new TrailEvent();
                // Pause kind makes ProcessEvent flush synchronously, so the exception text is
                // stored before the handler returns.
                trailEvent.Kind = TrailEvent.EventKind.Pause;
                trailEvent.Source = exception.ToString();
                ProcessEvent(trailEvent);
            }
            catch
            {
            }
        }

        private async Task sendingLoop(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Settings are written back every round, so property changes persist within
                    // one interval.
                    await saveConfiguration();

                    if (foregroundEntered)
                        try { await reportEvents(token); } catch (Exception) { } // a failed round must not end the loop

                    var interval = DeliveryInterval;
                    var timeFromLastAction = DateTime.UtcNow - lastSendTime;
                    // Example with a 30 s interval: last send 10 s ago gives a 20 s wait; 45 s ago
                    // gives the full 30 s.
                    var timeToWait = timeFromLastAction >= interval
                        ? interval
                        : interval - timeFromLastAction;
                    lock (deferredLock)
                    {
                        // Wait releases deferredLock and returns early when ResetTimer pulses, so
                        // new commands or settings are handled promptly.
                        Monitor.Wait(deferredLock, timeToWait);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on any exit from the loop, so queued commands are still processed and
                // stored.
                flushData(CancellationToken.None);
            }
        }

        private async Task realUpdateConfiguration()
        {
            var settings = await configRepository.LoadAsync();

            // A stored Priority of 0 is skipped because the SessionId setter rejects zero, leaving
            // the session not activated.
            if (settings.Priority > 0u)
                SessionId = settings.Priority;

            // The interval is stored in milliseconds; for example 60000 gives one minute. Each of
            // these two setters also pulses the loop.
            DeliveryInterval = TimeSpan.FromMilliseconds(settings.Version);
            BatchThreshold = settings.Flags;
            IsEnabled = settings.IsPinned;
            // Null stored strings leave StartupHost and AppVersion null; saveConfiguration writes
            // them back the same way.
            StartupHost = settings.Owner == null ? null : new Uri(settings.Owner);
            AppVersion = settings.Location == null ? null : new Version(settings.Location);
            IsLocationTracking = settings.IsLocked;
            CustomPosition = settings.Position;
        }

        private async Task saveConfiguration()
        {
            var currentConfig = await configRepository.LoadAsync();
            currentConfig.Priority = SessionId;
            // Mirror of realUpdateConfiguration; the cast to ulong drops any fractional
            // milliseconds.
            currentConfig.Version = (ulong)DeliveryInterval.TotalMilliseconds;
            currentConfig.Flags = BatchThreshold;
            currentConfig.IsPinned = IsEnabled;
            var uri = StartupHost;
            currentConfig.Owner = uri == null ? null : uri.ToString();
            var version = AppVersion;
            currentConfig.Location = version == null ? null : version.ToString();
            currentConfig.IsLocked = IsLocationTracking;
            currentConfig.Position = CustomPosition;
            await configRepository.SaveAsync(currentConfig);
        }

        private async Task reportEvents(CancellationToken token)
        {
            var shouldSend = false;
            List<Snapshot.Trail> sessions = null;

            // First phase under the semaphore: drain commands, refresh startup config, notify
            // listeners and decide whether to send.
            await sendSemaphore.WaitAsync(token);
            try
            {
                // True when a Flush or Background command was drained, which forces a send below.
                var hasPending = await processCommandsAsync(false);
                if (IsStartupComplete)
                {
                    var timeout = DeliveryInterval;
                    var sinceLastFlush = DateTime.UtcNow - lastSendTime;
                    if (await startupController.RefreshConfigAsync(token))
                    {
                        await reportConfigurationEvent();

                        IEnumerable<Snapshot.Trail> allSessions = await sessionController.LoadAllSessionsAsync();
                        sessions = allSessions as List<Snapshot.Trail> ?? allSessions.ToList();
                        var eventCount = sessions.Sum(x => x.Events.Count);
                        var threshold = BatchThreshold;
                        if (eventCount > 0)
                        {
                            // Example: threshold 10 and 4 stored events with no pending flush and
                            // within the interval means no send; 10 events, a threshold of 0 or an
                            // overdue interval means send.
                            if (hasPending || threshold <= 0u || eventCount >= threshold || sinceLastFlush > timeout)
                                shouldSend = true;
                        }
                    }
                }
            }
            finally
            {
                sendSemaphore.Release();
            }

            // The upload runs outside the semaphore, so flushes are not held up during network
            // calls.
            if (!shouldSend || !IsStartupComplete)
                return;

            Dictionary<ulong, string> queriesById = await sessionController.LoadRequestParametersAsync();
            SendResult send = await metricaClient.UploadBatchesAsync(sessions, queriesById, token);
            // When nothing succeeds, entries and lastSendTime stay as they are and the next round
            // retries.
            if (!send.AnySucceeded)
                return;

            await sendSemaphore.WaitAsync(token);
            try
            {
                // Removes entries up to the last trail and event number the client reports as
                // sent; lastSendTime advances only here.
                await sessionController.RemoveSentAsync(send.LastTrailId, send.LastEventNumber);
                lastSendTime = DateTime.UtcNow;
            }
            finally
            {
                sendSemaphore.Release();
            }
        }

        private void flushData(CancellationToken token)
        {
            // Blocks the calling thread until flushDataAsync completes; shown callers pass
            // CancellationToken.None, so the wait cannot be cancelled.
            Task.Run(() => flushDataAsync(token), token).Wait(token);
        }

        private async Task flushDataAsync(CancellationToken token)
        {
            await sendSemaphore.WaitAsync(token);
            try
            {
                // Forced mode calls StoreAsync even when no Flush or Background command was
                // drained.
                await processCommandsAsync(true);
            }
            finally
            {
                sendSemaphore.Release();
            }
        }

        private async Task<bool> processCommandsAsync(bool force = false)
        {
            var hasEvents = false;
            var isPaused = false;
            var isBatched = false;

            List<Command> commandsSnapshot;
            lock (lockObj)
            {
                // The list is swapped under the lock so commands added during processing go into
                // the next batch.
                commandsSnapshot = commands;
                commands = new List<Command>();
            }

            Snapshot.GeoPosition position = null;
            if (commandsSnapshot.Count > 0)
                position = await getLocationAsync();

            foreach (var command in commandsSnapshot)
            {
                IEnumerable<TrailEvent> batch = null;
                switch (command.GetKind())
                {
                    case CommandKind.Foreground:
                        // Earlier events are written first so the session events follow them.
                        await flushQueueAsync(false);
                        isBatched = true;
                        isPaused = false;
                        batch = await buildSessionEventsAsync(false);
                        break;
                    case CommandKind.Resume:
                        await flushQueueAsync(false);
                        isBatched = true;
                        isPaused = false;
                        batch = await buildSessionEventsAsync(true);
                        break;
                    case CommandKind.Background:
                        hasEvents = true;
                        isBatched = false;
                        isPaused = true;
                        break;
                    case CommandKind.Flush:
                        hasEvents = true;
                        break;
                    case CommandKind.QueueEvent:
                        batch = new[] { command.GetEvent() };
                        break;
                    case CommandKind.StorageReport:
                        batch = new[] { await createReportEventAsync() };
                        break;
                    default:
                        // Any kind not handled above throws.
                        throw new ArgumentOutOfRangeException();
                }

                if (batch != null)
                {
                    if (position != null)
                    {
                        // Every event built in this drain gets the same position.
                        foreach (var item in batch)
                            item.Position = position;
                    }

                    deferredQueue.AddRange(batch);
                }
            }

            // If both a foreground-type and a Background command were drained, both marks run,
            // active then paused, so paused wins.
            if (isBatched)
                await markSessionActiveAsync();

            if (isPaused)
                await markSessionPausedAsync();

            // Stores the session data when forced or when a Flush or Background command was seen.
            await flushQueueAsync(force || hasEvents);
            // reportEvents uses this as hasPending to force an upload.
            return hasEvents;
        }

        private async Task<IEnumerable<TrailEvent>> buildSessionEventsAsync(bool force)
        {
            await sessionController.PreloadSessionAsync(force);

            var startupConfig = await configRepository.LoadAsync();
            // A session already active yields nothing when Duration is nonzero and a single Stop
            // event when it is zero.
            if (startupConfig.IsActive)
            {
                if (startupConfig.Duration != 0ul)
                    return Enumerable.Empty<TrailEvent>();

                var stopEvent = new TrailEvent();
                stopEvent.Kind = TrailEvent.EventKind.Stop;
                return new[] { stopEvent };
            }

            // Inactive state is switched to active and a Start and Stop pair is returned.
            var profile = await configRepository.LoadAsync();
            profile.IsActive = true;
            await configRepository.SaveAsync(profile);

            var firstEvent = new TrailEvent();
            firstEvent.Kind = TrailEvent.EventKind.Start;
            var secondEvent = new TrailEvent();
            secondEvent.Kind = TrailEvent.EventKind.Stop;
            return new[] { firstEvent, secondEvent };
        }

        private async Task<TrailEvent> createReportEventAsync()
        {
            var reportEvent = new TrailEvent();
            reportEvent.Source = await StorageReporter.GetReportAsync();
            reportEvent.Kind = TrailEvent.EventKind.Close;
            return reportEvent;
        }

        private async Task flushQueueAsync(bool flush)
        {
            // An empty queue returns without StoreAsync, even when flush is requested.
            if (deferredQueue.Count <= 0)
                return;

            await sessionController.AddEntriesAsync(deferredQueue);
            // Cleared only after AddEntriesAsync succeeds, so on failure the events stay queued.
            deferredQueue.Clear();

            if (flush)
                await sessionController.StoreAsync();
        }

        private async Task<Snapshot.GeoPosition> getLocationAsync()
        {
            Snapshot.GeoPosition result = null;
            var config = await configRepository.LoadAsync();
            var position = config.Position;
            // A stored custom position takes precedence over the location provider.
            if (position != null)
            {
                result = new Snapshot.GeoPosition();
                result.Latitude = position.Latitude;
                result.Longitude = position.Longitude;
            }
            else
            {
                result = await locationProvider.GetPositionAsync();
            }

            return result;
        }

        private void ensureActivated()
        {
            // Guards StartSession, ResumeSession and EnterForeground until a nonzero SessionId is
            // set.
            if (SessionId == 0u) throw new InvalidOperationException(Utilities.ErrorMessages.l());
        }

        private void addCommandAndResetTimer(params Command[] commands)
        {
            lock (lockObj)
            {
                this.commands.AddRange(commands);
                // Example: with threshold 5 the sixth queued command wakes the loop; with
                // threshold 0 any command does.
                if (this.commands.Count > BatchThreshold)
                    ResetTimer();
            }
        }

        private void ResetTimer()
        {
            lock (deferredLock)
            {
                // PulseAll must be called while holding the monitor, and it wakes the loop's
                // Monitor.Wait.
                Monitor.PulseAll(deferredLock);
            }
        }

        private void appLifetime_Suspending(object sender, EventArgs e)
        {
            // Suspending and exiting both go through the background path, which flushes
            // synchronously.
            EnterBackground();
        }

        private void appLifetime_Resuming(object sender, EventArgs e)
        {
            // Throws InvalidOperationException when SessionId is still 0.
            EnterForeground();
        }

        private void appLifetime_Exiting(object sender, EventArgs e)
        {
            EnterBackground();
        }
    }
}
