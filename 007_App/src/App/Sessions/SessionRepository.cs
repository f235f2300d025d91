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

		public async Task Add2(Snapshot.Trail session)
		{
			IList<Snapshot.Trail> result = await this.GetAll();
			result.Add(session);
		}

		public async Task<Snapshot.Trail> FindById(ulong id)
		{
			IdFilter filter = new IdFilter();
			filter.Id = id;
			IList<Snapshot.Trail> all = await this.GetAll();
			return all.FirstOrDefault(new Func<Snapshot.Trail, bool>(filter.Matches));
		}

		public async Task<IList<Snapshot.Trail>> GetAll()
		{
			if (this.sessions != null)
			{
				return this.sessions;
			}
			List<Snapshot.Trail> cached = await this.storage.Load(Utilities.ErrorMessages.SessionsKey());
			return this.sessions = cached ?? new List<Snapshot.Trail>();
		}

		public async Task Core()
		{
			await this.storage.Delete(Utilities.ErrorMessages.SessionsKey());
			this.sessions = new List<Snapshot.Trail>();
		}

		public async Task Save()
		{
			List<Snapshot.Trail> current = this.sessions;
			if (current != null)
			{
				await this.storage.Save(Utilities.ErrorMessages.SessionsKey(), current);
			}
		}

		private sealed class IdFilter
		{
			public ulong Id;

			public bool Matches(Snapshot.Trail session)
			{
				return session.TrailId() == this.Id;
			}
		}
	}
}
