using System.Linq;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Networking.Connectivity;

namespace Shared.Utilities.Network
{
    public static class NetworkInfo
    {
        /// <summary>
        /// The device's own IPv4 address on its connection, or null when it has none.
        /// </summary>
        public static HostName GetLocalHostName()
        {
            if (NetworkInformation.GetInternetConnectionProfile() == null)
            {
                return null;
            }
            return NetworkInformation.GetHostNames().FirstOrDefault(host => host.Type == HostNameType.Ipv4);
        }

        /// <summary>
        /// The connected Wi-Fi profile, else the internet profile, else null.
        /// </summary>
        public static Task<ConnectionProfile> GetConectionProfile()
        {
            return Task.Run(() => NetworkInformation.GetConnectionProfiles().FirstOrDefault(profile => profile.IsWlanConnectionProfile)
                ?? NetworkInformation.GetInternetConnectionProfile());
        }
    }
}
