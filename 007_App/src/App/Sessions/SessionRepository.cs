/*
 * Keeps session trails in a lazily loaded in-memory list backed by a storage object. The first
 * read loads the list from storage, or starts an empty one if storage returns null. Later reads
 * and additions share that same list, and only Save writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serialization;

namespace App.Sessions
{
	internal class SessionRepository : RepositoryBase
	{
		private const string StorageKey = "Yandex.Metrica.Sessions";

		private readonly IStorage<List<Snapshot.Trail>> storage;

		[CanBeNull]
		private List<Snapshot.Trail> sessions;

		public SessionRepository([NotNull] IStorage<List<Snapshot.Trail>> storage)
		{
			if (storage == null)
			{
				throw new ArgumentNullException(Utilities.ErrorMessages.Storage());
			}
			this.storage = storage;
		}

		public override async Task SaveAsync(Snapshot.Trail session)
		{
			// The trail is added to the cached list only; storage sees it after Save runs.
			IList<Snapshot.Trail> result = await this.GetAllAsync();
			result.Add(session);
		}

		public override async Task<Snapshot.Trail> GetAsync(ulong id)
		{
			IdFilter filter = new IdFilter();
			filter.Id = id;
			IList<Snapshot.Trail> all = await this.GetAllAsync();
			// Yields the default value when no trail has a matching id.
			return all.FirstOrDefault(new Func<Snapshot.Trail, bool>(filter.Matches));
		}

		public override async Task<IList<Snapshot.Trail>> GetAllAsync()
		{
			// The cached list itself is returned, so every caller shares and mutates one instance.
			if (this.sessions != null)
			{
				return this.sessions;
			}
			List<Snapshot.Trail> cached = await this.storage.LoadAsync(Utilities.ErrorMessages.SessionsKey());
			return this.sessions = cached ?? new List<Snapshot.Trail>();
		}

		public override async Task ClearAsync()
		{
			await this.storage.DeleteFileAsync(Utilities.ErrorMessages.SessionsKey());
			// An empty list rather than null keeps the next read from loading storage again.
			this.sessions = new List<Snapshot.Trail>();
		}

		public override async Task Save()
		{
			List<Snapshot.Trail> current = this.sessions;
			// If nothing was ever loaded, storage is left untouched.
			if (current != null)
			{
				await this.storage.SaveAsync(Utilities.ErrorMessages.SessionsKey(), current);
			}
		}

		private sealed class IdFilter
		{
			public ulong Id;

			public bool Matches(Snapshot.Trail session)
			{
				return session.TrailId == this.Id;
			}
		}
	}
}
