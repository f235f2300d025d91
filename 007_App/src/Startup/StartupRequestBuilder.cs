/*
 * Builds the URIs for two requests, a startup request and an identity request, by turning device,
 * product and stored configuration values into escaped key/value query strings. BuildQuery is the
 * one formatter; every public method feeds it a dictionary and resolves the result against a base
 * URI. Device and product details are fetched once and cached in fields, while the configuration
 * is reloaded on every call. GetIdentityUriAsync chains BuildIdentityQueryAsync into
 * GetSuffixedUriAsync, so the identity parameters follow the Title parameter in the final query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using App.Sessions;
using Serialization;
using Serialization.Records;
using Utilities;


namespace Startup
{
    [MessageContract]
    internal class StartupRequestBuilder : QueryBuilder
    {
        /// <summary>
        /// Protocol numbers sent as query parameters: 1 goes in the identity query, 2 in the
        /// startup query.
        /// </summary>
        const uint IdentityQueryVersion = 1;
        const uint StartupQueryVersion = 2;

        readonly HostProvider hostProvider;
        readonly ConfigRepository configRepository;
        readonly ProductInfoProvider productInfoProvider;
        readonly ApiKeyProvider apiKeyProvider;
        readonly DevicePropertiesProvider devicePropertiesProvider;

        /// <summary>
        /// Lazily filled caches. They are set on first use and then reused for the life of the
        /// builder; nothing resets them.
        /// </summary>
        ProductInfo productInfo;
        DeviceInfo deviceInfo;

        /// <summary>
        /// Each dependency is checked up front, so later methods can call them without null checks.
        /// </summary>
        public StartupRequestBuilder([NotNull]HostProvider metricaHostProvider, [NotNull]ConfigRepository configRepository, [NotNull]ProductInfoProvider productInfoProvider, [NotNull]ApiKeyProvider apiKeyProvider, [NotNull]DevicePropertiesProvider devicePropertiesProvider)
        {
            if (metricaHostProvider == null) {
                throw new ArgumentNullException(ErrorMessages.MetricaHostProviderName());
            }
            if (configRepository == null) {
                throw new ArgumentNullException(ErrorMessages.ConfigRepositoryName());
            }
            if (productInfoProvider == null) {
                throw new ArgumentNullException(ErrorMessages.ProductInfoProviderName());
            }
            if (apiKeyProvider == null) {
                throw new ArgumentNullException(ErrorMessages.ApiKeyProviderName());
            }
            if (devicePropertiesProvider == null) {
                throw new ArgumentNullException(ErrorMessages.DevicePropertiesProviderName());
            }

            this.hostProvider = metricaHostProvider;
            this.configRepository = configRepository;
            this.productInfoProvider = productInfoProvider;
            this.apiKeyProvider = apiKeyProvider;
            this.devicePropertiesProvider = devicePropertiesProvider;
        }

        public async Task<Uri> GetStartupUriAsync()
        {
            // Config is loaded fresh each time, unlike the cached device info.
            var deviceInfo = await this.GetDeviceInfoAsync();
            var startupConfig = await this.configRepository.LoadAsync();

            var queryParameters = new Dictionary<string, object>() {
                {ErrorMessages.DeviceTypeKey(), deviceInfo.DeviceType},
                {ErrorMessages.ProtocolVersionKey(), StartupQueryVersion},
                {ErrorMessages.LocaleKey(), CultureInfo.CurrentUICulture.ToString()},
                {ErrorMessages.ModelKey(), deviceInfo.GetModel()},
                {ErrorMessages.EncodedInstallationIdKey(), StringEncoder.Encode(AppEnvironment.GetInstallationId())},
                {ErrorMessages.InstallationIdKey(), AppEnvironment.GetInstallationId().ToString()},
                {ErrorMessages.ManufacturerKey(), deviceInfo.GetManufacturer()},
                {ErrorMessages.OsVersionKey(), deviceInfo.GetOsVersion()},
                {ErrorMessages.OsNameKey(), deviceInfo.GetOsName()},
                {ErrorMessages.ScreenWidthKey(), deviceInfo.GetScreenWidth()},
                {ErrorMessages.ScreenHeightKey(), deviceInfo.GetScreenHeight()},
            };

            // Title is added only when it has content; BuildQuery would also drop a blank value.
            if (string.IsNullOrWhiteSpace(startupConfig.Title) == false)
            {
                queryParameters.Add(ErrorMessages.TitleKey(), startupConfig.Title);
            }

            var hostUrl = startupConfig.Owner;

            // A non-blank Owner in the stored config overrides the provider's endpoint; a
            // malformed Owner makes the Uri constructor throw.
            var baseUri = string.IsNullOrWhiteSpace(hostUrl) ? this.hostProvider.GetEndpointUri() : new Uri(hostUrl);
            // The built string is resolved relative to baseUri by the Uri(Uri, string)
            // constructor.
            return new Uri(baseUri, this.BuildQuery(ErrorMessages.StartupPath(), queryParameters));
        }

        /// <summary>
        /// Writes path, then key, separator, escaped value and parameter separator for each entry,
        /// in dictionary enumeration order. Entries whose value is null or whose ToString() is
        /// blank are skipped entirely, key included.
        /// </summary>
        private string BuildQuery(string path, Dictionary<string, object> parameters)
        {
            var builder = new StringBuilder(path);
            var hasParameters = false;
            foreach (var parameter in parameters) {
                if (parameter.Value == null || string.IsNullOrWhiteSpace(parameter.Value.ToString())) {
                    continue;
                }
                builder.Append(parameter.Key);
                builder.Append(ErrorMessages.KeyValueSeparator());
                // Values are turned to text with ToString(), so numbers passed unformatted use the
                // current culture's formatting.
                builder.Append(Uri.EscapeDataString(parameter.Value.ToString()));
                builder.Append(ErrorMessages.ParameterSeparator());

                hasParameters = true;
            }

            // Removes exactly one character, the parameter separator written after the last pair.
            // If nothing was appended, the path is returned unchanged.
            if (hasParameters) {
                builder.Remove(builder.Length - 1, 1);
            }

            return builder.ToString();
        }

        /// <summary>
        /// The identity query becomes the suffix, so it is joined after the Title parameter.
        /// </summary>
        public async Task<Uri> GetIdentityUriAsync()
        {
            var identityQuery = await this.BuildIdentityQueryAsync();

            return await this.GetSuffixedUriAsync(identityQuery);
        }

        /// <summary>
        /// Needs a non-blank Label in the stored config as the host, or throws
        /// MissingHostException. Title is the only built parameter; if it is blank, BuildQuery
        /// returns just the identity path and the separator plus suffix follow it directly.
        /// </summary>
        public async Task<Uri> GetSuffixedUriAsync(string suffix)
        {
            // Fills the product cache and, below, the device cache, even though only the config is
            // read to build this URI.
            if (this.productInfo == null)
            {
                this.productInfo = await this.productInfoProvider.GetProductInfoAsync();
            }

            await this.GetDeviceInfoAsync();
            var startupConfig = await this.configRepository.LoadAsync();

            var hostUrl = startupConfig.Label;
            if (string.IsNullOrWhiteSpace(hostUrl)) {
                throw new MissingHostException();
            }

            var configParameters = new Dictionary<string, object> {
                {ErrorMessages.TitleKey(), startupConfig.Title},
            };
            var query = this.BuildQuery(ErrorMessages.IdentityPath(), configParameters);
            if (string.IsNullOrWhiteSpace(suffix) == false)
            {
                query = query + ErrorMessages.ParameterSeparator() + suffix;
            }

            var baseUri = new Uri(hostUrl);
            return new Uri(baseUri, query);
        }

        /// <summary>
        /// The version comes from the stored Location when it is set, otherwise from the product's
        /// AppVersion. The build part of that version becomes a separate parameter.
        /// </summary>
        public async Task<string> BuildIdentityQueryAsync()
        {
            var productInfo = this.productInfo ?? (this.productInfo = await this.productInfoProvider.GetProductInfoAsync());
            var deviceInfo = await this.GetDeviceInfoAsync();
            var startupConfig = await this.configRepository.LoadAsync();

            string appVersion = null;
            var buildNumber = -1;
            string buildNumberText = null;
            if (string.IsNullOrWhiteSpace(startupConfig.Location)) {
                appVersion = productInfo.AppVersion.ToString();
                buildNumber = productInfo.AppVersion.Build;
            } else {
                appVersion = startupConfig.Location;

                // Location must parse as a Version, or the constructor throws. For example,
                // "2.5.7" gives Build 7, while "2.5" gives Build -1.
                var version = new Version(startupConfig.Location);
                buildNumber = version.Build;
            }

            // A Build of -1 leaves buildNumberText null, so BuildQuery omits the build number
            // parameter.
            if (buildNumber >= 0) {
                buildNumberText = buildNumber.ToString();
            }

            // Screen sizes and DPI are formatted with the invariant culture, so they do not vary
            // with the user's locale. The locale itself is still sent from CurrentUICulture.
            var parameters = new Dictionary<string, object> {
                {ErrorMessages.DeviceTypeKey(), deviceInfo.DeviceType},
                {ErrorMessages.ModelKey(), deviceInfo.GetModel()},
                {ErrorMessages.AppVersionKey(), appVersion},
                {ErrorMessages.BuildNumberKey(), buildNumberText},
                {ErrorMessages.EncodedInstallationIdKey(), StringEncoder.Encode(AppEnvironment.GetInstallationId())},
                {ErrorMessages.ApiKeyKey(), this.apiKeyProvider.GetApiKey()},
                {ErrorMessages.AppIdKey(), productInfo.Label},
                {ErrorMessages.ManufacturerKey(), deviceInfo.GetManufacturer()},
                {ErrorMessages.OsVersionKey(), deviceInfo.GetOsVersion()},
                {ErrorMessages.OsNameKey(), deviceInfo.GetOsName()},
                {ErrorMessages.ScreenWidthKey(), deviceInfo.GetScreenWidth().ToString(CultureInfo.InvariantCulture)},
                {ErrorMessages.ScreenHeightKey(), deviceInfo.GetScreenHeight().ToString(CultureInfo.InvariantCulture)},
                {ErrorMessages.ScreenFormatKey(), deviceInfo.GetScreenFormat()},
                {ErrorMessages.ScreenDpiKey(), deviceInfo.GetScreenDpi().ToString(CultureInfo.InvariantCulture)},
                {ErrorMessages.LocaleKey(), CultureInfo.CurrentUICulture.ToString()},
                {ErrorMessages.QueryVersionKey(), IdentityQueryVersion},
            };

            return this.BuildQuery(ErrorMessages.IdentityQueryPrefix(), parameters);
        }

        /// <summary>
        /// Returns the cached device info, fetching and storing it on the first call. Overlapping
        /// first calls may each fetch it.
        /// </summary>
        private async Task<DeviceInfo> GetDeviceInfoAsync()
        {
            return this.deviceInfo ?? (this.deviceInfo = await this.devicePropertiesProvider.GetDeviceInfoAsync());
        }
    }
}
