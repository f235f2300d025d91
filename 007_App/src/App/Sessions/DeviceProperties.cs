/*
 * What the engine reads of the device, the package and the installation: maker and model, the
 * app's version and id, a per-installation id kept in the local settings, the library version.
 */
using System;
using System.Threading.Tasks;
using Serialization;
using Serialization.Records;
using Windows.ApplicationModel;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage;

namespace App.Sessions
{
    internal class DeviceProperties : DevicePropertiesProvider, ProductInfoProvider, IDocumentSource
    {
        private DeviceInfo deviceInfo;

        private static Version GetPackageVersion()
        {
            var version = Package.Current.Id.Version;
            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }

        public async Task<DeviceInfo> GetDeviceInfoAsync()
        {
            if (deviceInfo == null)
            {
                var device = new EasClientDeviceInformation();
                deviceInfo = new DeviceInfo { Manufacturer = device.SystemManufacturer, Model = device.SystemProductName, OsName = device.OperatingSystem, AppVersion = GetPackageVersion().ToString() };
            }
            return deviceInfo;
        }

        public async Task<ProductInfo> GetProductInfoAsync()
        {
            return new ProductInfo { AppVersion = GetPackageVersion(), Label = Package.Current.Id.Name };
        }

        /// <summary>How the connection is laid out in MetricInfo is not known: the (optional) field is left out.</summary>
        public Snapshot.Trail.SegmentInfo.MetricInfo GetConnectionType()
        {
            return null;
        }
    }

    internal static class AppEnvironment
    {
        private const string SettingName = "InstallationId";

        public static Version GetLibraryVersion()
        {
            return typeof(AppEnvironment).Assembly.GetName().Version;
        }

        public static Guid GetInstallationId()
        {
            var values = ApplicationData.Current.LocalSettings.Values;
            var id = values[SettingName] as string;
            if (id == null) values[SettingName] = id = Guid.NewGuid().ToString();
            return Guid.Parse(id);
        }
    }

    internal static class StringEncoder
    {
        public static string Encode(Guid id)
        {
            return id.ToString("N");
        }
    }
}
