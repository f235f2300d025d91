/*
 * Collects device and app identity values once, in the private constructor, and serves them
 * through a lazily created shared instance. The device ID is an MD5 hex digest of the
 * package-specific hardware token, and the screen size comes from the current window bounds. The
 * numeric app version is derived from the package version. Because the constructor reads
 * Window.Current, the first read of Instance must happen where a window is current.
 */
using System;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using Windows.System.Profile;
using Windows.UI.Xaml;
using Windows.ApplicationModel;
namespace Shared.BaseClass
{
    public class DeviceInfos
    {
        private static DeviceInfos _instance = null;

        /// <summary>
        /// Created on first read. The setter lets callers replace the instance or set it to null,
        /// and after null the next read builds a fresh one.
        /// </summary>
        public static DeviceInfos Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new DeviceInfos();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        private static EasClientDeviceInformation _deviceInfo = new EasClientDeviceInformation(); 

        public EasClientDeviceInformation DeviceInfo
        {
            get
            {
                return _deviceInfo;
            }
        }

        private DeviceInfos()
        {
            DeviceID = string.Format("WP.{0}", GetDeviceID());

            DeviceModel = string.Format("{0} {1}", _deviceInfo.SystemManufacturer, _deviceInfo.SystemProductName);
           
            ScreenHeight = Convert.ToInt32(Window.Current.Bounds.Height);

            ScreenWidth = Convert.ToInt32(Window.Current.Bounds.Width);

            PackageVersion version = Package.Current.Id.Version;

            AppVerDisplayString = string.Format("{0}.{1}.{2}.{3}", version.Major.ToString(), version.Minor.ToString(),
                version.Build.ToString(), version.Revision.ToString());
            AppVerString = AppVerDisplayString.Replace('.','0');
            int appVer;
            AppVer = int.TryParse(AppVerString, out appVer) ? appVer : 0;
        }

        public string DeviceID { get; private set; }

        public string DeviceModel { get; private set; }

        public string DeviceCategory
        {
            get { return "phone"; }
        }

        public string OSType
        {
            get { return "wp"; }
        }

        public int OSVer
        {
            get { return 81; }
        }

        public int AppVer { get; private set; }

        public string AppVerString { get; private set; }

        public string AppVerDisplayString { get; private set; }

        public int ScreenHeight { get; private set; }

        public int ScreenWidth { get; private set; }

        /// <summary>
        /// Hashes the package-specific token with MD5 and hex-encodes the digest, giving 32 hex
        /// characters that the constructor prefixes with "WP.".
        /// </summary>
        private static string GetDeviceID()
        {
            var hashProvider = HashAlgorithmProvider.OpenAlgorithm("MD5");
            var hash = hashProvider.HashData(HardwareIdentification.GetPackageSpecificToken(null).Id);
            return CryptographicBuffer.EncodeToHexString(hash);
        }
    }
}
