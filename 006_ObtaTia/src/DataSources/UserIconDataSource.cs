/*
 * Builds a bindable list of eight user icons, indices 1 through 8, each holding its index and an
 * image path made from one shared format string.
 */
using System;
using System.Collections.ObjectModel;

namespace ObtaTia.DataSources
{
    public class UserIcons : ObservableCollection<UserIconInfo>
    {
        private const string TAG = "UserIconsDataSource";

        private const string SETTING_ICON_MASK_STRING = "/UserIcon/share_user_icon_{0}.png";

        public UserIcons()
        {
            // The loop runs for i = 1 to 8; if building one icon throws, a warning is logged and
            // the loop goes on to the next index.
            for (int i = 1; i < 9; i++)
            {
                try
                {
                    this.Add(new UserIconInfo(i));
                }
                catch (Exception) { Shared.Utilities.Logger.W(TAG, "Get user icon completed..."); }
            }
        }

        /// <summary>
        /// The index fills the {0} slot; for example, 3 gives "/UserIcon/share_user_icon_3.png".
        /// </summary>
        public static string GetUserIconPath(int iconIndex)
        {
            string ret = string.Format(SETTING_ICON_MASK_STRING, iconIndex.ToString());
            return ret;
        }

        /// <summary>
        /// Uses the same format, but with a caller-supplied string in place of the number.
        /// </summary>
        public static string GetUserDeviceIconPath(string deviceString)
        {
            return string.Format(SETTING_ICON_MASK_STRING, deviceString);
        }
    }

    public class UserIconInfo
    {

        public UserIconInfo(int iconIndex)
        {
            IconIndex = iconIndex;
            IconPath = UserIcons.GetUserIconPath(iconIndex);
        }

        public string IconPath { get; private set; }
        public int IconIndex { get; private set; }
    }
}
