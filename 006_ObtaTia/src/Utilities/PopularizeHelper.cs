/*
 * Fetches a region-specific JSON list of promoted apps and a PNG thumbnail for each, keeping the
 * list in memory and both kinds of file in a local cache folder. GetPopularizeInfo returns the
 * in-memory list if present, then tries the cached JSON, discarding it once its date has passed,
 * and otherwise downloads it with up to five tries. Either successful path then runs
 * DownloadThumbnail, which sets each app's thumbnail path from a cached file or a fresh download.
 * All methods share the static folder, file and list fields, and ClearCache deletes the folder and
 * resets them so the next call fetches again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Shared.BaseClass;
using Shared.Utilities;
using ObtaTia.Model;
using Globalization = Windows.Globalization;
using System.Runtime.InteropServices.WindowsRuntime;

namespace ObtaTia.Utilities
{
    public static class PopularizeHelper
    {
        /// <summary>
        /// The region code selects the file name: code US gives popularize_US.json, which is both
        /// the cached file name and the value put in place of {0} in UriMask.
        /// </summary>
        private static Globalization.GeographicRegion region = new Globalization.GeographicRegion();
        private const string TAG = "PopularizeHelper";
        private const string UriMask = "http://popularize.example/r/{0}";
        private const string FileNameMask = "popularize_{0}.json";
        private const string CachePath = "PopularizeCache";
        /// <summary>
        /// Bounds every retry loop below; each loop is a do-while, so it makes at least one and at
        /// most five attempts.
        /// </summary>
        private const int TryMaxCount = 5;

        private static StorageFolder cacheFolder = null;
        private static StorageFolder CacheFolder
        {
            get { return cacheFolder; }
            set { cacheFolder = value; }
        }

        private static StorageFile cacheFile = null;
        private static StorageFile CacheFile
        {
            get { return cacheFile; }
            set { cacheFile = value; }
        }

        private static PopularizeInfo popularizeList = null;
        public static PopularizeInfo PopularizeList
        {
            get { return popularizeList; }
            private set { popularizeList = value; }
        }

        public static async Task<PopularizeInfo> GetPopularizeInfo()
        {
            // Once a list has loaded, later calls touch neither disk nor network until ClearCache
            // clears it.
            if (PopularizeList != null)
                return PopularizeList;

            #region Try to load file from cache
            try
            {
                if (CacheFolder == null)
                    CacheFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(CachePath, CreationCollisionOption.OpenIfExists);

                CacheFile = await CacheFolder.GetFileAsync(string.Format(FileNameMask, region.Code));

                string json = await FileIO.ReadTextAsync(CacheFile);
                PopularizeList = JsonSerializer.ReadToObject<PopularizeInfo>(json);

                // Convert.ToDateTime parses with the current culture, and a date earlier than now
                // counts as expired. Throwing sends control to the catch, as a missing file or a
                // parse failure would, so the download path runs.
                if (Convert.ToDateTime(PopularizeList.PopularizeDate) < DateTime.Now)
                {
                    Logger.I(TAG, "Local Popularization is out of time...");
                    throw new UnauthorizedAccessException();
                }

                Logger.I(TAG, "Loading local file successful...");
                await DownloadThumbnail();
                return PopularizeList;
            }
            catch (Exception)
            {
                // Clearing the list makes the retry loop's PopularizeList == null condition hold,
                // so downloading starts fresh.
                CacheFile = null;
                PopularizeList = null;
            }
            #endregion

            #region Try to download file to cache
            int i = 0;
            do
            {
                try
                {
                    i++;
                    if (CacheFolder == null)
                        CacheFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(CachePath, CreationCollisionOption.OpenIfExists);

                    // ReplaceExisting empties the cached file before the request, so a failed
                    // download leaves an empty or partial file that fails to parse on the next
                    // load.
                    CacheFile = await CacheFolder.CreateFileAsync(string.Format(FileNameMask, region.Code), CreationCollisionOption.ReplaceExisting);

                    string uri = string.Format(UriMask, string.Format(FileNameMask, region.Code));
                    HttpClient httpClient = new HttpClient();
                    HttpResponseMessage httpResponse = await httpClient.GetAsync(new Uri(uri));

                    // Any status other than 200, including other 2xx codes, is thrown into the
                    // catch and counts as one failed try.
                    if (!httpResponse.IsSuccessStatusCode || httpResponse.StatusCode != HttpStatusCode.Ok)
                        throw new TimeoutException();

                    IInputStream getContent = await httpResponse.Content.ReadAsInputStreamAsync();
                    using (IInputStream readStream = getContent)
                    using (Stream writeStream = await CacheFile.OpenStreamForWriteAsync())
                    {
                        await readStream.AsStreamForRead().CopyToAsync(writeStream);
                    }

                    // The list is parsed back from the written file; a non-null result ends the
                    // loop.
                    PopularizeList = JsonSerializer.ReadToObject<PopularizeInfo>(await FileIO.ReadTextAsync(CacheFile));
                }
                catch (Exception)
                {
                    // Clearing the folder too makes the next try reopen it.
                    CacheFolder = null;
                    CacheFile = null;
                    PopularizeList = null;
                }
            } while (i < TryMaxCount && PopularizeList == null);
            // After five failed tries the list stays null and null is returned without touching
            // thumbnails.
            if (PopularizeList != null)
            {
                Logger.I(TAG, "Loading remote file successful...");
                await DownloadThumbnail();
            }
            #endregion

            return PopularizeList;
        }

        private static async Task DownloadThumbnail()
        {
            #region Check every popularize thumbnail file if need to download
            // For each app, the cache folder is first ensured, a file named by the bare app Id is
            // reused if present, and otherwise the image is downloaded with up to five tries.
            if (PopularizeList == null)
                return;

            foreach (var app in PopularizeList.Apps)
            {
                int i = 0;
                do
                {
                    try
                    {
                        i++;
                        if (CacheFolder == null)
                            CacheFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(CachePath, CreationCollisionOption.OpenIfExists);
                        // Leaves the loop once the folder exists; if all five tries fail the
                        // folder is null and the method returns, leaving later apps without
                        // thumbnails.
                        break;
                    }
                    catch (Exception)
                    {
                        CacheFolder = null;
                    }
                } while (i < TryMaxCount);

                if (CacheFolder == null)
                    return;

                StorageFile storageFile = null;
                try
                {
                    // GetFileAsync throws when the file is absent; the empty catch leaves
                    // storageFile null, which selects the download branch.
                    storageFile = await CacheFolder.GetFileAsync(app.Id);
                }
                catch
                {
                }

                if (storageFile != null)
                {
                    app.ThumbnailDownloaded = true;
                    app.Thumbnail = storageFile.Path;
                    continue;
                }

                i = 0;
                do
                {
                    try
                    {
                        i++;
                        // An app with Id abc is fetched as abc.png but stored under the name abc,
                        // which is what the lookup above checks.
                        string uri = string.Format(UriMask, string.Format("{0}.png", app.Id));
                        HttpClient httpClient = new HttpClient();
                        HttpResponseMessage httpResponse = await httpClient.GetAsync(new Uri(uri));

                        if (!httpResponse.IsSuccessStatusCode || httpResponse.StatusCode != HttpStatusCode.Ok)
                            throw new TimeoutException();

                        // Created only after a 200 response, so a bad status leaves no file
                        // behind; a failure while copying does leave one.
                        storageFile = await CacheFolder.CreateFileAsync(app.Id, CreationCollisionOption.ReplaceExisting);

                        IInputStream getContent = await httpResponse.Content.ReadAsInputStreamAsync();
                        using (IInputStream readStream = getContent)
                        using (Stream writeStream = await storageFile.OpenStreamForWriteAsync())
                        {
                            await readStream.AsStreamForRead().CopyToAsync(writeStream);
                        }
                        app.ThumbnailDownloaded = true;
                        app.Thumbnail = storageFile.Path;
                        break;
                    }
                    catch (Exception)
                    {
                    }
                } while (i < TryMaxCount);

                // Deleting a file left by failed tries keeps the lookup above from reusing it as a
                // finished thumbnail next time.
                if (!app.ThumbnailDownloaded && storageFile != null)
                    await storageFile.DeleteAsync();
            }
            #endregion
        }

        public static async Task ClearCache()
        {
            // Deletes the whole folder, cached JSON and thumbnails alike, with up to five tries;
            // if the folder doesn't exist each try throws and the in-memory list stays set.
            int i = 0;
            do
            {
                try
                {
                    i++;
                    CacheFolder = await ApplicationData.Current.LocalFolder.GetFolderAsync(CachePath);
                    await CacheFolder.DeleteAsync();
                    CacheFolder = null;
                    PopularizeList = null;
                    break;
                }
                catch (Exception)
                {
                }
            } while (i < TryMaxCount);
        }
    }
}
