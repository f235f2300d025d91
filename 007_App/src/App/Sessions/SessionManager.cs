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
        // Fields
        private readonly TimeSpan sessionTimeout = TimeSpan.FromMinutes(10.0);
        private readonly int maxSize = 0x300000;
        private readonly int targetSize = 0x200000;
        private readonly IItemProvider sessionBuilder;
        private readonly ConfigRepository configRepository;
        private readonly RepositoryBase sessionRepository;
        private readonly ISessionParametersSource requestParametersController;
        private readonly ulong reservedSessionId;

        private int TotalSize { get; set; }

        // Methods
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

        private async Task<Snapshot.Trail> GetSessionAsync(bool needNewSession = false)
        {
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail d;
            if (needNewSession)
            {
                d = await this.ResolveAndStoreSessionAsync(config);
            }
            else
            {
                ulong num = config.Expiry;
                ulong num2 = config.Timestamp;
                DateTime time = TimeConverter.ToDateTime(num2);
                Snapshot.Trail session = null;
                bool expired = (num2 != 0L) && ((DateTime.UtcNow - time) > this.sessionTimeout);
                if (expired)
                {
                    if (config.IsHidden)
                    {
                        session = await this.ResolveSessionAsync(config);
                    }
                }
                else if (num > 0L)
                {
                    session = await this.sessionRepository.GetAsync(num);
                }
                if (session == null)
                {
                    session = await this.ResolveAndStoreSessionAsync(config);
                }
                d = session;
            }
            return d;
        }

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

        public async Task AddEntriesAsync(IEnumerable<Snapshot.Trail.Event> entries)
        {
            Snapshot.Trail session = await this.GetSessionAsync(false);
            await this.sessionBuilder.SendReportAsync(session);
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail.Event c;
            ulong num = this.GetEventCounter(session, config);
            Message sd = session.Segment.Timestamp;
            DateTime date = DateTime.Now;
            ulong num3 = TimeConverter.ToTimestamp(date) - sd.Timestamp;
            using (IEnumerator<Snapshot.Trail.Event> enumerator = entries.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ulong num2 = num;
                    num = num2 + 1;
                    c = enumerator.Current;
                    c.Number = num2;
                    c.SecondsSinceStart = num3;
                    session.Events.Add(c);
                    this.TotalSize += c.CalculateSize();
                }
            }
            this.SetEventCounter(session, config, num);
            await this.configRepository.SaveAsync(config);
            if (this.TotalSize <= this.maxSize)
            {
                return;
            }
            await this.TrimToSizeAsync();
        }

        private async Task TrimToSizeAsync(int total = 0)
        {
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail current = await this.GetSessionAsync(false);
            Snapshot.Trail target = await this.ResolveSessionAsync(config);
            List<ulong> ids = new List<ulong> { target.TrailId, current.TrailId };
            IList<Snapshot.Trail> enumerable = await this.sessionRepository.GetAllAsync();
            List<Snapshot.Trail> list = enumerable as List<Snapshot.Trail> ?? enumerable.ToList();
            if (total == 0)
            {
                total = Snapshot.CreateSnapshot(list).CalculateSize();
            }
            int half = this.targetSize / 2;
            int previous = 0;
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

        public async Task PreloadSessionAsync(bool b)
        {
            await this.GetSessionAsync(b);
        }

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
                List<Snapshot.Trail> list2 = sessions as List<Snapshot.Trail> ?? sessions.ToList();
                this.TotalSize = Snapshot.CreateSnapshot(list2).CalculateSize();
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

        public async Task<Dictionary<ulong, string>> LoadNamesAsync()
        {
            return await this.requestParametersController.GetSessionsAsync();
        }

        public async Task StoreAsync()
        {
            await this.sessionRepository.Save();
            await this.requestParametersController.StoreSessionsAsync();
        }

        public Task ResetAsync()
        {
            this.requestParametersController.Reset();
            return this.sessionRepository.ClearAsync();
        }

        private ulong GetEventCounter(Snapshot.Trail session, Record config)
        {
            ulong num2;
            ulong num = session.TrailId;
            if (num == config.Expiry)
            {
                num2 = config.Duration;
            }
            else if (num == this.reservedSessionId)
            {
                num2 = config.Checksum;
            }
            else
            {
                num2 = 0L;
            }
            return num2;
        }

        private void SetEventCounter(Snapshot.Trail session, Record config, ulong i)
        {
            ulong num = session.TrailId;
            if (num == config.Expiry)
            {
                config.Duration = i;
            }
            else if (num == this.reservedSessionId)
            {
                config.Checksum = i;
            }
        }

        private void RemoveOldest(ref List<Snapshot.Trail> sessions, List<ulong> recentParentIds)
        {
            int count = sessions.Count;
            if (count > 1)
            {
                for (int i = 0; i != count >> 1; i++)
                {
                    if (!recentParentIds.Contains(sessions[i].TrailId))
                    {
                        this.requestParametersController.RemoveSessionIdAsync(sessions[i]);
                    }
                }
                sessions.RemoveRange(0, count >> 1);
            }
            else if (count == 1)
            {
                Snapshot.Trail session = sessions[0];
                int num3 = session.Events.Count;
                if (num3 > 1)
                {
                    session.Events.RemoveRange(0, (num3 + 1) >> 1);
                    return;
                }
                if (session.TrailId != this.reservedSessionId)
                {
                    this.requestParametersController.RemoveSessionIdAsync(session);
                }
                sessions.RemoveAt(0);
            }
        }

        private void EnsureContains(List<Snapshot.Trail> sessions, Snapshot.Trail session)
        {
            if (!sessions.Contains(session))
            {
                session.Events.Clear();
                sessions.Add(session);
            }
        }

        private async Task SaveListAsync(List<Snapshot.Trail> sessions)
        {
            await this.sessionRepository.ClearAsync();
            await this.SaveAllAsync(sessions);
        }

        public async Task ReplaceSessionAsync(ulong parentId, ulong childId)
        {
            Record config = await this.configRepository.LoadAsync();
            Snapshot.Trail d2 = await this.GetSessionAsync(false);
            Snapshot.Trail d = await this.ResolveSessionAsync(config);
            IList<Snapshot.Trail> sessions = await this.LoadAllSessionsAsync();
            List<Snapshot.Trail> list = sessions as List<Snapshot.Trail> ?? sessions.ToList();
            if (list != null)
            {
                bool flag;
                List<ulong> recentChildIds = new List<ulong> { d.TrailId, d2.TrailId };
                flag = await this.RemoveStaleAsync(list, parentId, recentChildIds);
                if (flag)
                {
                    Snapshot.Trail d3 = list[0];
                    this.RemoveEventsThrough(d3, childId);
                    if ((d3.Events.Count == 0) && !recentChildIds.Contains(d3.TrailId))
                    {
                        await this.requestParametersController.RemoveSessionIdAsync(d3);
                        list.RemoveAt(0);
                    }
                    this.EnsureContains(list, d);
                    this.EnsureContains(list, d2);
                    await this.SaveListAsync(list);
                }
            }
        }

        private async Task<bool> RemoveStaleAsync(List<Snapshot.Trail> sessions, ulong parentId, List<ulong> recentParentIds)
        {
            bool b;
            int num3 = 0;
            foreach (Snapshot.Trail d in sessions)
            {
                if (d.TrailId == parentId)
                {
                    break;
                }
                num3++;
            }
            if (num3 >= sessions.Count)
            {
                b = false;
            }
            else
            {
                for (int num = 0; num != num3; num++)
                {
                    if (!recentParentIds.Contains(sessions[num].TrailId))
                    {
                        await this.requestParametersController.RemoveSessionIdAsync(sessions[num]);
                    }
                }
                sessions.RemoveRange(0, num3);
                b = true;
            }
            return b;
        }

        private void RemoveEventsThrough(Snapshot.Trail session, ulong childId)
        {
            int count = 0;
            foreach (Snapshot.Trail.Event g2 in session.Events)
            {
                if (g2.Number == childId)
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
