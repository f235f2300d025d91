/*
 * Names the library kinds and, for pictures, videos and music, loads the top-level files of the
 * matching known folder when the model is built.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace ObtaTia.Model
{
    public enum LibraryTypeEnum
    {
        PicturesLibrary,
        VideosLibrary,
        DocumentsLibrary,
        RemovableDevices,
        HistoryLibrary,
        MusicLibrary
    }

    /// <summary>
    /// A library of the test bed pages; Files stays null for the libraries this app has no folder of.
    /// </summary>
    public class LibraryInfoModel
    {
        public LibraryInfoModel(LibraryTypeEnum type)
        {
            LibraryType = type;
            // LoadFiles is async void, so Files is still null when the constructor returns and is
            // filled in later without any change notification.
            LoadFiles();
        }

        public LibraryTypeEnum LibraryType { get; private set; }
        public IReadOnlyList<StorageFile> Files { get; private set; }

        private async void LoadFiles()
        {
            StorageFolder folder;
            switch (LibraryType)
            {
                case LibraryTypeEnum.PicturesLibrary: folder = KnownFolders.PicturesLibrary; break;
                case LibraryTypeEnum.VideosLibrary: folder = KnownFolders.VideosLibrary; break;
                case LibraryTypeEnum.MusicLibrary: folder = KnownFolders.MusicLibrary; break;
                // Documents, removable devices and history have no folder here, so Files stays
                // null for them.
                default: return;
            }
            try
            {
                Files = await folder.GetFilesAsync();
            }
            catch (Exception)
            {
            }
        }

        public override string ToString()
        {
            return LibraryType.ToString();
        }
    }
}
