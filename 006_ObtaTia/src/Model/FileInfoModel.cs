/*
 * The constructor fixes the identity and the type from the path and the extension, while
 * GetFileInfo later fills the size, the album and duration for music, the duration for video, and
 * a cached thumbnail copy. Listeners are told about the size, duration and thumbnail after
 * GetFileInfo, whether or not reading succeeded.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Shared.BaseClass;
using Shared.Utilities;
using ObtaTia.Utilities;

namespace ObtaTia.Model
{
    /// <summary>
    /// One local file: its names at once, its size, media properties and thumbnail on GetFileInfo.
    /// Identifier is the MD5 string of the path, which is also the thumbnail's name in ImageCache
    /// (where HttpServer serves it from).
    /// </summary>
    public class FileInfoModel : Notifier
    {
        private const String TAG = "FileInfoModel";

        public FileInfoModel(StorageFile file)
        {
            File = file;
            // The same path always gives the same identifier, which PrepareToSendManagement uses
            // as its key for spotting duplicates.
            Identifier = MD5Helper.GetImageCacheMd5String(file.Path);
            FileType = FileInfoHelper.GetFileType(file.FileType);
        }

        public String Identifier { get; private set; }
        public FileTypeEnum FileType { get; private set; }
        public StorageFile File { get; private set; }
        public Int64 FileSize { get; private set; }
        public String FileExtension { get { return File.FileType; } }
        public String Name { get { return File.Name; } }
        public String DisplayName { get { return File.DisplayName; } }
        public String Album { get; private set; }
        public TimeSpan Duration { get; private set; }
        public String Thumbnail { get; private set; }

        public async Task GetFileInfo()
        {
            try
            {
                // Size is an unsigned 64-bit value, cast to match the Int64 property.
                FileSize = (Int64)(await File.GetBasicPropertiesAsync()).Size;
                if (FileType == FileTypeEnum.Music)
                {
                    var music = await File.Properties.GetMusicPropertiesAsync();
                    Album = music.Album;
                    Duration = music.Duration;
                }
                else if (FileType == FileTypeEnum.Video)
                {
                    Duration = (await File.Properties.GetVideoPropertiesAsync()).Duration;
                }

                // The thumbnail is requested at 200 pixels in DocumentsView mode; a missing or
                // empty thumbnail leaves Thumbnail unchanged.
                using (var thumb = await File.GetThumbnailAsync(ThumbnailMode.DocumentsView, 200, ThumbnailOptions.ResizeThumbnail))
                {
                    if (thumb != null && thumb.Size > 0)
                    {
                        // ReplaceExisting overwrites an earlier thumbnail of the same file.
                        var cache = await (await FileInfoHelper.GetCacheForder()).CreateFileAsync(Identifier, CreationCollisionOption.ReplaceExisting);
                        using (var stream = await cache.OpenStreamForWriteAsync())
                        {
                            await thumb.AsStreamForRead().CopyToAsync(stream);
                        }
                        Thumbnail = cache.Path;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining steps, but the values set before it are kept.
                Logger.E(TAG, "Get file({0}) info failed ex : {1}", File.Path, ex.Message);
            }
            // These notifications are raised even after a failure, so bindings refresh with
            // whatever was read.
            NotifyPropertyChanged("FileSize");
            NotifyPropertyChanged("Duration");
            NotifyPropertyChanged("Thumbnail");
        }
    }
}
