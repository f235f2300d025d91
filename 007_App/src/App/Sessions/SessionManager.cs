/*
 * Keeps a set of stored event trails and a config record that marks which trail is current,
 * numbers incoming events into that trail, and prunes stored data to stay under size limits.
 * GetSessionAsync picks the trail to use: the current one, the reserved one after a pause longer
 * than the timeout, or a newly built one. AddEntriesAsync appends events and calls TrimToSizeAsync
 * once the cached TotalSize exceeds maxSize. RemoveSentAsync drops trails and events up to an
 * acknowledged point. Both pruning paths re-add the current and reserved trails, then rewrite the
 * whole repository through SaveListAsync.
 */
namespace App.Sessions
{
    using Serialization;
    using Serialization.Records;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    internal class SessionManager : SessionController
    {
        /// <summary>
        /// A pause longer than this makes GetSessionAsync treat the current trail as expired.
        /// </summary>
        private readonly TimeSpan sessionTimeout = TimeSpan.FromMinutes(10.0);
        /// <summary>
        /// Sizes are in the units CalculateSize returns. Exceeding 0x300000 (3,145,728) after an
        /// add triggers trimming, and trimming continues until the size is at or below half of
        /// targetSize (1,048,576).
        /// </summary>
        private readonly int maxSize = 0x300000;
        private readonly int targetSize = 0x200000;
        private readonly IItemProvider sessionBuilder;
        private readonly ConfigRepository configRepository;
        private readonly RepositoryBase sessionRepository;
        private readonly ISessionParametersSource requestParametersController;
        private readonly ulong reservedSessionId;

        /// <summary>
        /// Running size cached between calls. Zero means it has not been computed yet, which
        /// LoadAllSessionsAsync checks before computing it from the repository.
        /// </summary>
        private int TotalSize { get; set; }

        public SessionManager([NotNull] IItemProvider sessionBuilder, [NotNull] ConfigRepository configRepository, [NotNull] RepositoryBase sessionRepository, [NotNull] ISessionParametersSource sessionsRequestParametersController)
        {
            if (sessionBuilder == null)
            {
                throw new ArgumentNullException("sessionBuilder");
            }
            if (configRepository == null)
            {
                throw new ArgumentNullException("configRepository");
            }
            if (sessionRepository == null)
            {
                throw new ArgumentNullException("sessionRepository");
            }
            if (sessionsRequestParametersController == null)
            {
                throw new ArgumentNullException("sessionsRequestParametersController");
            }
            this.sessionBuilder = sessionBuilder;
            this.configRepository = configRepository;
            this.sessionRepository = sessionRepository;
            this.requestParametersController = sessionsRequestParametersController;
        }

        /// <summary>
        /// With needNewSession set, a new trail is always built. Otherwise config.Expiry holds the
        /// current trail id and config.Timestamp the pause time. An expired pause uses the reserved
        /// trail, but only when config.IsHidden is set. A non-expired, nonzero id loads that trail.
        /// Any case that leaves the session null, including a trail missing from the repository,
        /// falls back to building and storing a new one.
        /// </summary>
        private async Task<Snapshot.Trail> GetSessionAsync(bool needNewSession = false)
        {
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail result;
            if (needNewSession)
            {
                result = await this.ResolveAndStoreSessionAsync(config);
            }
            else
            {
                ulong sessionId = config.Expiry;
                ulong pausedAt = config.Timestamp;
                DateTime pausedTime = TimeConverter.ToDateTime(pausedAt);
                Snapshot.Trail session = null;
                // A Timestamp of zero means no pause is recorded, so the trail never counts as
                // expired. ResolveAndStoreSessionAsync writes zero for a fresh trail.
                bool expired = (pausedAt != 0L) && ((DateTime.UtcNow - pausedTime) > this.sessionTimeout);
                if (expired)
                {
                    if (config.IsHidden)
                    {
                        session = await this.ResolveSessionAsync(config);
                    }
                }
                else if (sessionId > 0L)
                {
                    session = await this.sessionRepository.GetAsync(sessionId);
                }
                if (session == null)
                {
                    session = await this.ResolveAndStoreSessionAsync(config);
                }
                result = session;
            }
            return result;
        }

        /// <summary>
        /// Returns the reserved trail and creates and registers it only on first use. Resetting
        /// config.Checksum (the reserved trail's event counter) changes only the passed record, so
        /// the reset persists only if the caller saves that record afterward.
        /// </summary>
        private async Task<Snapshot.Trail> ResolveSessionAsync(Record config)
        {
            Snapshot.Trail session = await this.sessionRepository.GetAsync(this.reservedSessionId);
            if (session == null)
            {
                session = await this.sessionBuilder.BuildReportAsync();
                session.TrailId = this.reservedSessionId;
                await this.sessionRepository.SaveAsync(session);
                config.Checksum = 0L;
                await this.requestParametersController.AddSessionIdAsync(session);
            }
            return session;
        }

        /// <summary>
        /// Every event in a batch gets the next consecutive number and the same SecondsSinceStart.
        /// For example, with the counter at 5, three entries are numbered 5, 6 and 7, and 8 is
        /// stored as the next counter. Each entry's size is added to TotalSize.
        /// </summary>
        public async Task AddEntriesAsync(IEnumerable<Snapshot.Trail.Event> entries)
        {
            Snapshot.Trail session = await this.GetSessionAsync(false);
            await this.sessionBuilder.SendReportAsync(session);
            // The config is reloaded here because GetSessionAsync may have saved a new current id
            // and reset the counters.
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail.Event entry;
            ulong nextNumber = this.GetEventCounter(session, config);
            Message sessionStart = session.Segment.Timestamp;
            DateTime now = DateTime.Now;
            // The elapsed time is computed once, before the loop, so all events in this batch
            // share it.
            ulong secondsSinceStart = TimeConverter.ToTimestamp(now) - sessionStart.Timestamp;
            using (IEnumerator<Snapshot.Trail.Event> enumerator = entries.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ulong number = nextNumber;
                    nextNumber = number + 1;
                    entry = enumerator.Current;
                    entry.Number = number;
                    entry.SecondsSinceStart = secondsSinceStart;
                    session.Events.Add(entry);
                    this.TotalSize += entry.CalculateSize();
                }
            }
            this.SetEventCounter(session, config, nextNumber);
            await this.configRepository.SaveAsync(config);
            if (this.TotalSize <= this.maxSize)
            {
                return;
            }
            await this.TrimToSizeAsync();
        }

        /// <summary>
        /// Keeps the reserved (target) and current trails by id while RemoveOldest shrinks the
        /// list. A total of zero means the caller supplied no size, so it is computed here. The
        /// kept trails are then re-added (emptied if they were removed), TotalSize is refreshed,
        /// and the repository is rewritten.
        /// </summary>
        private async Task TrimToSizeAsync(int total = 0)
        {
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail current = await this.GetSessionAsync(false);
            Snapshot.Trail target = await this.ResolveSessionAsync(config);
            List<ulong> ids = new List<ulong> { target.TrailId, current.TrailId };
            IList<Snapshot.Trail> sessions = await this.sessionRepository.GetAllAsync();
            List<Snapshot.Trail> list = sessions as List<Snapshot.Trail> ?? sessions.ToList();
            if (total == 0)
            {
                total = Snapshot.CreateSnapshot(list).CalculateSize();
            }
            int half = this.targetSize / 2;
            int previous = 0;
            // Stops when the size reaches half of targetSize, or when a pass leaves the size
            // unchanged (for example, an empty list) so the loop cannot spin forever.
            while ((total > half) && (total != previous))
            {
                this.RemoveOldest(ref list, ids);
                previous = total;
                total = Snapshot.CreateSnapshot(list).CalculateSize();
            }
            this.EnsureContains(list, target);
            this.EnsureContains(list, current);
            this.TotalSize = Snapshot.CreateSnapshot(list).CalculateSize();
            await this.SaveListAsync(list);
        }

        public async Task PreloadSessionAsync(bool needNewSession)
        {
            await this.GetSessionAsync(needNewSession);
        }

        /// <summary>
        /// Builds and stores a new trail and makes it current. Its id goes into Expiry, and both
        /// its event counter (Duration) and its pause time (Timestamp) are reset to zero. The
        /// config is saved and the id is registered with the parameters controller.
        /// </summary>
        private async Task<Snapshot.Trail> ResolveAndStoreSessionAsync(Record config)
        {
            Snapshot.Trail session = await this.sessionBuilder.BuildReportAsync();
            await this.sessionRepository.SaveAsync(session);
            config.Expiry = session.TrailId;
            config.Duration = 0L;
            config.Timestamp = 0L;
            await this.configRepository.SaveAsync(config);
            await this.requestParametersController.AddSessionIdAsync(session);
            return session;
        }

        /// <summary>
        /// Only the first call, while TotalSize is zero, measures the stored trails and trims them
        /// if they exceed targetSize. In that case the trails are re-read after trimming. Later
        /// calls return the repository contents without any size check.
        /// </summary>
        public async Task<IList<Snapshot.Trail>> LoadAllSessionsAsync()
        {
            IList<Snapshot.Trail> sessions = await this.sessionRepository.GetAllAsync();
            IList<Snapshot.Trail> list;
            if (this.TotalSize != 0)
            {
                list = sessions;
            }
            else
            {
                List<Snapshot.Trail> sessionList = sessions as List<Snapshot.Trail> ?? sessions.ToList();
                this.TotalSize = Snapshot.CreateSnapshot(sessionList).CalculateSize();
                if (this.TotalSize <= this.targetSize)
                {
                    list = sessions;
                }
                else
                {
                    await this.TrimToSizeAsync(this.TotalSize);
                    list = await this.sessionRepository.GetAllAsync();
                }
            }
            return list;
        }

        public async Task<Dictionary<ulong, string>> LoadRequestParametersAsync()
        {
            return await this.requestParametersController.GetSessionsAsync();
        }

        /// <summary>
        /// Saves the repository first, then stores the session parameters.
        /// </summary>
        public async Task StoreAsync()
        {
            await this.sessionRepository.Save();
            await this.requestParametersController.StoreSessionsAsync();
        }

        /// <summary>
        /// Resets the parameters controller synchronously, then returns the repository's clear task
        /// without awaiting it.
        /// </summary>
        public Task ResetAsync()
        {
            this.requestParametersController.Reset();
            return this.sessionRepository.ClearAsync();
        }

        /// <summary>
        /// The current trail's counter lives in config.Duration and the reserved trail's in
        /// config.Checksum. The current id is checked first, so it wins if both ids match. Any
        /// other trail starts at zero.
        /// </summary>
        private ulong GetEventCounter(Snapshot.Trail session, Record config)
        {
            ulong counter;
            ulong sessionId = session.TrailId;
            if (sessionId == config.Expiry)
            {
                counter = config.Duration;
            }
            else if (sessionId == this.reservedSessionId)
            {
                counter = config.Checksum;
            }
            else
            {
                counter = 0L;
            }
            return counter;
        }

        /// <summary>
        /// Mirrors GetEventCounter. A counter for a trail that is neither current nor reserved is
        /// not stored anywhere.
        /// </summary>
        private void SetEventCounter(Snapshot.Trail session, Record config, ulong counter)
        {
            ulong sessionId = session.TrailId;
            if (sessionId == config.Expiry)
            {
                config.Duration = counter;
            }
            else if (sessionId == this.reservedSessionId)
            {
                config.Checksum = counter;
            }
        }

        /// <summary>
        /// Treats the front of the list as oldest. With n &gt; 1 trails it removes the first n
        /// &gt;&gt; 1 (5 trails lose 2) and unregisters those not in keptIds. Kept trails are
        /// removed from the list too and are restored later by EnsureContains. With a single trail
        /// holding more than one event, it drops the first (n + 1) &gt;&gt; 1 events (5 events lose
        /// 3). Otherwise it removes the trail itself.
        /// </summary>
        private void RemoveOldest(ref List<Snapshot.Trail> sessions, List<ulong> keptIds)
        {
            int count = sessions.Count;
            if (count > 1)
            {
                for (int i = 0; i != count >> 1; i++)
                {
                    if (!keptIds.Contains(sessions[i].TrailId))
                    {
                        this.requestParametersController.RemoveSessionIdAsync(sessions[i]);
                    }
                }
                sessions.RemoveRange(0, count >> 1);
            }
            else if (count == 1)
            {
                Snapshot.Trail session = sessions[0];
                int eventCount = session.Events.Count;
                if (eventCount > 1)
                {
                    session.Events.RemoveRange(0, (eventCount + 1) >> 1);
                    return;
                }
                if (session.TrailId != this.reservedSessionId)
                {
                    this.requestParametersController.RemoveSessionIdAsync(session);
                }
                sessions.RemoveAt(0);
            }
        }

        /// <summary>
        /// Membership uses List.Contains, so it depends on the Equals the trail type defines.
        /// Events are cleared before re-adding so a trail dropped during pruning does not bring its
        /// removed events back.
        /// </summary>
        private void EnsureContains(List<Snapshot.Trail> sessions, Snapshot.Trail session)
        {
            if (!sessions.Contains(session))
            {
                session.Events.Clear();
                sessions.Add(session);
            }
        }

        /// <summary>
        /// Clearing first ensures that trails missing from the list are also deleted from storage.
        /// </summary>
        private async Task SaveListAsync(List<Snapshot.Trail> sessions)
        {
            await this.sessionRepository.ClearAsync();
            await this.SaveAllAsync(sessions);
        }

        /// <summary>
        /// trailId and eventNumber identify the last sent event. Earlier trails and events through
        /// that number are removed, and the matched trail is dropped if it ends up empty and is not
        /// kept. Nothing changes if trailId is not found.
        /// </summary>
        public async Task RemoveSentAsync(ulong trailId, ulong eventNumber)
        {
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail current = await this.GetSessionAsync(false);
            Snapshot.Trail reserved = await this.ResolveSessionAsync(config);
            IList<Snapshot.Trail> sessions = await this.LoadAllSessionsAsync();
            List<Snapshot.Trail> list = sessions as List<Snapshot.Trail> ?? sessions.ToList();
            if (list != null)
            {
                bool found;
                List<ulong> keptIds = new List<ulong> { reserved.TrailId, current.TrailId };
                found = await this.RemoveStaleAsync(list, trailId, keptIds);
                if (found)
                {
                    // After RemoveStaleAsync the matched trail sits at index 0.
                    Snapshot.Trail oldest = list[0];
                    this.RemoveEventsThrough(oldest, eventNumber);
                    if ((oldest.Events.Count == 0) && !keptIds.Contains(oldest.TrailId))
                    {
                        await this.requestParametersController.RemoveSessionIdAsync(oldest);
                        list.RemoveAt(0);
                    }
                    this.EnsureContains(list, reserved);
                    this.EnsureContains(list, current);
                    await this.SaveListAsync(list);
                }
            }
        }

        /// <summary>
        /// Finds the first trail with trailId and removes every trail before it. For example, ids
        /// [3, 7, 9] with trailId 9 give index 2, which removes 3 and 7. With no match, index
        /// equals Count, the method returns false, and the list is left untouched.
        /// </summary>
        private async Task<bool> RemoveStaleAsync(List<Snapshot.Trail> sessions, ulong trailId, List<ulong> keptIds)
        {
            bool found;
            int index = 0;
            foreach (Snapshot.Trail session in sessions)
            {
                if (session.TrailId == trailId)
                {
                    break;
                }
                index++;
            }
            if (index >= sessions.Count)
            {
                found = false;
            }
            else
            {
                for (int i = 0; i != index; i++)
                {
                    if (!keptIds.Contains(sessions[i].TrailId))
                    {
                        await this.requestParametersController.RemoveSessionIdAsync(sessions[i]);
                    }
                }
                sessions.RemoveRange(0, index);
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Removes events up to and including the first one numbered eventNumber. For example,
        /// numbers 4, 5, 6, 7 with eventNumber 5 give count 1, so two events are removed and 6, 7
        /// remain. With no match, nothing is removed.
        /// </summary>
        private void RemoveEventsThrough(Snapshot.Trail session, ulong eventNumber)
        {
            int count = 0;
            foreach (Snapshot.Trail.Event entry in session.Events)
            {
                if (entry.Number == eventNumber)
                {
                    break;
                }
                count++;
            }
            if (count < session.Events.Count)
            {
                session.Events.RemoveRange(0, count + 1);
            }
        }

        /// <summary>
        /// Saves trails one at a time in list order, awaiting each save before starting the next.
        /// </summary>
        private async Task SaveAllAsync(IList<Snapshot.Trail> sessions)
        {
            using (IEnumerator<Snapshot.Trail> enumerator = sessions.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Snapshot.Trail current = enumerator.Current;
                    await this.sessionRepository.SaveAsync(current);
                }
            }
        }
    }
}
