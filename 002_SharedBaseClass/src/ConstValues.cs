using System;

namespace Shared.BaseClass
{
    /// <summary>
    /// //Transfer type which refer to initiative.
    /// </summary>
    public enum TransferTypeEnum
    {
        // To others.
        Send,
        // From others.
        Receive,
    }

    public enum DiscoveryModeEnum
    {
        NoDiscovery,
        CloudDiscovery,
        ConnectedAP,
        LocalAP,
        LAN
    }

    public enum PeeringManagerStatusEnum
    {
        Working,
        Reset,
        Stopped,
        Connected
    }

    /// <summary>
    /// Thunbnail state.
    /// </summary>
    public enum ThumbnailStateEnum
    {
        None,
        Failed,
        Waiting,
        Downloading,
        Done
    }

    /// <summary>
    /// TransferItem downloading state.
    /// </summary>
    public enum TransferItemStateEnum
    {
        None,
        Failed,
        Done,
        Waiting,
        Downloading,
        Uploading,
        Canceled,
        Exists,
        NotSupport,
        StorageFull,
        TransLimit,
    }

    public enum FileTypeEnum
    {
        /// <summary>
        /// Photo.
        /// </summary>
        Photo,
        /// <summary>
        /// Music.
        /// </summary>
        Music,
        /// <summary>
        /// Video.
        /// </summary>
        Video,
        /// <summary>
        /// File(word,excel,ppt,txt...).
        /// </summary>
        File,
        /// <summary>
        /// Application.
        /// </summary>
        App
    }

    public enum StorageTypeEnum
    {
        /// <summary>
        /// Phone storage.
        /// </summary>
        Phone,

        /// <summary>
        /// SD Card storage.
        /// </summary>
        SDCard,
    }

    /// <summary>
    /// Presence status mode
    /// </summary>
    public enum PresenceStatusModeEnum
    {
        /// <summary>
        /// Offline.
        /// </summary>
        OFFLINE,
        /// <summary>
        /// Receive mode.
        /// </summary>
        RECEIVE,
        /// <summary>
        /// Group mode.
        /// </summary>
        GROUP,
        /// <summary>
        /// Send mode.
        /// </summary>
        SEND,
        /// <summary>
        /// Idle mode.
        /// </summary>
        IDLE,
        /// <summary>
        /// Idel mode.
        /// </summary>
        IDEL,
        /// <summary>
        /// No status.
        /// </summary>
        NONE
    }

    internal enum GeoModeEnum
    {
        None,
        /// <summary>
        /// Baidu API.
        /// </summary>
        Baidu,
        /// <summary>
        /// Google API.
        /// </summary>
        Google,
    }

    public static class Consts
    {

        public const bool DEBUG_TCP_LOGGER_SWITCHER = false;

        public const bool DEBUG_UDP_LOGGER_SWITCHER = false;

        public const bool DEBUG_PEERINGMANAGER_LOGGER_SWITCHER = false;

        public const string SDCARD_STORAGE_PATH = @"D:\";

        public const string PHONE_STORAGE_PATH = @"C:\Data\Users\Public";

        public const string PHONE_PICTURES_STORAGE_PATH = @"C:\Data\Users\Public\Pictures";


        public const string LOCAL_INTERNET_SHARING_NETGATE = "192.168.137.1";

        /// <summary>
        /// Thumbnail image file name mask.
        /// </summary>
        public const string THUMBNAIL_NAME_MASK = "{0}_{1}.jpg";

        public const string JSON_MASK_STRING_STRING = "{{\"{0}\":\"{1}\"}}";

        public const string JSON_MASK_STRING_OBJECT = "{{\"{0}\":{1}}}";

        // Sdf file path.
        public const string LOCAL_DATABASE_PATH = @"DB\AnyshareDB.sdf";
        public const string LOCAL_DATABASE_BACKUP_PATH = @"DB\AnyshareDB_backup.sdf";

        public const string MSG_SYSTEM_APPID = "com.evritra.anyshare.wp";

        public const string MSG_RELEASE_CHANNEL = "DEFAULT";

        public const int MSG_PROTOCOL_VERSION = 1;

        public const string TCP_MESSAGE_LISTEN_PORT = "55283";

        public const int TCP_HEARTBEAT_LOOPTIME = 10000;

        public const String TCP_REQUARE_METHOD_DOWNLOAD_CONTENT = "download";

        public const String TCP_REQUARE_METHOD_LOAD_USERICON = "loadusericon";

        public const string NETWORKING_DISABLE_HOSTNAME = "0.0.0.0";

        public const string FILE_SPECIAL_CHARS = "\\:|\\;|\\/|\\\\|\\||\\,|\\*|\\?|\\\"|\\<|\\>";

        // TCP Request querystring names.

        public const string TCP_REQUARE_QUERYSTRING_METADATATYPE = "metadatatype";

        public const string TCP_REQUARE_QUERYSTRING_METADATAID = "metadataid";

        public const string TCP_REQUARE_QUERYSTRING_FILETYPE = "filetype";

        public const string TCP_REQUARE_QUERYSTRING_MSGID = "msgid";

        public const string TCP_REQUARE_QUERYSTRING_RECORDID = "recordid";

        public const string TCP_REQUARE_QUERYSTRING_COLLECTION_SHARE_ID = "collection_share_id";

        public const string TCP_REQUARE_QUERYSTRING_IP = "ip";

        // HttpServer.

        public const int HTTP_SERVER_DEFALUT_PORT = 2999;

        // ContentItem types.

        public const string CONTENTITEM_TYPE_CONTACT = "contact";

        public const string CONTENTITEM_TYPE_APP = "app";

        public const string CONTENTITEM_TYPE_PHOTO = "photo";

        public const string CONTENTITEM_TYPE_MUSIC = "music";

        public const string CONTENTITEM_TYPE_VIDEO = "video";

        public const string CONTENTITEM_TYPE_FILE = "file";

        // ContentItem filetypes.

        public const string CONTENTITEM_FILETYPE_RAW = "raw";

        public const string CONTENTITEM_FILETYPE_THUMBNAIL = "thumbnail";

        // Object type
        public const string OS_TYPE_ANDROID = "android";

        public const string OS_TYPE_WINDOWS = "windows";

        public const string OS_TYPE_IOS = "ios";

        public const string OS_TYPE_WP = "wp";

    }
}
