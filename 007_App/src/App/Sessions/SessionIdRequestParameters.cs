/*
 * Keeps a map from trail IDs to identity query strings, loaded lazily from storage under one key
 * and cached in memory. Adding, removing and reading all use the same cached dictionary, so
 * changes stay in memory until StoreSessionsAsync writes the whole map back, and Reset empties the
 * cache and deletes the stored entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serialization;
// ReSharper disable CheckNamespace

namespace App.Sessions
{
    internal class SessionIdRequestParameters : ISessionParametersSource
    {
        private const string Key = "Yandex.Bramelin.SessionIDsToRequestParameters";

        private readonly IStorage<Dictionary<ulong, string>> storage;
        /// <summary>
        /// Null until the first load; LoadSessionsAsync then fills it once, and every later call
        /// returns this same instance.
        /// </summary>
        private Dictionary<ulong, string> cachedSessions;
        private readonly QueryBuilder queryBuilder;

        public SessionIdRequestParameters([NotNull]IStorage<Dictionary<ulong, string>> sessionsRequestParametersStorage, [NotNull]QueryBuilder queryBuilder)
        {
            if (sessionsRequestParametersStorage == null)
            {
                throw new ArgumentNullException(nameof(sessionsRequestParametersStorage));
            }

            if (queryBuilder == null)
            {
                throw new ArgumentNullException(nameof(queryBuilder));
            }

            this.storage = sessionsRequestParametersStorage;
            this.queryBuilder = queryBuilder;
        }

        public async Task AddSessionIdAsync(Snapshot.Trail trail)
        {
            var collection = await this.LoadSessionsAsync();
            // An ID that is already present keeps its first query, so adding it again builds no
            // new one.
            if (collection.ContainsKey(trail.TrailId))
            {
                return;
            }
            string query;
            try { query = await this.queryBuilder.BuildIdentityQueryAsync(); }
            catch (Exception) { return; } // no query (e.g. its keys are not shipped): the session is sent with a fresh one
            collection.Add(trail.TrailId, query);
        }

        public async Task RemoveSessionIdAsync(Snapshot.Trail trail)
        {
            var collection = await this.LoadSessionsAsync();
            collection.Remove(trail.TrailId);
        }

        public async Task<Dictionary<ulong, string>> GetSessionsAsync()
        {
            var collection = await this.LoadSessionsAsync();
            // Returns a copy, so callers can change the result without touching the cache.
            return new Dictionary<ulong, string>(collection);
        }

        public async Task StoreSessionsAsync()
        {
            var collection = await this.LoadSessionsAsync();
            await this.storage.SaveAsync(Key, collection);
        }

        public void Reset()
        {
            // Set to an empty dictionary rather than null, so the next load uses it and does not
            // read the deleted entry back from storage.
            this.cachedSessions = new Dictionary<ulong, string>();
            this.storage.DeleteFileAsync(Key);
        }

        private async Task<Dictionary<ulong, string>> LoadSessionsAsync()
        {
            if (this.cachedSessions == null)
            {
                // When storage returns null, an empty map takes its place.
                this.cachedSessions = await this.storage.LoadAsync(Key) ?? new Dictionary<ulong, string>();
            }

            return this.cachedSessions;
        }
    }
}
