/*
 * Keeps a text cache file, GeoCacheFile.data, in a GeoCache folder of the app's local folder. The
 * folder is created the first time it is needed and kept in a static property that the methods
 * share. SaveLocalCacheData finds the existing file, deletes it when CheckLocalCacheData reports
 * it expired, then creates or opens the file and writes the new content over it.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Globalization;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Yandex.Metrica;
using Windows.Storage.Search;
using Windows.Storage;


using Shared.Utilities;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using ObtaTia.Pages;
using ObtaTia.ViewModel;

namespace ObtaTia.Managements
{
    public static class GeoExploreManagement
    {
        private const string TAG = "GeoExploreManagement";

        private const string GeoCacheFolderPath = "GeoCache";
        private const string GeoCacheFilePath   = "GeoCacheFile.data";
        /// <summary>
        /// Null until a cache method first runs; both cache methods check it before they use it.
        /// </summary>
        private static Windows.Storage.StorageFolder cacheFolder = null;
        public static Windows.Storage.StorageFolder CacheFolder
        {
            get { return GeoExploreManagement.cacheFolder; }
            set { GeoExploreManagement.cacheFolder = value; }
        }

        private static Windows.Storage.StorageFile cacheFile = null;
        public static Windows.Storage.StorageFile CacheFile
        {
            get { return GeoExploreManagement.cacheFile; }
            set { GeoExploreManagement.cacheFile = value; }
        }

        #region Local Cache Data
        /// <summary>
        /// The method is async void, so callers cannot await it, and CacheFolder may still be null
        /// right after a call returns.
        /// </summary>
        private async static void GetLocalCacheData()
        {
            // OpenIfExists reuses the same folder across runs.
            if(GeoExploreManagement.CacheFolder == null)
                GeoExploreManagement.CacheFolder = await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFolderAsync(GeoCacheFolderPath, Windows.Storage.CreationCollisionOption.OpenIfExists);
        }

        private async static void SaveLocalCacheData(string content)
        {
            if (GeoExploreManagement.CacheFolder == null)
                GeoExploreManagement.CacheFolder = await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFolderAsync(GeoCacheFolderPath, Windows.Storage.CreationCollisionOption.OpenIfExists);

            try
            {
                // GetFileAsync throws when the file does not exist, which goes to the catch below;
                // the write step runs either way.
                GeoExploreManagement.CacheFile = await GeoExploreManagement.CacheFolder.GetFileAsync(GeoCacheFilePath);
                if (GeoExploreManagement.CacheFile != null){
                    bool isExpired = await CheckLocalCacheData(GeoExploreManagement.CacheFile);
                    if(isExpired){
                        // After the deletion, CacheFile refers to a removed file until the create
                        // step below replaces it.
                        await GeoExploreManagement.cacheFile.DeleteAsync();
                    }
                }
            }
            catch (Exception ex){
                // Any failure in this block, not only a missing file, is logged with this message
                // and otherwise ignored.
                Logger.I(TAG, "{0} file is not exists...", GeoCacheFilePath);
            }

            try{
                // OpenIfExists keeps an unexpired file, and WriteTextAsync replaces its whole text
                // with content.
                GeoExploreManagement.CacheFile = await GeoExploreManagement.CacheFolder.CreateFileAsync(GeoCacheFilePath, Windows.Storage.CreationCollisionOption.OpenIfExists);
                await Windows.Storage.FileIO.WriteTextAsync(GeoExploreManagement.CacheFile, content);
            }
            catch (Exception ex){
                // Write failures are only logged, so the caller never learns of them.
                Logger.I(TAG, "WriteText to {0} file is failed...", GeoCacheFilePath);
            }
        }

        /// <summary>
        /// Reads the cached text as the basis for the expiry decision; a true result makes
        /// SaveLocalCacheData delete the file before rewriting it.
        /// </summary>
        private async static Task<bool> CheckLocalCacheData(Windows.Storage.StorageFile cacheFile)
        {
            String lastCacheFileContent = null;
            lastCacheFileContent = await Windows.Storage.FileIO.ReadTextAsync(cacheFile);

            return false;
        }

        #endregion

        /////////////////////////////////////////////
        //
        // Remote Data
        //

        private static void ReuestRemoteData(Windows.Devices.Geolocation.BasicGeoposition position)
        {

        }
        /////////////////////////////////////////////
        //
        // Process remote data according to local data
        //

        private static void ProcessReuestDate()
        {

        }

        private static void GetShownData()
        {
        }
    }
}
