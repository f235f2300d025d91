/*
 * Builds a bindable snapshot of total, free and used storage bytes for either the SD card or the
 * phone's public pictures area. A static GetSpaceInfo factory picks a fixed root path from the
 * storage type. The private GetSpaceInfo then reads System.Capacity and System.FreeSpace from that
 * folder's basic properties. SetProperties stores the byte counts and formatted strings, raising a
 * change notification after each one. Refresh runs the same read on an existing instance, and
 * failures are logged and turned into null or false instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Shared.BaseClass;
using Shared.Utilities;
using ObtaTia.Utilities;

namespace ObtaTia.Model
{
    public class StorageSpaceModel : Notifier
    {
        private const String TAG = "StorageSpaceModel";

        /// <summary>
        /// Instances come only from the GetSpaceInfo factories, so RootPath and the values are set
        /// before any caller sees an object.
        /// </summary>
        private StorageSpaceModel() { }

        public String RootPath { get; private set; }
        public StorageTypeEnum StorageType { get; private set; }

        public UInt64 CapacityByte { get; private set; }
        public UInt64 FreeSpaceByte { get; private set; }
        public UInt64 UsedByte { get; private set; }
        public String CapacityString { get; private set; }
        public String FreeSpaceString { get; private set; }
        public String UsedString { get; private set; }
        public String Thumbnail
        {
            get
            {
                // Any type other than SDCard gets the phone icon.
                switch (StorageType)
                {
                    case StorageTypeEnum.SDCard:
                        return "ms-appx:///Images/UI_sdcard_icon.png";
                    default:
                        return "ms-appx:///Images/UI_phone_icon.png";
                }
            }
        }

        /// <summary>
        /// Returns null when either value is missing or any step throws, for example when the root
        /// folder cannot be opened, so callers must check for null.
        /// </summary>
        public static async Task<StorageSpaceModel> GetSpaceInfo(StorageTypeEnum type)
        {
            var ret = new StorageSpaceModel();
            ret.StorageType = type;

            switch (ret.StorageType)
            {
                case StorageTypeEnum.SDCard:
                    ret.RootPath = "D:\\";
                    break;
                default:
                    ret.RootPath = "C:\\Data\\Users\\Public\\Pictures";
                    break;
            }

            try
            {
                var properties = await ret.GetSpaceInfo();
                // A missing key makes the dictionary indexer throw, which the catch below turns
                // into null; a key present with a null value returns null here.
                var capacity = properties["System.Capacity"];
                if (null == capacity) return null;
                var freeSpace = properties["System.FreeSpace"];
                if (null == freeSpace) return null;

                // The casts expect boxed UInt64 values; any other type throws InvalidCastException
                // and ends in the catch.
                ret.SetProperties((UInt64)capacity, (UInt64)freeSpace);
                return ret;
            }
            catch (Exception e)
            {
                Logger.E(TAG, "Methord 'Creat' caught an exception : {0}...", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Any path not starting with C:\Data\Users\Public counts as SD card, and the result
        /// describes that storage's fixed root rather than the folder passed in.
        /// </summary>
        public static async Task<StorageSpaceModel> GetSpaceInfo(StorageFolder folder)
        {
            if (folder.Path.StartsWith("C:\\Data\\Users\\Public"))
            {
                return await GetSpaceInfo(StorageTypeEnum.Phone);
            }
            else
            {
                return await GetSpaceInfo(StorageTypeEnum.SDCard);
            }
        }

        /// <summary>
        /// Returns true only when both values were read and applied; on false the earlier values
        /// and strings stay as they were.
        /// </summary>
        public async Task<bool> Refresh()
        {
            switch (StorageType)
            {
                case StorageTypeEnum.SDCard:
                    RootPath = "D:\\";
                    break;
                default:
                    RootPath = "C:\\Data\\Users\\Public\\Pictures";
                    break;
            }

            try
            {
                var properties = await GetSpaceInfo();
                var capacity = properties["System.Capacity"];
                if (null == capacity) return false;
                var freeSpace = properties["System.FreeSpace"];
                if (null == freeSpace) return false;

                SetProperties((UInt64)capacity, (UInt64)freeSpace);
            }
            catch (Exception e)
            {
                Logger.E(TAG, "Methord 'Refresh' caught an exception : {0}...", e.Message);
                return false;
            }

            return true;
        }

        private async Task<IDictionary<String, Object>> GetSpaceInfo()
        {
            var folder = await StorageFolder.GetFolderFromPathAsync(RootPath);
            var basic = await folder.GetBasicPropertiesAsync().AsTask();
            var properties = await basic.RetrievePropertiesAsync(new List<string> { "System.FreeSpace", "System.Capacity" }).AsTask();

            return properties;
        }

        private void SetProperties(UInt64 capacity, UInt64 freeSpace)
        {
            CapacityByte = capacity;
            NotifyPropertyChanged("CapacityByte");
            FreeSpaceByte = freeSpace;
            NotifyPropertyChanged("FreeSpaceByte");
            // Used space is capacity minus free space, so a capacity of 16,000 and free space of
            // 6,000 give 10,000.
            UsedByte = capacity - freeSpace;
            NotifyPropertyChanged("UsedByte");
            // Each string is formatted from the byte value set just above, so the numbers and
            // strings stay in step.
            CapacityString = Utils.AdjustedFileSize(CapacityByte);
            NotifyPropertyChanged("CapacityString");
            FreeSpaceString = Utils.AdjustedFileSize(FreeSpaceByte);
            NotifyPropertyChanged("FreeSpaceString");
            UsedString = Utils.AdjustedFileSize(UsedByte);
            NotifyPropertyChanged("UsedString");
        }
    }
}
