/*
 * Stores app preferences and transfer statistics in the app's local settings container through
 * static properties, so every caller reads and writes the same persisted values. Most getters
 * first check whether their key is missing, add a default if it is, then read and convert the
 * value. Setters simply overwrite the key. The storage-folder pair works through a token in the
 * FutureAccessList: GetDefaultStorageFolder resolves and checks that token and falls back to a
 * named folder in the Pictures library, while SetDefaultStorageFolder records a folder under the
 * same token. The total properties add the per-category send and receive counters together.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Shared.Utilities;

namespace Shared.BaseClass
{
    /// <summary>
    /// Static-only accessor class over one shared settings container. Because the getters write
    /// their default on first read, simply reading a property can create its key in persistent
    /// storage.
    /// </summary>
    public class AppSettings
    {
        private const string TAG = "AppSettings";
        private const string USER_COSTOM_ICON_NAME = "user_costom_icom.jpg";
        private const string SETTING_USER_ICON = "SETTING_USER_ICON";
        private const string SETTING_USER_NICKNAME = "SETTING_USER_NICKNAME";
        private const string SETTING_MENU_NOTIFICATION_VISIBILITY = "SETTING_MENU_NOTIFICATION_VISIBILITY";
        private const string SETTING_HAD_AGREED_TO_POLICY = "SETTING_HAD_AGREED_TO_POLICY";
        private const string SETTING_VERSION_CODE_CACH = "SETTING_VERSION_CODE_CACH";
        /// <summary>
        /// Holds a FutureAccessList token string, not a path. GetDefaultStorageFolder clears it
        /// when the token cannot be resolved or no longer grants access. SetDefaultStorageFolder
        /// creates it or reuses it.
        /// </summary>
        private const string SETTING_STORAGE_FOLDER_TOKEN = "SETTING_STORAGE_FOLDER_TOKEN";
        /// <summary>
        /// Name of the storage folder. It is created under the Pictures library as the fallback,
        /// and under a folder the user chooses. SetDefaultStorageFolder also compares the end of
        /// the chosen path with it.
        /// </summary>
        private const string STORAGE_FOLDER_NAME = "NorvoMex";
        private const string SETTING_PICTURES_WALL_VIA_MOBILE_DATA = "SETTING_PICTURES_WALL_VIA_MOBILE_DATA";
        private const string SETTING_POPULARIZATION_ENABLE = "SETTING_POPULARIZATION_ENABLE";

        /// <summary>
        /// Size keys are written as long by their setters. Their first-read default is a boxed int
        /// 0, so the getters read them with Convert.ToInt64, which accepts either type.
        /// </summary>
        private const string SETTING_SEND_VIDEO_SIZE = "SETTING_SEND_VIDEO_SIZE";
        private const string SETTING_RECIEVE_VIDEO_SIZE = "SETTING_RECIEVE_VIDEO_SIZE";
        private const string SETTING_SEND_MUSIC_SIZE = "SETTING_SEND_MUSIC_SIZE";
        private const string SETTING_RECIEVE_MUSIC_SIZE = "SETTING_RECIEVE_MUSIC_SIZE";
        private const string SETTING_SEND_PICTURE_SIZE = "SETTING_SEND_PICTURE_SIZE";
        private const string SETTING_RECIEVE_PICTURE_SIZE = "SETTING_RECIEVE_PICTURE_SIZE";
        private const string SETTING_SEND_FILE_SIZE = "SETTING_SEND_FILE_SIZE";
        private const string SETTING_RECIEVE_FILE_SIZE = "SETTING_RECIEVE_FILE_SIZE";

        /// <summary>
        /// Count keys are written as uint by their setters, but their first-read default is a boxed
        /// int 0. Convert.ToUInt32 in the getters handles both.
        /// </summary>
        private const string SETTING_SEND_MUSIC_COUNT = "SETTING_SEND_MUSIC_COUNT";
        private const string SETTING_RECIEVE_MUSIC_COUNT = "SETTING_RECIEVE_MUSIC_COUNT";
        private const string SETTING_SEND_PICTURE_COUNT = "SETTING_SEND_PICTURE_COUNT";
        private const string SETTING_RECIEVE_PICTURE_COUNT = "SETTING_RECIEVE_PICTURE_COUNT";
        private const string SETTING_SEND_VIDEO_COUNT = "SETTING_SEND_VIDEO_COUNT";
        private const string SETTING_RECIEVE_VIDEO_COUNT = "SETTING_RECIEVE_VIDEO_COUNT";
        private const string SETTING_SEND_FILE_COUNT = "SETTING_SEND_FILE_COUNT";
        private const string SETTING_RECIEVE_FILE_COUNT = "SETTING_RECIEVE_FILE_COUNT";
        /// <summary>
        /// Captured once, when the class is first used. LocalSettings values persist across
        /// launches. Every property indexes Values by key and treats a null result as an absent
        /// key.
        /// </summary>
        static private Windows.Storage.ApplicationDataContainer _localSettings = ApplicationData.Current.LocalSettings;



        static public bool MenuNotificationVisible
        {
            get
            {
                // Values.Add is used only after the null check, so the key is not already present
                // when it is added.
                if (_localSettings.Values[SETTING_MENU_NOTIFICATION_VISIBILITY] == null)
                {
                    _localSettings.Values.Add(SETTING_MENU_NOTIFICATION_VISIBILITY, true);
                }
                // Unlike the other bool getters, this uses a direct cast. It works because both
                // the default and the setter store a boxed bool; any other stored type would throw
                // InvalidCastException here.
                return (bool)_localSettings.Values[SETTING_MENU_NOTIFICATION_VISIBILITY];
            }
            set
            {
                _localSettings.Values[SETTING_MENU_NOTIFICATION_VISIBILITY] = value;
            }
        }

        static public string UserNickName
        {
            get
            {
                if (_localSettings.Values[SETTING_USER_NICKNAME] == null)
                {
                    // The default nickname is the device's friendly name at the time of the first
                    // read. Once stored, it does not follow later changes to the device name.
                    _localSettings.Values.Add(SETTING_USER_NICKNAME, DeviceInfos.Instance.DeviceInfo.FriendlyName);
                }
                return _localSettings.Values[SETTING_USER_NICKNAME].ToString();
            }
            set
            {
                _localSettings.Values[SETTING_USER_NICKNAME] = value;
            }
        }

        static public int UserIcon
        {
            get
            {
                if (_localSettings.Values[SETTING_USER_ICON] == null)
                {
                    // Random.Next(1, 8) excludes the upper bound, so the first icon is 1 to 7. It
                    // is persisted right away, so later reads return the same number instead of
                    // rolling again.
                    _localSettings.Values.Add(SETTING_USER_ICON, new Random().Next(1, 8));
                }
                return Convert.ToInt32(_localSettings.Values[SETTING_USER_ICON]);
            }
            set
            {
                _localSettings.Values[SETTING_USER_ICON] = value;
            }
        }

        static public bool AgreedToPolicy
        {
            get
            {
                if (_localSettings.Values[SETTING_HAD_AGREED_TO_POLICY] == null)
                {
                    // Defaults to false and stays false until a caller sets it.
                    _localSettings.Values.Add(SETTING_HAD_AGREED_TO_POLICY, false);
                }
                return Convert.ToBoolean(_localSettings.Values[SETTING_HAD_AGREED_TO_POLICY]);
            }
            set
            {
                _localSettings.Values[SETTING_HAD_AGREED_TO_POLICY] = value;
            }
        }

        /// <summary>
        /// Unlike the other getters, this writes no default. It returns null while the key is
        /// absent, so callers can tell "never stored" apart from any stored string.
        /// </summary>
        static public string VersionCodeCach
        {
            get
            {
                if (_localSettings.Values[SETTING_VERSION_CODE_CACH] == null)
                {
                    return null;
                }
                return Convert.ToString(_localSettings.Values[SETTING_VERSION_CODE_CACH]);
            }
            set
            {
                _localSettings.Values[SETTING_VERSION_CODE_CACH] = value;
            }
        }


        /// <summary>
        /// Resolves the folder in three stages. First it looks up the stored token. If the lookup
        /// throws, it clears the token and rethrows a wrapped exception. If the folder no longer
        /// passes CheckAccess, it silently clears the token. If there is still no folder, it opens
        /// or creates the named folder in the Pictures library. The fallback folder is not added to
        /// the access list.
        /// </summary>
        static public async Task<StorageFolder> GetDefaultStorageFolder()
        {
            StorageFolder folder = null;
            try
            {
                // With no stored token, the lookup is skipped and the method goes straight to the
                // Pictures library fallback.
                if (_localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN] != null)
                {
                    folder = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(_localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN].ToString());
                }
            }
            catch (Exception ex)
            {
                // The token is cleared before rethrowing, so the next call skips the failing token
                // and reaches the Pictures fallback instead of throwing again. The wrapper keeps
                // the original exception as InnerException.
                _localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN] = null;
                folder = null;
                throw new GetDefaultStorageFolderException(ex);
            }
            // A folder that resolves but fails CheckAccess is treated like a missing token: the
            // token is dropped and the fallback is used, with no exception reaching the caller.
            if (folder != null && !StorageApplicationPermissions.FutureAccessList.CheckAccess(folder))
            {
                _localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN] = null;
                folder = null;
            }
            if (folder == null)
            {
                // OpenIfExists returns the existing folder when there is one, so repeated fallback
                // calls yield the same folder instead of creating numbered copies. Reaching the
                // Pictures library needs the matching app capability.
                folder = await KnownFolders.PicturesLibrary.CreateFolderAsync(STORAGE_FOLDER_NAME, CreationCollisionOption.OpenIfExists);

            }
            return folder;
        }

        /// <summary>
        /// Records a storage folder under the single settings token and returns the folder actually
        /// stored, which can be a subfolder of the argument.
        /// </summary>
        static public async Task<StorageFolder> SetDefaultStorageFolder(StorageFolder folder)
        {
            StorageFolder defaultFolder = null;
            // This is a plain, case-sensitive suffix test on the path string. A chosen path ending
            // in the folder name is used as it is. Any other path gets a subfolder with that name,
            // created or opened inside it. A path that merely ends with the same letters as part
            // of a longer folder name also passes the test.
            if (folder.Path.EndsWith(STORAGE_FOLDER_NAME))
            {
                defaultFolder = folder;
            }
            else
            {
                defaultFolder = await folder.CreateFolderAsync(STORAGE_FOLDER_NAME, CreationCollisionOption.OpenIfExists);
            }
            // When a token already exists, AddOrReplace puts the new folder under that same token,
            // so the access list keeps one entry for this setting and does not grow with each
            // change. Only on first use is a new token issued by Add and saved.
            if (_localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN] != null)
            {
                StorageApplicationPermissions.FutureAccessList.AddOrReplace(_localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN].ToString(), defaultFolder);
            }
            else
            {
                _localSettings.Values[SETTING_STORAGE_FOLDER_TOKEN] = StorageApplicationPermissions.FutureAccessList.Add(defaultFolder);
            }
            // Returns defaultFolder rather than the argument, so callers get the subfolder when
            // one was created.
            return defaultFolder;
        }

        /// <summary>
        /// Every size and count property below follows the same pattern. A missing key is seeded
        /// with 0 on first read, then converted to the property type. Setters overwrite the value
        /// with no validation.
        /// </summary>
        static public long VideoSendSize
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_VIDEO_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_VIDEO_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_SEND_VIDEO_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_VIDEO_SIZE] = value;
            }
        }

        static public long VideoRecieveSize
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_VIDEO_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_VIDEO_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_RECIEVE_VIDEO_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_VIDEO_SIZE] = value;
            }
        }

        static public long MusicSendSize
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_MUSIC_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_MUSIC_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_SEND_MUSIC_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_MUSIC_SIZE] = value;
            }
        }

        static public long MusicRecieveSize
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_MUSIC_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_MUSIC_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_RECIEVE_MUSIC_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_MUSIC_SIZE] = value;
            }
        }
        static public long PictureSendSize
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_PICTURE_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_PICTURE_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_SEND_PICTURE_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_PICTURE_SIZE] = value;
            }
        }
        static public long PictureRecieveSize
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_PICTURE_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_PICTURE_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_RECIEVE_PICTURE_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_PICTURE_SIZE] = value;
            }
        }
        static public long FileSendSize
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_FILE_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_FILE_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_SEND_FILE_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_FILE_SIZE] = value;
            }
        }
        static public long FileRecieveSize
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_FILE_SIZE] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_FILE_SIZE, 0);
                }
                return Convert.ToInt64(_localSettings.Values[SETTING_RECIEVE_FILE_SIZE]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_FILE_SIZE] = value;
            }
        }

        /// <summary>
        /// The counts are unsigned. Setters store uint directly, while the seeded default is an int
        /// 0; Convert.ToUInt32 reads both.
        /// </summary>
        static public uint MusicSendCount
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_MUSIC_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_MUSIC_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_SEND_MUSIC_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_MUSIC_COUNT] = value;
            }
        }

        static public uint MusicRecieveCount
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_MUSIC_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_MUSIC_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_RECIEVE_MUSIC_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_MUSIC_COUNT] = value;
            }
        }
        static public uint PictureSendCount
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_PICTURE_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_PICTURE_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_SEND_PICTURE_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_PICTURE_COUNT] = value;
            }
        }
        static public uint PictureRecieveCount
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_PICTURE_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_PICTURE_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_RECIEVE_PICTURE_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_PICTURE_COUNT] = value;
            }
        }
        static public uint VideoSendCount
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_VIDEO_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_VIDEO_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_SEND_VIDEO_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_VIDEO_COUNT] = value;
            }
        }
        static public uint VideoRecieveCount
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_VIDEO_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_VIDEO_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_RECIEVE_VIDEO_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_VIDEO_COUNT] = value;
            }
        }

        static public uint FileSendCount
        {
            get
            {
                if (_localSettings.Values[SETTING_SEND_FILE_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_SEND_FILE_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_SEND_FILE_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_SEND_FILE_COUNT] = value;
            }
        }
        static public uint FileRecieveCount
        {
            get
            {
                if (_localSettings.Values[SETTING_RECIEVE_FILE_COUNT] == null)
                {
                    _localSettings.Values.Add(SETTING_RECIEVE_FILE_COUNT, 0);
                }
                return Convert.ToUInt32(_localSettings.Values[SETTING_RECIEVE_FILE_COUNT]);
            }
            set
            {
                _localSettings.Values[SETTING_RECIEVE_FILE_COUNT] = value;
            }
        }

        /// <summary>
        /// Adds the receive and send sizes for this category and returns the text that
        /// Utils.AdjustedFileSize produces for that sum. Reading it can seed both size keys with 0.
        /// </summary>
        static public string TotalVideoSize
        {
            get
            {
                return Utils.AdjustedFileSize(VideoRecieveSize + VideoSendSize);
            }
        }

        static public string TotalMusicSize
        {
            get
            {
                return Utils.AdjustedFileSize(MusicRecieveSize + MusicSendSize);
            }
        }

        static public string TotalPictureSize
        {
            get
            {
                return Utils.AdjustedFileSize(PictureRecieveSize + PictureSendSize);
            }
        }
        static public string TotalFileSize
        {
            get
            {
                return Utils.AdjustedFileSize(FileRecieveSize + FileSendSize);
            }
        }


        /// <summary>
        /// Sums all eight size counters as long, and returns the text Utils.AdjustedFileSize
        /// produces for the grand total. For example, sizes of 100 and 50 with six zeros are
        /// formatted from 150.
        /// </summary>
        static public string TotalTransferSize
        {
            get
            {
                return Utils.AdjustedFileSize(MusicRecieveSize + MusicSendSize + PictureRecieveSize + PictureSendSize
                    + VideoRecieveSize + VideoSendSize + FileRecieveSize + FileSendSize);
            }
        }

        /// <summary>
        /// The sum is computed in uint arithmetic and returned as a decimal string. For example,
        /// counts of 3 and 4 with six zeros give "7". The result is not passed through the size
        /// formatter.
        /// </summary>
        static public string TotalTransferCount
        {
            get
            {
                return Convert.ToString(MusicRecieveCount + MusicSendCount
                    + PictureRecieveCount + PictureSendCount
                    + VideoRecieveCount + VideoSendCount
                    + FileRecieveCount + FileSendCount);
            }
        }

        /// <summary>
        /// Defaults to true on first read, and that default is persisted.
        /// </summary>
        static public bool PicturesWallViaMobileData
        {
            get
            {
                if (_localSettings.Values[SETTING_PICTURES_WALL_VIA_MOBILE_DATA] == null)
                {
                    _localSettings.Values.Add(SETTING_PICTURES_WALL_VIA_MOBILE_DATA, true);
                }
                return Convert.ToBoolean(_localSettings.Values[SETTING_PICTURES_WALL_VIA_MOBILE_DATA]);
            }
            set
            {
                _localSettings.Values[SETTING_PICTURES_WALL_VIA_MOBILE_DATA] = value;
            }
        }

        /// <summary>
        /// Defaults to true on first read, and that default is persisted like the other flags.
        /// </summary>
        static public bool SettingPopularizationEnable
        {
            get
            {
                if (_localSettings.Values[SETTING_POPULARIZATION_ENABLE] == null)
                {
                    _localSettings.Values.Add(SETTING_POPULARIZATION_ENABLE, true);
                }
                return Convert.ToBoolean(_localSettings.Values[SETTING_POPULARIZATION_ENABLE]);
            }
            set
            {
                _localSettings.Values[SETTING_POPULARIZATION_ENABLE] = value;
            }
        }

    }

    /// <summary>
    /// Raised only by GetDefaultStorageFolder when the token lookup throws. It copies the inner
    /// exception's message and keeps that exception as InnerException, so callers can catch this
    /// one type for a failed folder lookup.
    /// </summary>
    public class GetDefaultStorageFolderException : System.Exception
    {
        public GetDefaultStorageFolderException(System.Exception ex)
            : base(ex.Message, ex)
        {
        }
    }

}
