/*
 * The engine's own strings (parameter names, messages, storage keys, the report host, its paths,
 * query keys and headers), kept out of the code. Each member looks its value up by its own name in
 * a string resource named after its class, as a resource designer class does; this project ships no
 * such resource, so every member yields null here and what needs the values does not work.
 */
using System.Resources;
using System.Runtime.CompilerServices;

namespace Utilities
{
    /// <summary>
    /// Each accessor passes its own member name to CallerMemberName as the resource key, so
    /// renaming a member changes which string it reads.
    /// </summary>
    internal static class ErrorMessages
    {
        /// <summary>
        /// Built from this type, the manager looks in the same assembly for a resource named after
        /// the type's full name; it is created once and shared by every member.
        /// </summary>
        private static readonly ResourceManager Strings = new ResourceManager(typeof(ErrorMessages));

        /// <summary>
        /// Shared with the Resources class below, so both turn a missing resource set into null
        /// instead of an exception. Other exceptions from GetString still propagate, and a resource
        /// set that lacks the name also gives null, as GetString does.
        /// </summary>
        internal static string Get(ResourceManager strings, string name)
        {
            try { return strings.GetString(name); }
            catch (MissingManifestResourceException) { return null; }
        }

        /// <summary>
        /// CallerMemberName fills name only when the caller passes nothing, so S() inside Storage()
        /// looks up Storage, while an explicit argument would override that.
        /// </summary>
        private static string S([CallerMemberName] string name = null) => Get(Strings, name);

        /// <summary>
        /// No value is cached in this class, so each call repeats the lookup.
        /// </summary>
        public static string Storage() => S();
        public static string SessionsKey() => S();
        public static string QueryBuilderParameter() => S();
        public static string StartupSerializerParameter() => S();
        public static string DevicePropertiesProviderParameter() => S();
        public static string DeviceInfoHeader() => S();
        public static string DeviceInfoFormat() => S();
        public static string ContentEncoding() => S();
        public static string EndpointUrl() => S();
        public static string m() => S();
        public static string N() => S();
        public static string J() => S();
        public static string j() => S();
        public static string K() => S();
        public static string k() => S();
        public static string h() => S();
        public static string H() => S();
        public static string M() => S();
        public static string L() => S();
        public static string l() => S();
        public static string MetricaHostProviderName() => S();
        public static string ConfigRepositoryName() => S();
        public static string ProductInfoProviderName() => S();
        public static string ApiKeyProviderName() => S();
        public static string DevicePropertiesProviderName() => S();
        public static string DeviceTypeKey() => S();
        public static string ProtocolVersionKey() => S();
        public static string LocaleKey() => S();
        public static string ModelKey() => S();
        public static string EncodedInstallationIdKey() => S();
        public static string InstallationIdKey() => S();
        public static string ManufacturerKey() => S();
        public static string OsVersionKey() => S();
        public static string OsNameKey() => S();
        public static string ScreenWidthKey() => S();
        public static string ScreenHeightKey() => S();
        public static string TitleKey() => S();
        public static string StartupPath() => S();
        public static string KeyValueSeparator() => S();
        public static string ParameterSeparator() => S();
        public static string IdentityPath() => S();
        public static string AppVersionKey() => S();
        public static string BuildNumberKey() => S();
        public static string ApiKeyKey() => S();
        public static string AppIdKey() => S();
        public static string ScreenFormatKey() => S();
        public static string ScreenDpiKey() => S();
        public static string QueryVersionKey() => S();
        public static string IdentityQueryPrefix() => S();
        /// <summary>
        /// Properties use the same lookup, because CallerMemberName in a property getter yields the
        /// property name, so InvalidFieldTag reads the key InvalidFieldTag.
        /// </summary>
        public static string InvalidFieldTag => S();
        public static string ReadPastEnd => S();
        public static string RequiredFieldMissing => S();
        public static string StartedField => S();
        public static string SegmentField => S();
        public static string TimestampField => S();
        public static string NameField => S();
        public static string KeyField => S();
    }
}

namespace Resources
{
    /// <summary>
    /// Same pattern with its own manager, so its keys are looked up in a resource named after this
    /// class, apart from the Utilities one even though both share the short name.
    /// </summary>
    internal static class ErrorMessages
    {
        private static readonly System.Resources.ResourceManager Strings = new System.Resources.ResourceManager(typeof(ErrorMessages));

        /// <summary>
        /// Delegates to the shared Get, so a missing resource set gives null here too.
        /// </summary>
        private static string S([CallerMemberName] string name = null) => Utilities.ErrorMessages.Get(Strings, name);

        public static string Text21 => S();
        public static string Text52 => S();
        public static string Text53 => S();
        public static string Text54 => S();
        public static string Text55 => S();
        public static string Text56 => S();
    }
}
