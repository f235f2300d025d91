/*
 * Decides whether the session configuration is ready. RefreshConfigAsync loads the stored record
 * and fetches settings through the report client when the stored title or label is blank or the
 * record's timestamp is more than a day old. It saves what an OK answer brings and reports ready
 * only when title and label are both non-blank afterwards. ConfigResponse carries that answer, and
 * ConfigEndpoint builds the endpoint URI from a string that ErrorMessages supplies.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Serialization;
using Serialization.Records;
using Utilities;
// ReSharper disable CheckNamespace

namespace App.Sessions
{
	internal class SessionUpdateChecker : StartupController
	{
		private readonly ReportClient reportClient;
		private readonly ConfigRepository configRepository;

		/// <summary>
		/// Both dependencies are required; a null for either throws ArgumentNullException before
		/// any field is set.
		/// </summary>
		public SessionUpdateChecker([NotNull]ReportClient BramelinClient, [NotNull]ConfigRepository configRepository)
		{
		    if (BramelinClient == null)
		    {
		        throw new System.ArgumentNullException(nameof(BramelinClient));
		    }

		    if (configRepository == null)
		    {
		        throw new System.ArgumentNullException(nameof(configRepository));
		    }

			this.reportClient = BramelinClient;
			this.configRepository = configRepository;
		}

		public async Task<bool> RefreshConfigAsync(CancellationToken cancellationToken)
		{
			Record config = await this.configRepository.LoadAsync();
			bool ready;
			// A Priority of zero means not ready at once, with no fetch and no save.
			if (config.Priority == 0u)
			{
				ready = false;
			}
		    else
		    {
		        // For example, a record stamped 25 hours ago is refetched even when its title and
		        // label are filled.
		        bool needsSettings = string.IsNullOrWhiteSpace(config.Title) ||
		                             string.IsNullOrWhiteSpace(config.Label) ||
		                             (DateTimeOffset.Now - TimeConverter.ToDateTime(config.Id)) > TimeSpan.FromDays(1.0);
		        if (needsSettings)
		        {
		            ConfigResponse response = await this.reportClient.FetchSettingsAsync(cancellationToken);
		            // A null or non-OK answer leaves the record unchanged and unsaved. An
		            // exception from the fetch is not caught and propagates to the caller.
		            if (response != null && response.StatusCode == HttpStatusCode.OK)
		            {
		                // Mapping: Title takes SessionId, Label takes DeviceId, Notes takes Token,
		                // and Id takes the current UTC time as a timestamp. ClientId is not
		                // stored.
		                config.Title = response.SessionId;
		                config.Id = TimeConverter.ToTimestamp(DateTime.UtcNow);
		                config.Label = response.DeviceId;
		                config.Notes = response.Token;
		                await this.configRepository.SaveAsync(config);
		            }
		        }

		        // Checked again after the fetch, so a failed fetch still gives ready when the old
		        // title and label were set but only out of date.
		        needsSettings = string.IsNullOrWhiteSpace(config.Title) || string.IsNullOrWhiteSpace(config.Label);
		        ready = !needsSettings;
		    }
            return ready;
        }
    }

	internal class ConfigResponse
	{
		private System.Net.HttpStatusCode statusCode;
		private string sessionId;
		private string clientId;
		private string deviceId;
		private string token;

		public HttpStatusCode StatusCode
		{
			get { return this.statusCode; }
			set { this.statusCode = value; }
		}

		public string SessionId
		{
			get { return this.sessionId; }
			set { this.sessionId = value; }
		}

		public string ClientId
		{
			get { return this.clientId; }
			set { this.clientId = value; }
		}

		public string DeviceId
		{
			get { return this.deviceId; }
			set { this.deviceId = value; }
		}

		public string Token
		{
			get { return this.token; }
			set { this.token = value; }
		}
	}

	internal class ConfigEndpoint : HostProvider
	{
		public Uri GetEndpointUri()
		{
		    return new Uri(ErrorMessages.EndpointUrl());
		}
	}
}
