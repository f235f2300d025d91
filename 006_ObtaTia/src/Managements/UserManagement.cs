/*
 * Keeps a static list of discovered peers, matched in practice by IP address, and announces
 * changes through UserListChanged. Presence messages, hotspot info and incoming socket sessions
 * each reuse the peer found at the remote IP, or else create a new UserModel and add it to the
 * list. Going offline removes the peer, disconnects it and clears its presence flag before
 * listeners are notified. Lookups by identity fall back to IP, so either value can be passed.
 */
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.Utilities;
using Shared.Utilities.Network;
using ObtaTia.Channel;
using ObtaTia.DataSources;
using ObtaTia.Model;
using ObtaTia.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.Networking.Sockets;

namespace ObtaTia.Managements
{
    public class UserManagement
    {
        private const string TAG = "UsersManagement";

        public delegate void UserListChangedHandler(UserModel User);
        public static event UserListChangedHandler UserListChanged;

        public static int FoundUsersCount
        {
            get
            {
                return FoundUsers.Count;
            }
        }

        private static ObservableCollection<UserModel> _foundUsers;
        private static ObservableCollection<UserModel> FoundUsers
        {
            get
            {
                if (_foundUsers == null)
                {
                    _foundUsers = new ObservableCollection<UserModel>();
                }
                return _foundUsers;
            }
        }

        /// <summary>
        /// Returns a new read-only wrapper on every call. Each wrapper still shows later changes to
        /// the underlying list.
        /// </summary>
        public static ReadOnlyObservableCollection<UserModel> UserList
        {
            get
            {
                return new ReadOnlyObservableCollection<UserModel>(FoundUsers);
            }
        }

        /// <summary>
        /// Ignores this device's own presence. For an IP that is already known, the user's info is
        /// refilled only when NeedRefill is set, and the method returns false. True means a new
        /// user was added and announced.
        /// </summary>
        public static bool UserFound(PresenceMessage presence)
        {
            if (presence.from.Equals(DeviceInfos.Instance.DeviceID))
            {
                return false;
            }
            var user = GetUserByRemoteIP(presence.ip);
            if (user != null)
            {
                if (user.NeedRefill)
                {
                    user.RefillUserInfo(presence);
                    Logger.I(TAG, "IdentityID({0}) has been refilled...", presence.from);
                }
                return false;
            }

            user = new UserModel(presence);
            FoundUsers.Add(user);
            Logger.I(TAG, "IdentityID({0}) user found: {1} at {2}...", presence.from, presence.nickname, presence.ip);
            if (UserListChanged != null)
            {
                UserListChanged(user);
            }
            return true;
        }

        public static UserModel UserFound(HotspotInfo hotspotInfo)
        {
            string IP = string.Format("{0}.1", hotspotInfo.Subnet);
            UserModel user = FoundUsers.Where(item => item.From == IP).FirstOrDefault();
            if (user != null)
            {
                return user;
            }
            user = new UserModel(IP);
            user.UserIcon = UserIcons.GetUserIconPath(hotspotInfo.IconIndex);
            user.NickName = hotspotInfo.UserName;
            FoundUsers.Add(user);
            Logger.I(TAG, "IdentityID({0}) user found...", user.From);
            if (UserListChanged != null)
            {
                UserListChanged(user);
            }
            return user;
        }


        /// <summary>
        /// Unlike the presence overload of UserFound, this raises UserListChanged and returns true
        /// for any other device, and adds the user first if needed. The status is parsed
        /// case-insensitively; a null or unknown status becomes NONE.
        /// </summary>
        public static bool UserOnline(PresenceMessage presence)
        {
            if (presence.from.Equals(DeviceInfos.Instance.DeviceID))
            {
                return false;
            }
            var user = GetUserByRemoteIP(presence.ip);
            if (user == null)
            {
                user = new UserModel(presence);
                FoundUsers.Add(user);
            }
            if (presence.status == null)
            {
                user.PresenceStatus = PresenceStatusModeEnum.NONE;
            }
            else
            {
                PresenceStatusModeEnum status;
                user.PresenceStatus = Enum.TryParse(presence.status, true, out status) ? status : PresenceStatusModeEnum.NONE;
            }
            Logger.I(TAG, "IdentityID({0}) user online: {1} at {2}...", presence.from, presence.nickname, presence.ip);

            if (UserListChanged != null)
            {
                UserListChanged(user);
            }
            return true;
        }

        public static void UserOffline(string identityId)
        {
            var user = GetUserByIdentityId(identityId);
            if (user == null)
            {
                return;
            }
            UserOffline(user);
        }
        /// <summary>
        /// The user is removed from the list before Disconnect runs, so the user leaves the list
        /// even if disconnecting or clearing the presence flag throws. Such errors are logged and
        /// reported, and listeners are notified either way.
        /// </summary>
        public static void UserOffline(UserModel user)
        {
            if (user == null)
            {
                return;
            }
            if (!FoundUsers.Contains(user))
            {
                Logger.E(TAG, "Can not find user...");
                return;
            }
            try
            {
                FoundUsers.RemoveAt(FoundUsers.IndexOf(user));

                user.Disconnect();
                user.CurrentPresence.presence = false;
            }
            catch (Exception e)
            {
                Logger.E(TAG, e);
                StatisticAnalysisHelper.Exception_UserManagement_UserOffline_Failed(e);
            }
            if (UserListChanged != null)
            {
                UserListChanged(user);
            }
        }

        /// <summary>
        /// Takes every user offline by repeatedly passing the first entry to UserOffline. The loop
        /// relies on each call removing that entry.
        /// </summary>
        public static void IQuite()
        {
            while (FoundUsers.Count > 0)
            {
                UserOffline(FoundUsers[0]);
            }
        }

        /// <summary>
        /// Attaches an incoming socket to the peer at its remote address, creating a user from that
        /// address alone if none exists. No UserListChanged is raised here.
        /// </summary>
        public static void ReceiveSession(StreamSocket session)
        {
            var user = GetUserByRemoteIP(session.Information.RemoteAddress.CanonicalName);
            if (user == null)
            {
                user = new UserModel(session.Information.RemoteAddress.CanonicalName);
                FoundUsers.Add(user);
            }
            user.ReceiveSession(session);
        }


        /// <summary>
        /// Matches on From first, then treats the value as an IP address.
        /// </summary>
        public static UserModel GetUserByIdentityId(string identityId)
        {
            UserModel user = FoundUsers.Where(item => item.From == identityId).FirstOrDefault();
            if (user == null)
            {
                user = GetUserByRemoteIP(identityId);
            }
            return user;
        }

        public static UserModel GetUserByRemoteIP(string IP)
        {
            return FoundUsers.Where(item => item.UserHostName.CanonicalName == IP).FirstOrDefault();
        }


        public static System.Collections.Generic.IEnumerable<UserModel> GetUsersNotDisplayedInGrid()
        {
            return FoundUsers.Where(users => !users.IsDisplayedInGrid);
        }
    }
}
