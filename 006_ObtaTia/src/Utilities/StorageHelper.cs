/*
 * Maps a file type to a storage folder. Videos and audio go to the phone's known libraries and
 * images to the camera roll. General files, and any type not listed, fall back to
 * App.DefaultStorageFolder.
 */
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using Shared.BaseClass;
using ObtaTia.Model;

namespace ObtaTia.Utilities
{
    public class StorageHelper
    {
        private const string TAG = "StorageHelper";

        public static StorageFolder GetLibraryFolder(FileTypeEnum fileType)
        {
            switch (fileType)
            {
                case FileTypeEnum.File:
                    return App.DefaultStorageFolder;
                case FileTypeEnum.Video:
                    return KnownFolders.VideosLibrary;
                case FileTypeEnum.Music:
                    return KnownFolders.MusicLibrary;
                case FileTypeEnum.Photo:
                    return KnownFolders.CameraRoll;                
                default:
                    return App.DefaultStorageFolder;
            }
        }
    }
}
