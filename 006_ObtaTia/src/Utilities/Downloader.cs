/*
 * Downloads offered files from the URIs on shared transfer items: a thumbnail loop and a full-file
 * loop each pick the first item in the Waiting state from TransferManagement's list and process
 * items one at a time. For each full file it checks the server response and length, creates the
 * file in the library folder for its type, checks free space, then copies the body in 64 KB chunks
 * while raising progress events and watching a cancel flag. Completed files are counted, stored in
 * the transmitted table and have their thumbnail moved to the cache. Files that end in any other
 * state are deleted, and every finished item is reported to statistics.
 */
#pragma warning disable 1998
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using ObtaTia.Model;
using Shared.BaseClass;
using Shared.Utilities;
using ObtaTia.Managements;
using Windows.Web.Http;
using System.IO;

namespace ObtaTia.Utilities
{
    public class Downloader
    {
        private const string TAG = "Downloader";
        /// <summary>
        /// Raised once for each item the full-file loop takes, whatever state the item ends in.
        /// </summary>
        public delegate void DownloadedChangedHandler(TransferModel item);
        public event DownloadedChangedHandler DownloadedChanged;
        /// <summary>
        /// Receives the size of the chunk just written, not a running total.
        /// </summary>
        public delegate void BytesReceivedHandler(long bytes);
        public event BytesReceivedHandler BytesReceived;

        /// <summary>
        /// Set by CancelCurrent and read between chunks in DownloadingFile, which clears it when it
        /// acts on it and before each item turns Downloading, so a cancel made while no download is
        /// copying does not stop the next one.
        /// </summary>
        private bool _isCanceling = false;
        /// <summary>
        /// These flags are true while the matching loop is running, so Start never launches a
        /// second copy of a loop.
        /// </summary>
        private bool _downloadingRaw = false;
        private bool _downloadingThumbnail = false;

        private static Downloader _instance;
        /// <summary>
        /// Lazily created on first access, with no locking.
        /// </summary>
        public static Downloader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Downloader();
                }
                return _instance;
            }
        }

        private Downloader()
        {

        }

        /// <summary>
        /// Returns before any download finishes, because the two loops are async void and continue
        /// after their first await. Calling it again while both loops are running does nothing.
        /// </summary>
        public void Start()
        {
            if (!_downloadingThumbnail)
            {
                this.DownloadThumbnail();
            }

            if (!_downloadingRaw)
            {
                this.DownloadRaw();
            }

            Logger.I(TAG, "Downloader is working...");
        }

        public void Stop()
        {
            this.CancelAll();
        }

        public void CancelCurrent()
        {
            _isCanceling = true;
        }

        /// <summary>
        /// Clearing the shared list means neither loop finds another Waiting item, so both stop
        /// after their current item.
        /// </summary>
        public void CancelAll()
        {
            this.CancelCurrent();
            TransferManagement.Instance.TransferItems.Clear();
        }

        /// <summary>
        /// Item states go from Waiting to Downloading, then to Done or Failed. A failed
        /// item is set to Failed and is no longer Waiting, so this loop does not pick it again.
        /// </summary>
        private async void DownloadThumbnail()
        {
            this._downloadingThumbnail = true;

            while (_downloadingThumbnail)
            {
                var item = TransferManagement.Instance.TransferItems.FirstOrDefault(waiting => waiting.ThumbState == ThumbnailStateEnum.Waiting);

                if (item == null)
                {
                    this._downloadingThumbnail = false;
                    break;
                }

                try
                {
                    using HttpClient client = new HttpClient();
                    // Appends a norvomextoken query value made from a new GUID, so each request
                    // URI is different. This assumes ThumbnailUri already contains a query string.
                    Uri uri = new Uri(string.Format("{0}&norvomextoken={1}", item.ThumbnailUri, Guid.NewGuid().ToString()));
                    item.ThumbState = ThumbnailStateEnum.Downloading;

                    using var response = await client.GetAsync(uri);

                    // Needs a 200 OK response that also has a content-length header, otherwise the
                    // item is marked for a later retry.
                    if (!response.IsSuccessStatusCode || response.StatusCode != Windows.Web.Http.HttpStatusCode.Ok || !response.Content.Headers.ContainsKey("content-length"))
                    {
                        item.ThumbState = ThumbnailStateEnum.Failed;

                        Logger.I(TAG, "Thumbnail is not valid...");

                        continue;
                    }

                    // GenerateUniqueName keeps an existing thumbnail with the same name from being
                    // overwritten.
                    var file = await App.ThumbnailFolder.CreateFileAsync(FileInfoHelper.GetFileThumbnailName(item.RawName, (long)item.FileSize), CreationCollisionOption.GenerateUniqueName);

                    using (Stream fileStream = await file.OpenStreamForWriteAsync())
                    {
                        try
                        {
                            using (Stream inputStream = (await response.Content.ReadAsInputStreamAsync()).AsStreamForRead())
                            {
                                await inputStream.CopyToAsync(fileStream);
                                await inputStream.FlushAsync();
                            }

                            await fileStream.FlushAsync();
                        }
                        finally
                        {
                            if (fileStream != null)
                            {
                                fileStream.Dispose();
                            }
                        }

                        client.Dispose();
                        // The path is set only after the copy succeeds. MoveThumbnail later reads
                        // it to find the file.
                        item.ThumbnailPath = file.Path;
                        item.ThumbState = ThumbnailStateEnum.Done;
                    }
                }
                catch (Exception ex)
                {
                    Logger.E(TAG, "Download thumbnail failedex : {0}", ex.Message);
                    item.ThumbState = ThumbnailStateEnum.Failed;
                }
            }
        }

        /// <summary>
        /// Items are processed one at a time. Each file is awaited before the next Waiting item is
        /// searched for, so the list is scanned again after every file.
        /// </summary>
        private async void DownloadRaw()
        {
            this._downloadingRaw = true;

            while (_downloadingRaw)
            {
                var item = TransferManagement.Instance.TransferItems.FirstOrDefault(waiting => waiting.TransferState == TransferItemStateEnum.Waiting);

                if (item == null)
                {
                    this._downloadingRaw = false;
                    break;
                }

                await this.DownloadingFile(item);

                if (this.DownloadedChanged != null)
                {
                    this.DownloadedChanged(item);
                }
            }
        }

        /// <summary>
        /// On every early return the item is left in Failed or StorageFull, so the raw
        /// loop will not take it again.
        /// </summary>
        private async Task DownloadingFile(TransferModel item)
        {
            if (item == null)
            {
                return;
            }

            StorageFolder folder = null;

            try
            {
                folder = StorageHelper.GetLibraryFolder(item.FileType);

                if (folder == null)
                {
                    item.TransferState = TransferItemStateEnum.Failed;
                    return;
                }

                Logger.I(TAG, "Get storage folder : {0}...", folder.Path);
            }
            catch (Exception ex)
            {
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.I(TAG, "Get storage folder failed : {0}...", ex.Message);
                return;
            }

            HttpClient client = new HttpClient();
            HttpResponseMessage response = null;

            try
            {
                Uri uri = new Uri(string.Format("{0}&norvomextoken={1}", item.FileUri, Guid.NewGuid().ToString()));

                response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);

                if (!response.IsSuccessStatusCode || response.StatusCode != Windows.Web.Http.HttpStatusCode.Ok || !response.Content.Headers.ContainsKey("content-length"))
                {
                    client.Dispose();
                    item.TransferState = TransferItemStateEnum.Failed;
                    Logger.I(TAG, "File is not valid...");
                    return;
                }
            }
            catch (Exception ex)
            {
                if (response != null)
                {
                    response.Dispose();
                }

                client.Dispose();
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.E(TAG, "Download file failed - ex : {0}", ex.Message);
                return;
            }

            var contentLength = response.Content.Headers["content-length"];

            // The header text is parsed as a number. For example, "1048576" gives 1048576.0, which
            // must match FileSize exactly.
            var length = Convert.ToDouble(contentLength);

            // A zero or mismatched length rejects the file before anything is created on disk.
            if (length <= 0 || length != item.FileSize)
            {
                client.Dispose();
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.I(TAG, "File length is not valid...");
                return;
            }

            Logger.I(TAG, "Get dowload file, length : {0} bytes...", length.ToString());
            var count = 0;
            var retry = 10;
            StorageFile file = null;
            // Tries up to 10 times with no delay between attempts. GenerateUniqueName gives a new
            // name when RawName is already taken in the folder.
            while (count < retry)
            {
                try
                {
                    file = await folder.CreateFileAsync(item.RawName, CreationCollisionOption.GenerateUniqueName);
                    Logger.I(TAG, "Create file to cache file, path : {0}...", file.Path);
                    break;
                }
                catch (Exception ex)
                {
                    Logger.I(TAG, "Create file to cache file exception, ex : {0} ( path : {1} ) ...", ex.Message, folder.Path);
                }

                ++count;
            }

            if (file == null)
            {
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.I(TAG, "Create file failed");
                return;
            }

            // This check always runs after the earlier length check has ruled out a zero FileSize.
            // So when the free-space lookup returns 0, the file is always refused as
            // StorageFull.
            var freeSapce = this.GetStorageFreeSapceSize(file.Path);

            if (freeSapce < item.FileSize)
            {
                client.Dispose();
                item.TransferState = TransferItemStateEnum.StorageFull;
                // Removes the empty file just created, since no data will be written to it.
                await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                Logger.I(TAG, "Storage is not have enough space...");
                return;
            }

            // The attempt counter is reset so the stream-opening retries also get 10 tries.
            count = 0;
            Logger.I(TAG, "There is enough free space for downloading...");

            this._isCanceling = false;
            item.TransferState = TransferItemStateEnum.Downloading;
            Logger.I(TAG, "Change transfer state...");

            Stream inputStream = (await response.Content.ReadAsInputStreamAsync()).AsStreamForRead();
            Logger.I(TAG, "Open a async stream for reading ...");

            Stream fileStream = null;

            // Uses the same pattern of up to 10 attempts as file creation.
            while (count < retry)
            {
                try
                {
                    fileStream = await file.OpenStreamForWriteAsync();
                    Logger.I(TAG, "Open file as a stream for writting...");
                    break;
                }
                catch (Exception ex)
                {
                    Logger.I(TAG, "Open file as a stream for writting exception, ex : {0} ( path : {1} ) ...", ex.Message, file.Path);
                }

                ++count;
            }

            if (fileStream == null)
            {
                inputStream.Dispose();
                response.Dispose();
                client.Dispose();
                item.TransferState = TransferItemStateEnum.Failed;
                await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                Logger.I(TAG, "Open file as a stream for writting failed");
                return;
            }

            count = 0;

            Logger.I(TAG, "Downloading start...");

            try
            {
                // FilePath is set before copying, so MoveThumbnail and the database entry see the
                // final path.
                item.FilePath = file.Path;
                var buffer = new byte[1024 * 64];
                // The loop ends on cancel or when a read returns 0 bytes, meaning end of stream.
                // Cancel is checked only between chunks, so one in-flight read finishes first.
                while (true)
                {
                    if (this._isCanceling)
                    {
                        item.TransferState = TransferItemStateEnum.Canceled;
                        this._isCanceling = false;
                        Logger.I(TAG, "Downloading cancelled...");
                        break;
                    }

                    var size = await inputStream.ReadAsync(buffer, 0, buffer.Length);

                    if (size == 0)
                    {
                        item.TransferState = TransferItemStateEnum.Done;
                        Logger.I(TAG, "Downloading completed...");
                        break;
                    }

                    await fileStream.WriteAsync(buffer, 0, size);
                    // TransferedSize grows by each chunk, for example 65536 per full 64 KB read
                    // and a smaller final read.
                    item.TransferedSize += size;
                    buffer.Initialize();

                    if (this.BytesReceived != null)
                    {
                        this.BytesReceived(size);
                    }
                }

                // Only a finished download updates the per-type counters, adds the database entry
                // and moves the thumbnail. MoveThumbnail is not awaited.
                if (item.TransferState == TransferItemStateEnum.Done)
                {
                    switch (item.FileType)
                    {
                        case FileTypeEnum.Photo:
                            App.AppViewModel.RecievePictureFile((long)length);
                            break;

                        case FileTypeEnum.Music:
                            App.AppViewModel.RecieveMusicFile((long)length);
                            break;

                        case FileTypeEnum.Video:
                            App.AppViewModel.RecieveVideoFile((long)length);
                            break;

                        default:
                            App.AppViewModel.RecieveFile((long)length);
                            break;
                    }
                    App.DBTransmittedTable.Add(item);
                    this.MoveThumbnail(item);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.E(TAG, "Download file failed, ex : {0}", ex.Message);
            }
            catch (Exception ex)
            {
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.E(TAG, "Download file failed, ex : {0}", ex.Message);
            }
            finally
            {
                if (inputStream != null && inputStream.CanRead)
                {
                    inputStream.Dispose();
                }

                fileStream.Dispose();
                response.Dispose();
                client.Dispose();

                Logger.I(TAG, "Downloading resouce disposed...");
            }

            if (item.TransferState == TransferItemStateEnum.Failed
                || item.TransferState == TransferItemStateEnum.Canceled
                || item.TransferState == TransferItemStateEnum.StorageFull
                || item.TransferState == TransferItemStateEnum.Downloading)
            {
                await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
            }

            // Reports only items in a final state. Items that returned early above never reach
            // this report.
            if (item.TransferState != TransferItemStateEnum.Downloading && (item.TransferState != TransferItemStateEnum.Waiting) && (item.TransferState != TransferItemStateEnum.None))
            {
                StatisticAnalysisHelper.Event_Report_Transmission_Item_Info(item.GetAnalysisString(Channel.PeeringManager.Instance.DiscoveryMode));
            }
        }

        /// <summary>
        /// Moves the thumbnail into the cache folder, renamed to the MD5 string that MD5Helper
        /// builds from the downloaded file's path, and replaces any file already there. Errors are
        /// logged and ignored.
        /// </summary>
        private async void MoveThumbnail(TransferModel item)
        {
            await Task.Run(async () =>
            {
                try
                {
                    StorageFile thumb = await StorageFile.GetFileFromPathAsync(item.ThumbnailPath);
                    StorageFolder cacheFolder = await FileInfoHelper.GetCacheForder();
                    string md5 = MD5Helper.GetImageCacheMd5String(item.FilePath);

                    if (thumb != null)
                    {
                        await thumb.MoveAsync(cacheFolder, md5, NameCollisionOption.ReplaceExisting);
                    }
                }
                catch (Exception ex)
                {
                    Logger.E(TAG, "Move thumbnail file failed, ex : {0}", ex.Message);
                }
            });
        }

        /// <summary>
        /// Chooses the cached phone storage figure for paths under C:\Data\Users\Public and the SD
        /// card figure for every other path. A missing model or an exception gives 0.
        /// </summary>
        private UInt64 GetStorageFreeSapceSize(String path)
        {
            try
            {
                String tag = path.Substring(0, 1);

                StorageSpaceModel storageSpace;

                if (path.StartsWith("C:\\Data\\Users\\Public"))
                {
                    storageSpace = App.StorageSpacePhone;
                }
                else
                {
                    storageSpace = App.StorageSpaceSDCard;
                }

                if (storageSpace != null)
                {
                    return storageSpace.FreeSpaceByte;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Logger.E(TAG, "Path is not valid...ex : {0}", ex.Message);
                return 0;
            }
        }
    }
}
