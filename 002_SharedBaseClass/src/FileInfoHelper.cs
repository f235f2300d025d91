/*
 * Manages an image cache folder in the app's local storage and classifies files by extension.
 * Cache file names come from an MD5 string of the image URL, so the same URL always maps to the
 * same file. Lookups resolve that relative path against the local folder and return null when the
 * file is not there. File types are decided by checking the image, audio and video extension lists
 * in that order.
 */
using Shared.Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace Shared.BaseClass
{
    public class FileInfoHelper
    {
        private const string TAG = "FileInfoHelper";
        private const string CachePath = "ImageCache";
        private static readonly StorageFolder _localForder = ApplicationData.Current.LocalFolder;
        private static StorageFolder _cacheForder = null;

        public static StorageFolder LocalForder
        {
            get { return _localForder; }
        }

        /// <summary>
        /// Opens or creates the folder once and keeps it, so later calls return the stored folder
        /// without touching storage.
        /// </summary>
        public static async Task<StorageFolder> GetCacheForder()
        {
            if (null == _cacheForder)
            {
                _cacheForder = await LocalForder.CreateFolderAsync(CachePath, CreationCollisionOption.OpenIfExists);
            }
            return _cacheForder;
        }

        /// <summary>
        /// Clears the stored folder, so the next GetCacheForder call asks storage again and creates
        /// the folder if it is gone.
        /// </summary>
        public static void ResetCacheFolder()
        {
            _cacheForder = null;
        }

        /// <summary>
        /// Returns a path relative to the local folder, such as ImageCache\&lt;MD5 string of the
        /// URL&gt;. It does not create the folder or the file.
        /// </summary>
        public static string GetCacheFilePath(string imageUrl)
        {
            var fileName = MD5Helper.GetImageCacheMd5String(imageUrl);
            return System.IO.Path.Combine(CachePath, fileName);
        }

        /// <summary>
        /// Any failure, including a missing file or a missing cache folder, yields null. So null
        /// means the image is not cached or could not be opened.
        /// </summary>
        public static async Task<StorageFile> GetCacheImage(string imageurl)
        {
            StorageFile sf = null;
            try
            {
                sf = await LocalForder.GetFileAsync(FileInfoHelper.GetCacheFilePath(imageurl));
            }
            catch
            {
                return null;
            }

            return sf;
        }

        /// <summary>
        /// Builds the name from the file name and its size: C:\a\b.png with 2048 bytes gives
        /// b.png_2048.jpg.
        /// </summary>
        public static string GetFileThumbnailName(string FileName, long FileSize)
        {
            return string.Format("{0}_{1}.jpg", System.IO.Path.GetFileName(FileName), FileSize.ToString());
        }

        /// <summary>
        /// Accepts an extension with or without the leading dot, or a whole file name. "png"
        /// becomes ".png" and maps to Photo. "a.mp3" becomes ".a.mp3", whose extension .mp3 maps to
        /// Music. Null or empty input gives File.
        /// </summary>
        public static FileTypeEnum GetFileType(string extName)
        {
            if (string.IsNullOrEmpty(extName))
            {
                return FileTypeEnum.File;
            }

            string filetype = extName;
            if (!extName[0].Equals('.'))
            {
                filetype = string.Format(".{0}", filetype);
            }

            if (FileInfoHelper.IsImageFile(filetype))
                return FileTypeEnum.Photo;
            else
            {
                if (FileInfoHelper.IsAudioFile(filetype))
                    return FileTypeEnum.Music;
                else
                {
                    if (FileInfoHelper.IsVideoFile(filetype))
                        return FileTypeEnum.Video;
                    else
                        return FileTypeEnum.File;
                }
            }
        }

        /// <summary>
        /// 判断是否为文档文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>是true,否false</returns>
        private static bool IsDocumentFile(string filePath)
        {
            string[] strs = new string[] { ".doc", ".docx", ".rtf", ".txt", ".xls", ".xlsx", ".ppt", ".pptx" };
            // Matching ignores case because the extension is lowercased first, so ".DOCX" counts
            // as a document.
            return strs.Contains<string>(System.IO.Path.GetExtension(filePath).ToLower());
        }

        /// <summary>
        /// 判断是否为图片文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        private static bool IsImageFile(string filePath)
        {
            string[] imageExtension = new string[]{ ".jpg",".jpeg",".png",".gif",".bmp",".tif",".tiff"};
            return imageExtension.Contains<string>(System.IO.Path.GetExtension(filePath).ToLower());
        }

        /// <summary>
        /// 判断是否为音频文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>是true,否false</returns>
        private static bool IsAudioFile(string filePath)
        {
            string[] audioExtension = new string[] { ".mp3", ".wma", ".m4a", ".ogg", ".wav",".mid" };
            return audioExtension.Contains<string>(System.IO.Path.GetExtension(filePath).ToLower());
        }

        /// <summary>
        /// 判断是否为视频文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>是true,否false</returns>
        private static bool IsVideoFile(string filePath)
        {
            string[] videoExtension = new string[] { ".mp4", ".wmv", ".asf", ".m4v", ".avi", ".3gp", ".flv",".mov" };
            return videoExtension.Contains<string>(System.IO.Path.GetExtension(filePath).ToLower());
        }
    }
}
