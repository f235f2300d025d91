// Stand-in for the phone-name resolver library (wp8 only, not usable here): it has no table of
// marketed phone names, so it reports the names as the device gives them, unresolved.
using Windows.Security.ExchangeActiveSyncProvisioning;

namespace Shared.Utilities
{
    public static class PhoneNameResolver
    {
        public static CanonicalPhoneName Resolve(EasClientDeviceInformation info)
        {
            return Resolve(info.SystemManufacturer, info.SystemProductName);
        }

        public static CanonicalPhoneName Resolve(string manufacturer, string model)
        {
            return new CanonicalPhoneName
            {
                ReportedManufacturer = manufacturer,
                ReportedModel = model,
                CanonicalManufacturer = manufacturer,
                CanonicalModel = model,
                IsResolved = false
            };
        }
    }
}
