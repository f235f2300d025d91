/*
 * Fetches session settings from a startup endpoint and uploads recorded trails to per-trail
 * endpoints as gzip-compressed snapshots. The nested planner first cuts the trail list into runs
 * that share a URL, then halves any run or single trail whose snapshot is too large, and finally
 * resolves one URI per batch. UploadBatchesAsync sends the planned batches in order and stops at
 * the first one that still fails after retries. Both fetching and sending make up to three
 * attempts five seconds apart, and every request carries a header describing the library version
 * and the device, which is cached after its first lookup.
 */
using Ionic.Zlib;
using Serialization;
using Serialization.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App.Sessions
{
    /// <summary>
    /// Both network paths build a fresh HttpClient per request through CreateClientAsync, so the
    /// cached device info is the only state shared across calls.
    /// </summary>
    [MessageContract]
    internal class UploadService : ReportClient
    {
        /// <summary>
        /// Shared by fetch and send loops: three tries means at most two waits of retryDelay, about
        /// 10 seconds of waiting per operation.
        /// </summary>
        private const int MaxAttempts = 3;
        /// <summary>
        /// A batch snapshot must be strictly smaller than 262144 (256 × 1024), as measured by
        /// Snapshot.CalculateSize, or the planner splits it.
        /// </summary>
        private const int MaxBatchSize = 262144;
        private readonly QueryBuilder queryBuilder;
        private readonly SettingsSerializer settingsSerializer;
        private readonly DevicePropertiesProvider devicePropertiesProvider;
        /// <summary>
        /// Filled lazily by GetDeviceInfoHeaderAsync and then reused for every later request
        /// header.
        /// </summary>
        private DeviceInfo deviceInfo;
        private readonly TimeSpan retryDelay = TimeSpan.FromSeconds(5.0);
        /// <summary>
        /// Each dependency is checked for null here, so the rest of the class uses the fields
        /// without null checks.
        /// </summary>
        public UploadService([NotNull] QueryBuilder queryBuilder, [NotNull] SettingsSerializer startupSerializer, [NotNull] DevicePropertiesProvider devicePropertiesProvider)
        {
            if (queryBuilder == null)
            {
                throw new ArgumentNullException(Utilities.ErrorMessages.QueryBuilderParameter());
            }
            if (startupSerializer == null)
            {
                throw new ArgumentNullException(Utilities.ErrorMessages.StartupSerializerParameter());
            }
            if (devicePropertiesProvider == null)
            {
                throw new ArgumentNullException(Utilities.ErrorMessages.DevicePropertiesProviderParameter());
            }
            this.queryBuilder = queryBuilder;
            this.settingsSerializer = startupSerializer;
            this.devicePropertiesProvider = devicePropertiesProvider;
        }

        /// <summary>
        /// Returns null when every attempt failed or the caller's token was cancelled. Web and HTTP
        /// errors and cancellations from other tokens, such as a client timeout, lead to another
        /// try. If the token is cancelled during the wait between tries, Task.Delay throws and that
        /// exception reaches the caller instead of a null result.
        /// </summary>
        public async Task<ConfigResponse> FetchSettingsAsync(CancellationToken token)
        {
            Uri uri = await this.queryBuilder.GetStartupUriAsync();
            int attempts = 0;
            while (attempts < MaxAttempts)
            {
                try
                {
                    return await this.FetchResponseAsync(uri, token);
                }
                catch (Exception ex) when (ex is WebException || ex is HttpRequestException)
                {
                }
                catch (OperationCanceledException ex)
                {
                    if (ex.CancellationToken == token)
                    {
                        return null;
                    }
                }
                if (++attempts < MaxAttempts)
                {
                    await Task.Delay(this.retryDelay, token);
                }
            }
            return null;
        }

        /// <summary>
        /// A response is built even when deserialization yields null; the status code is still set
        /// while SessionId, ClientId, Token and DeviceId stay null.
        /// </summary>
        private ConfigResponse CreateResponse(Stream stream, HttpStatusCode statusCode)
        {
            SettingsDocument document = this.settingsSerializer.Deserialize(stream);
            string sessionId = (document == null) ? null : document.GetSessionId();
            string clientId = (document == null) ? null : document.GetClientId();
            string token = (document == null) ? null : document.GetToken();
            string deviceId = (document == null) ? null : document.GetDeviceId();
            ConfigResponse response = new ConfigResponse();
            response.SessionId = sessionId;
            response.StatusCode = statusCode;
            response.ClientId = clientId;
            response.Token = token;
            response.DeviceId = deviceId;
            return response;
        }

        /// <summary>
        /// The device header is added to DefaultRequestHeaders, so it goes on every request sent
        /// with this client.
        /// </summary>
        private async Task<HttpClient> CreateClientAsync()
        {
            HttpClient httpClient = new HttpClient();
            string deviceInfoHeader = await this.GetDeviceInfoHeaderAsync();
            httpClient.DefaultRequestHeaders.Add(Utilities.ErrorMessages.DeviceInfoHeader(), deviceInfoHeader);
            return httpClient;
        }

        /// <summary>
        /// The content stream is disposed before the response message, and CreateResponse reads it
        /// fully while both are still open.
        /// </summary>
        private async Task<ConfigResponse> FetchResponseAsync(Uri endpoint, CancellationToken token)
        {
            HttpClient httpClient = await this.CreateClientAsync();
            using (HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(endpoint, token))
            {
                using (Stream contentStream = await httpResponseMessage.Content.ReadAsStreamAsync())
                {
                    return this.CreateResponse(contentStream, httpResponseMessage.StatusCode);
                }
            }
        }

        /// <summary>
        /// Returns true once the server answers 200 or 400. A 400 also ends the retries, either as
        /// a status code or inside a WebException, so that batch is treated as delivered. Any other
        /// status, or any other exception, leads to another try. Cancellation of the caller's token
        /// returns false at once. A cancellation during the delay throws out of this method.
        /// </summary>
        private async Task<bool> TrySendAsync(Snapshot batch, Uri endpoint, CancellationToken token)
        {
            int attempts = 0;
            while (attempts < MaxAttempts && !token.IsCancellationRequested)
            {
                bool succeeded = false;
                try
                {
                    HttpStatusCode statusCode = await this.PostBatchAsync(endpoint, batch, token);
                    succeeded = statusCode == HttpStatusCode.OK || statusCode == HttpStatusCode.BadRequest;
                }
                catch (WebException ex)
                {
                    HttpWebResponse httpWebResponse = ex.Response as HttpWebResponse;
                    if (httpWebResponse != null)
                    {
                        succeeded = httpWebResponse.StatusCode == HttpStatusCode.BadRequest;
                    }
                }
                catch (OperationCanceledException canceled)
                {
                    if (canceled.CancellationToken == token)
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                }
                if (succeeded)
                {
                    return true;
                }
                if (++attempts < MaxAttempts)
                {
                    await Task.Delay(this.retryDelay, token);
                }
            }
            return false;
        }

        /// <summary>
        /// The header text comes from a format string filled with the library version, the device
        /// model and the OS version, in that order.
        /// </summary>
        private async Task<string> GetDeviceInfoHeaderAsync()
        {
            if (this.deviceInfo == null)
            {
                this.deviceInfo = await this.devicePropertiesProvider.GetDeviceInfoAsync();
            }
            DeviceInfo properties = this.deviceInfo;
            return string.Format(Utilities.ErrorMessages.DeviceInfoFormat(), AppEnvironment.GetLibraryVersion(), properties.GetModel(), properties.GetOsVersion());
        }

        /// <summary>
        /// Batches are sent strictly in order, and the loop stops at the first failure, so index
        /// ends as the number of batches sent. With four batches where the third fails, index is 2.
        /// batchGroups[1] then holds the last delivered trail. If all four succeed, index is 4 and
        /// index - 1 points at the final group. The result reports that trail's id and its last
        /// event number. When nothing was sent, or that trail has no events, these stay 0.
        /// </summary>
        public async Task<SendResult> UploadBatchesAsync(List<Snapshot.Trail> records, Dictionary<ulong, string> urlsById, CancellationToken token)
        {
            BatchPlanner planner = new BatchPlanner(records, urlsById, this.queryBuilder);
            List<List<Snapshot.Trail>> batchGroups;
            List<Snapshot> batchPayloads;
            List<Uri> batchUris;
            planner.PlanBatches(out batchGroups, out batchPayloads, out batchUris);
            bool anySucceeded = false;
            int index = 0;
            while (index < batchGroups.Count)
            {
                bool lastSucceeded = await this.TrySendAsync(batchPayloads[index], batchUris[index], token);
                anySucceeded |= lastSucceeded;
                if (!lastSucceeded)
                {
                    break;
                }
                index++;
            }
            ulong lastTrailId = 0uL;
            ulong lastEventNumber = 0uL;
            if (anySucceeded)
            {
                Snapshot.Trail lastTrail = Enumerable.Last<Snapshot.Trail>(batchGroups[index - 1]);
                lastTrailId = lastTrail.TrailId;
                if (lastTrail.Events.Count > 0)
                {
                    lastEventNumber = Enumerable.Last<Snapshot.Trail.Event>(lastTrail.Events).Number;
                }
            }
            return new SendResult(anySucceeded, lastTrailId, lastEventNumber);
        }

        /// <summary>
        /// The snapshot is compressed into memory first and rewound to position 0, so StreamContent
        /// sends it from the start. The encoding name set on the content headers tells the server
        /// how the body is compressed.
        /// </summary>
        private async Task<HttpStatusCode> PostBatchAsync(Uri endpoint, Snapshot batch, CancellationToken token)
        {
            HttpClient httpClient = await this.CreateClientAsync();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                UploadService.WriteCompressed(batch, memoryStream);
                memoryStream.Position = 0L;
                StreamContent streamContent = new StreamContent(memoryStream);
                streamContent.Headers.ContentEncoding.Add(Utilities.ErrorMessages.ContentEncoding());
                using (HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(endpoint, streamContent, token))
                {
                    return httpResponseMessage.StatusCode;
                }
            }
        }

        /// <summary>
        /// The GZipStream is opened with leaveOpen set to true, so disposing it writes the gzip
        /// trailer without closing the caller's MemoryStream, which PostBatchAsync still needs.
        /// </summary>
        private static void WriteCompressed(Snapshot batch, Stream output)
        {
            using (Stream stream = new GZipStream(output, CompressionMode.Compress, true))
            {
                Snapshot.WriteTo(stream, batch);
                stream.Flush();
            }
        }

        /// <summary>
        /// Keeps groups, payloads and uris as parallel lists, where entry i of each describes the
        /// same batch, and computes them at most once per instance.
        /// </summary>
        internal class BatchPlanner
        {
            private readonly List<Snapshot.Trail> records;
            private List<List<Snapshot.Trail>> groups;
            private List<Snapshot> payloads;
            private List<Uri> uris;
            private readonly Dictionary<ulong, string> urlsById;
            private readonly QueryBuilder queryBuilder;

            public BatchPlanner(List<Snapshot.Trail> records, Dictionary<ulong, string> urlsById, QueryBuilder queryBuilder)
            {
                this.records = records;
                this.urlsById = urlsById;
                this.queryBuilder = queryBuilder;
            }

            /// <summary>
            /// Planning runs only on the first call. Later calls hand back the same list instances,
            /// so changes the caller makes to them are visible to later calls.
            /// </summary>
            public void PlanBatches(out List<List<Snapshot.Trail>> batchGroups, out List<Snapshot> batchPayloads, out List<Uri> batchUris)
            {
                if (this.groups == null || this.payloads == null || this.uris == null)
                {
                    this.Plan();
                }
                batchGroups = this.groups;
                batchPayloads = this.payloads;
                batchUris = this.uris;
            }

            /// <summary>
            /// After each pass, payloads before index are filled and all later entries are still
            /// null. A group whose snapshot is too large is replaced by two smaller groups, and the
            /// same index is checked again. For example, a group of 5 trails becomes groups of 2
            /// and 3, and the group of 2 is measured next.
            /// </summary>
            private void Plan()
            {
                this.groups = new List<List<Snapshot.Trail>>();
                this.payloads = new List<Snapshot>();
                this.GroupByUrl();
                int index = 0;
                while (index < this.groups.Count)
                {
                    Snapshot snapshot = Snapshot.CreateSnapshot(this.groups[index]);
                    if (snapshot.CalculateSize() < MaxBatchSize)
                    {
                        this.payloads[index] = snapshot;
                        index++;
                    }
                    else
                    {
                        this.SplitGroup(index);
                    }
                }
                this.ResolveUris();
            }

            /// <summary>
            /// Each group takes its URI from its first trail. Every trail in a group shares one
            /// looked-up URL, because grouping uses equal URLs and splitting never mixes groups.
            /// </summary>
            private void ResolveUris()
            {
                this.uris = new List<Uri>(this.groups.Count);
                using (List<List<Snapshot.Trail>>.Enumerator enumerator = this.groups.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        List<Snapshot.Trail> current = enumerator.Current;
                        Uri uri = this.ResolveUri(current[0]);
                        this.uris.Add(uri);
                    }
                }
            }

            /// <summary>
            /// Only consecutive trails with the same URL are grouped, so URLs A, A, B, A give three
            /// groups: [A, A], [B], [A]. A trail with no entry in urlsById gets a null URL and is
            /// grouped with neighbouring trails that also have none. records[0] is read
            /// unconditionally, so records must hold at least one trail.
            /// </summary>
            private void GroupByUrl()
            {
                string url = this.LookupUrl(this.records[0]);
                int start = 0;
                int i = 1;
                while (i < this.records.Count)
                {
                    string nextUrl = this.LookupUrl(this.records[i]);
                    if (nextUrl != url)
                    {
                        this.groups.Add(this.records.GetRange(start, i - start));
                        this.payloads.Add(null);
                        start = i;
                        url = nextUrl;
                    }
                    i++;
                }
                this.groups.Add(this.records.GetRange(start, i - start));
                this.payloads.Add(null);
            }

            private string LookupUrl(Snapshot.Trail trail)
            {
                string result;
                if (!this.urlsById.TryGetValue(trail.TrailId, out result))
                {
                    return null;
                }
                return result;
            }

            /// <summary>
            /// A missing or empty URL falls back to the identity URI; otherwise the suffixed form
            /// of the trail's URL is used. The async builder calls are run on the thread pool and
            /// waited on synchronously, because planning is a synchronous method.
            /// </summary>
            private Uri ResolveUri(Snapshot.Trail trail)
            {
                string url = this.LookupUrl(trail);
                Uri uri = null;
                if (url != null && url.Length > 0)
                {
                    Task<Uri> task = Task.Run<Uri>(async delegate
                    {
                        uri = await this.queryBuilder.GetSuffixedUriAsync(url);
                        return uri;
                    });
                    task.Wait();
                }
                else
                {
                    Task<Uri> task = Task.Run<Uri>(async delegate
                    {
                        uri = await this.queryBuilder.GetIdentityUriAsync();
                        return uri;
                    });
                    task.Wait();
                }
                return uri;
            }

            /// <summary>
            /// Appending a null payload keeps payloads the same length as groups. Since every
            /// payload from index onward is still null, its position does not matter. A group of
            /// one trail cannot be halved by trails, so its events are split instead.
            /// </summary>
            private void SplitGroup(int index)
            {
                int count = this.groups[index].Count;
                if (count > 1)
                {
                    List<Snapshot.Trail> firstHalf = this.groups[index].GetRange(0, count / 2);
                    List<Snapshot.Trail> secondHalf = this.groups[index].GetRange(count / 2, count - count / 2);
                    this.groups[index] = firstHalf;
                    this.groups.Insert(index + 1, secondHalf);
                    this.payloads.Add(null);
                    return;
                }
                this.SplitTrail(index);
            }

            /// <summary>
            /// A trail with 5 events becomes two clones of the trail holding events 0–1 and 2–4.
            /// The first clone stays in this group, and the second goes into a new group right
            /// after it. A trail with a single event cannot shrink further, so its group is dropped
            /// from the plan and is never sent.
            /// </summary>
            private void SplitTrail(int index)
            {
                Snapshot.Trail trail = this.groups[index][0];
                int count = trail.Events.Count;
                if (count == 1)
                {
                    this.groups.RemoveAt(index);
                    return;
                }
                List<Snapshot.Trail.Event> firstEvents = trail.Events.GetRange(0, count / 2);
                List<Snapshot.Trail.Event> secondEvents = trail.Events.GetRange(count / 2, count - count / 2);
                Snapshot.Trail firstHalf = trail.Clone();
                Snapshot.Trail secondHalf = trail.Clone();
                firstHalf.Events = firstEvents;
                secondHalf.Events = secondEvents;
                this.groups[index][0] = firstHalf;
                List<Snapshot.Trail> secondGroup = new List<Snapshot.Trail>
                {
                    secondHalf
                };
                this.groups.Insert(index + 1, secondGroup);
                this.payloads.Add(null);
            }
        }
    }
}
