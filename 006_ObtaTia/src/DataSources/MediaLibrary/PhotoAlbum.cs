/*
 * Represents a photo album that can span several storage folders, starting with the one given to
 * the constructor and extended through AddFolder. GetFiles and GetGroupingPhotoByDatetimeAndAlbum
 * refill the shared PhotoByAlbum list from every folder, then either return the list or group it
 * by creation day. StartGetThumbnailAsync walks that list in a background task, calling
 * GetFileInfo on each item, and StopGetThumbnailAsync cancels that run through the stored token
 * source. The files must therefore be loaded before thumbnails are started.
 */
namespace ObtaTia.DataSources.MediaLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.BaseClass;
    using Shared.Utilities;

    public class PhotoAlbum : ObtaTia.Utilities.Notifier
    {
        private const string TAG = "PhotoAlbum";

        /// <summary>
        /// Task created by the most recent StartGetThumbnailAsync call.
        /// </summary>
        private Task _Task;

        /// <summary>
        /// Token source of the most recent run; the run sets it back to null when it finishes,
        /// unless a newer run has replaced it.
        /// </summary>
        private CancellationTokenSource _TokenSource;

        public PhotoAlbum(Windows.Storage.StorageFolder folder)
        {
            this.FolderList = new List<Windows.Storage.StorageFolder>();

            this.Name = folder.Name;

            // Folder names found in PhotoLibrary.SpecialPictureFolderNameDict take their display
            // text from that dictionary instead of the folder's own DisplayName.
            if (PhotoLibrary.SpecialPictureFolderNameDict.ContainsKey(this.Name))
            {
                this.DisplayName = PhotoLibrary.SpecialPictureFolderNameDict[this.Name];
            }
            else
            {
                this.DisplayName = folder.DisplayName;
            }

            this.FolderList.Add(folder);
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public string Thumbnail { get; private set; }

        private List<Windows.Storage.StorageFolder> FolderList { get; set; }

        public IReadOnlyList<Windows.Storage.StorageFolder> Folders
        {
            get
            {
                return this.FolderList;
            }
        }

        public List<Model.FileInfoModel> PhotoByAlbum { get; private set; }

        public IReadOnlyList<Model.FileInfoModel> Files 
        { 
            get 
            {
                // Returns the same list instance, so a caller's reference sees later reloads.
                return this.PhotoByAlbum == null ? null : this.PhotoByAlbum;
            } 
        }
        
        public Int32 FilesCount
        {
            get
            {
                // Stays 0 until a load has created the list.
                return this.PhotoByAlbum == null ? 0 : this.PhotoByAlbum.Count;
            }
        }

        public void AddFolder(Windows.Storage.StorageFolder folder)
        {
            // Folders are matched by Path, so another StorageFolder object for an already listed
            // path is ignored and raises no notification.
            Windows.Storage.StorageFolder found = this.FolderList.Find(item => item.Path.Equals(folder.Path));
            if (found == null)
            {
                this.FolderList.Add(folder);
                this.NotifyPropertyChanged("Folders");
            }
        }

        public async Task<List<GroupingItemList<object>>> GetGroupingPhotoByDatetimeAndAlbum()
        {
            // GetFilesAsync clears this list, so it must exist before that call.
            if (this.PhotoByAlbum == null)
            {
                this.PhotoByAlbum = new List<Model.FileInfoModel>();
            }
            // Unlike GetFiles, this method has no try/catch, so folder errors reach the caller,
            // and it raises no property notifications.
            await this.GetFilesAsync();
            
            if (this.PhotoByAlbum.Count > 0)
            {
                var list = new List<GroupingItemList<object>>();
                // Groups by the creation date formatted as a day string. Two photos created on the
                // same day at 09:00 and 21:00 share one group. Groups appear in the order their
                // first item occurs in PhotoByAlbum.
                var query = from item in this.PhotoByAlbum
                            group item by item.File.DateCreated.ToString("yyyy-MM-dd") into g
                            select new { GroupName = g.Key, Items = g };

                foreach (var g in query)
                {
                    GroupingItemList<object> info = new GroupingItemList<object>();
                    info.Key = g.GroupName;
                    foreach (Model.FileInfoModel item in g.Items)
                    {
                        info.Add(item);
                    }
                    list.Add(info);
                }
                return list;
            }

            // An album with no files yields null, not an empty list.
            return null;
        }

        public async Task<IReadOnlyList<Model.FileInfoModel>> GetFiles()
        {
            if (this.PhotoByAlbum == null) 
            {
                this.PhotoByAlbum = new List<Model.FileInfoModel>();
            }
            
            try
            {
                await this.GetFilesAsync();
                
                // Notifies only after a successful reload, so bound views refresh both the list
                // and its count.
                this.NotifyPropertyChanged("Files");
                this.NotifyPropertyChanged("FilesCount");

                return this.Files;
            }
            catch (Exception ex)
            { 
                // The error is logged and swallowed, and the caller gets null.
                Logger.E(TAG, "Get files of album({0}) failed ex : {1}", this.Name, ex.Message);
            }

            return null;
        }

        private async Task<List<Model.FileInfoModel>> GetFilesAsync()
        {
            // Clearing first keeps repeated loads from duplicating entries.
            this.PhotoByAlbum.Clear();

            foreach (Windows.Storage.StorageFolder folder in this.FolderList)
            {
                IReadOnlyList<Windows.Storage.StorageFile> files = await folder.GetFilesAsync();

                // Sorting is per folder. With folders A and B, all of A's files come first in
                // ascending creation order, followed by all of B's.
                List<Windows.Storage.StorageFile> list = files.OrderBy(item => item.DateCreated).ToList();

                foreach (var item in list)
                {
                    this.PhotoByAlbum.Add(new Model.FileInfoModel(item));
                }
            }
            
            return this.PhotoByAlbum;
        }

        public void StartGetThumbnailAsync(Boolean SortByDesc = false)
        {
            // Requires files to have been loaded by GetFiles or the grouping method.
            if (this.PhotoByAlbum == null || this.PhotoByAlbum.Count <= 0)
            {
                Logger.W(TAG, "photo is null");
                return;
            }
            // The local token source is captured so the task checks its own token even if a later
            // call replaces _TokenSource.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            this._TokenSource = tokenSource;
            this._Task = new Task(async () =>
            {
                Logger.I(TAG, "Task [{0}] : 被创建...", this._Task.Id.ToString());
                if (SortByDesc == false)
                {
                    for (Int32 i = 0; i < this.PhotoByAlbum.Count; ++i)
                    {
                        // Cancellation is checked only between items, so a GetFileInfo call
                        // already in progress still finishes.
                        if (tokenSource.Token.IsCancellationRequested)
                        {
                            Logger.I(TAG, "Task [{0}] : 终止Task...", this._Task.Id.ToString());
                            break;
                        }
                        await this.PhotoByAlbum[i].GetFileInfo();
                    }
                }
                else
                {
                    // Walks from the last index down, handling the newest files of each folder
                    // first.
                    for (Int32 j = this.PhotoByAlbum.Count - 1; j >= 0; --j)
                    {
                        if (tokenSource.Token.IsCancellationRequested)
                        {
                            Logger.I(TAG, "Task [{0}] : 终止Task...", this._Task.Id.ToString());
                            break;
                        }
                        await this.PhotoByAlbum[j].GetFileInfo();
                    }
                }
                
                // Clears the field only if no newer run has taken it over.
                if (this._TokenSource == tokenSource)
                {
                    this._TokenSource = null;
                }
            }, tokenSource.Token);
            // The task is created unstarted and started here.
            this._Task.Start();
            Logger.I(TAG, "Task [{0}] : 被启动...", this._Task.Id.ToString());
        }

        /// <summary>
        /// Cancels only the run stored in _TokenSource, and does nothing once that run has cleared
        /// the field.
        /// </summary>
        public void StopGetThumbnailAsync()
        {
            if (this._TokenSource != null)
            {
                this._TokenSource.Cancel();
            }
        }
    }
}
