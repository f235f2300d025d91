/*
 * Loads the music library into a static cached list of file models and returns it grouped under
 * keys derived from each item's display name. It can also walk that cache in the background to
 * fill in per-file tag details. The grouping call fills the cache when it is null or empty, and
 * the background walk does nothing until the cache exists, so grouping must run first. Start and
 * stop share one static token source, so stopping cancels only the most recently started walk.
 */
using Shared.BaseClass;
using Shared.Utilities;
using ObtaTia.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace ObtaTia.DataSources.MediaLibrary
{
    public class MusicLibrary
    {
        private const string TAG = "MusicLibrary";

        #region start async method

        /// <summary>
        /// Holds the unwrapped task of the latest background walk; a continuation on it logs the
        /// final status flags.
        /// </summary>
        private static Task _Task;
        private static System.Threading.CancellationTokenSource _TokenSource;

        /// <summary>
        /// Returns null rather than an empty list when the library yields no files, so callers must
        /// check for null.
        /// </summary>
        public static async Task<List<GroupingItemList<object>>> GetGroupingMusicByNameLetter()
        {
            if (MusicResources == null || MusicResources.Count <= 0)
            {
                MusicResources = await GetMusicResources();
            }

            if (MusicResources.Count > 0)
            {
                var groupingItemLists = new List<GroupingItemList<object>>();

                // Groups are ordered by key. Within a group, items keep the cache's order, which
                // is the by-name order of the file query, because LINQ ordering and grouping both
                // keep source order for equal keys.
                var groups = from item in MusicResources
                             orderby App.LocalCultureGroupingCharacters.Lookup(item.DisplayName)
                             group item by App.LocalCultureGroupingCharacters.Lookup(item.DisplayName)
                                 into g
                                 select new
                                 {
                                     GroupName = g.Key,
                                     Items = g
                                 };

                foreach (var group in groups)
                {
                    var groupingItemList = new GroupingItemList<object>();
                    groupingItemList.Key = group.GroupName;

                    foreach (var t in group.Items)
                    {
                        groupingItemList.Add(t);
                    }

                    groupingItemLists.Add(groupingItemList);
                }

                return groupingItemLists;
            }

            return null;
        }

        private static async Task<List<FileInfoModel>> GetMusicResources()
        {
            IReadOnlyList<StorageFile> files = null;
            var musicResources = new List<FileInfoModel>();
            try
            {
                files = await KnownFolders.MusicLibrary.GetFilesAsync(CommonFileQuery.OrderByName);
                foreach (var file in files)
                {
                    musicResources.Add(new FileInfoModel(file));
                }
            }
            catch (Exception)
            {
                // If the query throws, the files already wrapped are returned. An empty result
                // makes the grouping call return null, and the next call queries again.
                Logger.E(TAG, "OrderByName failed");
                return musicResources;
            }
            return musicResources;
        }

        private static List<FileInfoModel> MusicResources { get; set; }

        public static void StartGetMusicID3Info()
        {
            if (MusicResources == null)
            {
                Logger.W(TAG, "MusicResources is null");
                return;
            }

            _TokenSource = new System.Threading.CancellationTokenSource();
            // The delegate is async, so this task yields an inner Task. Unwrap below gives one
            // task that ends only when the whole loop finishes.
            var getInfo = new Task<Task>(async () =>
            {
                try
                {
                    foreach (var item in MusicResources)
                    {
                        // Cancellation is checked only between files. The
                        // OperationCanceledException it throws is caught below and logged, so the
                        // walk ends without a fault.
                        _TokenSource.Token.ThrowIfCancellationRequested();
                        await item.GetFileInfo();
                    }
                }
                catch (Exception ex)
                {
                    Logger.E(TAG, "Get ID3 info stopped ex : {0}", ex.Message);
                }

            }, _TokenSource.Token);
            _Task = getInfo.Unwrap();

            _Task.ContinueWith((task) =>
            {
                string logOut = string.Format("任务完成，完成状态：\r" +
                                             "IsCanceled={0}\r" +
                                             "IsCompleted={1}\r" +
                                             "IsFaulted={2}", task.IsCanceled, task.IsCompleted, task.IsFaulted);
                Logger.I(TAG, logOut);
            });

            getInfo.Start();
        }

        /// <summary>
        /// Does nothing before the first start.
        /// </summary>
        public static void StopGetMusicID3Info()
        {
            if (_TokenSource != null)
            {
                _TokenSource.Cancel();
            }
        }


        #endregion
    }
}
