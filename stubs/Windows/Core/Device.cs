// Stand-in for device and OS features: settings, Windows.System, Security, Globalization, Geolocation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows
{
    internal static class Env
    {
        internal static string Get(string name, string def = "")
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? def : v;
        }
        internal static string[] List(string name, char sep = ',') => Get(name).Split(sep, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        internal static string Dir(params string[] parts) { var d = Path.Combine(parts); Directory.CreateDirectory(d); return d; }
        internal static readonly string Root = Dir(Path.GetFullPath(Get("WINRT_APPDATA", "appdata")));
        internal static readonly string Lang = Get("WINRT_LANGUAGE", "en-US");
        internal static void Log(string s) => Console.Error.WriteLine("[winrt] " + s);

        // Phone paths (C:\Data\Users\Public, D:\) and relative paths map to folders under the storage root.
        internal static string Map(string p)
        {
            foreach (var (pre, sub) in new[] { (@"C:\Data\Users\Public", "Public"), (@"D:\", "SDCard") })
                if (p.StartsWith(pre, StringComparison.OrdinalIgnoreCase)) p = Path.Combine(Dir(Root, sub), p.Substring(pre.Length).TrimStart('\\'));
            if (Path.DirectorySeparatorChar != '\\') p = p.Replace('\\', '/');
            return Path.TrimEndingDirectorySeparator(Path.GetFullPath(p, Root));
        }
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        /// <summary>
        /// Both methods only log the target and report success; Windows hands the URI or file to
        /// another app and reports whether that launch worked.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri) { Env.Log("Launcher opens " + uri); return Task.FromResult(true); }
        public static Task<bool> LaunchFileAsync(IStorageFile file) { Env.Log("Launcher opens " + file.Path); return Task.FromResult(true); }
    }
}

namespace Windows.System.Display
{
    public sealed class DisplayRequest
    {
        /// <summary>
        /// Neither method does anything here, so unlike Windows the screen is not kept on.
        /// </summary>
        public void RequestActive() { }
        public void RequestRelease() { }
    }
}

namespace Windows.System.Profile
{
    public sealed class HardwareToken
    {
        internal HardwareToken(IBuffer id) { Id = id; }
        public IBuffer Id { get; }
    }

    public static class HardwareIdentification
    {
        /// <summary>
        /// The nonce is ignored, and the token is 16 random bytes saved once under the storage root
        /// rather than hardware-derived data as in Windows.
        /// </summary>
        public static HardwareToken GetPackageSpecificToken(IBuffer nonce)
        {
            var f = Path.Combine(Env.Root, "device-id");
            lock (typeof(HardwareIdentification)) if (!File.Exists(f)) File.WriteAllBytes(f, RandomNumberGenerator.GetBytes(16));
            return new HardwareToken(File.ReadAllBytes(f).AsBuffer());
        }
    }
}

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static string EncodeToHexString(IBuffer buffer) => Convert.ToHexStringLower(buffer.ToArray());
    }
}

namespace Windows.Security.Cryptography.Core
{
    public sealed class HashAlgorithmProvider
    {
        readonly HashAlgorithmName n;
        HashAlgorithmProvider(string name) { n = new HashAlgorithmName(name.ToUpperInvariant()); }
        public static HashAlgorithmProvider OpenAlgorithm(string algorithm) => new HashAlgorithmProvider(algorithm);
        public IBuffer HashData(IBuffer data)
        {
            using var h = IncrementalHash.CreateHash(n);
            h.AppendData(data.ToArray());
            return h.GetHashAndReset().AsBuffer();
        }
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    public sealed class EasClientDeviceInformation
    {
        public string FriendlyName => Env.Get("WINRT_DEVICE_NAME", Environment.MachineName);
        public string OperatingSystem => "WindowsPhone";
        /// <summary>
        /// Fixed names here, and both version properties give the host OS version, where Windows
        /// reports the device's own values.
        /// </summary>
        public string SystemManufacturer => "Stand-in";
        public string SystemProductName => "Device";
        public string SystemHardwareVersion => Environment.OSVersion.Version.ToString();
        public string SystemFirmwareVersion => Environment.OSVersion.Version.ToString();
    }
}

namespace Windows.Globalization
{
    public static class ApplicationLanguages
    {
        public static IReadOnlyList<string> Languages => new[] { Env.Lang };
    }

    public static class Language
    {
        public static string CurrentInputMethodLanguageTag => Env.Lang;
    }

    public sealed class GeographicRegion
    {
        public string Code { get; } = Env.Get("WINRT_REGION", "US");
        public string DisplayName { get { try { return new RegionInfo(Code).EnglishName; } catch (Exception) { return Code; } } }
    }
}

namespace Windows.Globalization.Collation
{
    public sealed class CharacterGroupings
    {
        public string Lookup(string text) => string.IsNullOrEmpty(text) ? "" : char.IsLetter(text[0]) ? char.ToUpperInvariant(text[0]).ToString() : "#";
    }
}

namespace Windows.Devices.Geolocation
{
    public enum PositionStatus { Ready, Initializing, NoData, Disabled, NotInitialized, NotAvailable }

    public struct BasicGeoposition
    {
        public double Latitude, Longitude, Altitude;
    }

    public sealed class Geopoint
    {
        internal Geopoint(BasicGeoposition p) { Position = p; }
        public BasicGeoposition Position { get; }
    }

    public sealed class Geocoordinate
    {
        internal Geocoordinate(BasicGeoposition p) { Point = new Geopoint(p); }
        public Geopoint Point { get; }
        public double Latitude => Point.Position.Latitude;
        public double Longitude => Point.Position.Longitude;
        /// <summary>
        /// Accuracy, altitude, heading and speed are fixed here rather than measured, and the
        /// timestamp is when this object was made.
        /// </summary>
        public double Accuracy => 10;
        public double? Altitude => 0;
        public double? Heading => 0;
        public double? Speed => 0;
        public DateTimeOffset Timestamp { get; } = DateTimeOffset.Now;
    }

    public sealed class Geoposition
    {
        internal Geoposition(Geocoordinate c) { Coordinate = c; }
        public Geocoordinate Coordinate { get; }
    }

    public sealed class PositionChangedEventArgs
    {
        public Geoposition Position { get; }
    }

    // The position comes from WINRT_POSITION "lat,lon"; without it location is disabled.
    public sealed class Geolocator
    {
        static readonly string[] P = Env.List("WINRT_POSITION");
        public uint? DesiredAccuracyInMeters { get; set; }
        public double MovementThreshold { get; set; }
        public PositionStatus LocationStatus => P.Length == 2 ? PositionStatus.Ready : PositionStatus.Disabled;
        /// <summary>
        /// Never raised in this stub, and the accuracy and threshold settings are ignored; Windows
        /// raises it as the position changes.
        /// </summary>
        public event TypedEventHandler<Geolocator, PositionChangedEventArgs> PositionChanged;

        public Task<Geoposition> GetGeopositionAsync()
        {
            if (P.Length != 2) return Task.FromException<Geoposition>(new UnauthorizedAccessException("Location is disabled"));
            var p = new BasicGeoposition { Latitude = double.Parse(P[0], CultureInfo.InvariantCulture), Longitude = double.Parse(P[1], CultureInfo.InvariantCulture) };
            return Task.FromResult(new Geoposition(new Geocoordinate(p)));
        }

        public Task<Geoposition> GetGeopositionAsync(TimeSpan maximumAge, TimeSpan timeout) => GetGeopositionAsync();
    }
}
