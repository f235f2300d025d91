using System;
using System.Globalization;

namespace Shared.Utilities.Network
{
    public class WorkMode
    {
        public enum WorkModeEnum
        {
            None,
            Hotspot11A,
            Hotspot11B,
            Hotspot11N_2_4,
            Hotspot11N_5
        }
    }

    /// <summary>
    /// What a peer's hotspot name tells: its subnet ("a.b.c", the peer is a.b.c.1), its user icon
    /// and name, and the radio mode of the hotspot.
    /// </summary>
    public class HotspotInfo
    {
        public string Subnet { get; set; }

        public int IconIndex { get; set; }

        public string UserName { get; set; }

        public WorkMode.WorkModeEnum Workmode { get; set; }
    }

    /// <summary>
    /// The app's hotspot names: "NM", the work mode digit, the icon digit, the subnet's three
    /// bytes in hex, then the user name; e.g. "NM31C0A889Anna" is a 2.4 GHz 11n hotspot with icon
    /// 1 on 192.168.137.x of the user Anna.
    /// </summary>
    public static class SSIDHelper
    {
        private const string Prefix = "NM";
        private const int HeaderLength = 10;

        public static bool IsOurAnyType(string ssid)
        {
            if (ssid == null || ssid.Length < HeaderLength || !ssid.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return false;
            }
            return char.IsDigit(ssid[2]) && char.IsDigit(ssid[3])
                && int.TryParse(ssid.Substring(4, 6), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _);
        }

        public static HotspotInfo Decode(string ssid)
        {
            if (!IsOurAnyType(ssid))
            {
                throw new FormatException("Not a hotspot name of the app: " + ssid);
            }
            int mode = ssid[2] - '0';
            if (!Enum.IsDefined(typeof(WorkMode.WorkModeEnum), mode))
            {
                throw new FormatException("Unknown work mode " + mode);
            }
            return new HotspotInfo
            {
                Workmode = (WorkMode.WorkModeEnum)mode,
                IconIndex = ssid[3] - '0',
                Subnet = string.Format("{0}.{1}.{2}", Convert.ToByte(ssid.Substring(4, 2), 16), Convert.ToByte(ssid.Substring(6, 2), 16), Convert.ToByte(ssid.Substring(8, 2), 16)),
                UserName = ssid.Substring(HeaderLength)
            };
        }

        /// <summary>
        /// The network's id for the relay: the name without surrounding blanks, in lower case, so
        /// that every device on the network gives the same id.
        /// </summary>
        public static string NormalizeSSID(string ssid)
        {
            return ssid.Trim().ToLowerInvariant();
        }
    }
}
