/*
 * Lists the device's Videos library, caches the files as models, and groups them by the character
 * key that App.LocalCultureGroupingCharacters gives each display name.
 * GetGroupingVideoByNameLetter fills the shared VideoResources cache, and StartGetThumbnailAsync
 * needs that cache already filled. It starts a background task that calls GetFileInfo on each
 * cached item in turn. StopGetThumbnailAsync cancels that task through the shared token source.
 */
using Shared.BaseClass;
using Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Search;

namespace ObtaTia.DataSources.MediaLibrary
{
    /// <summary>
    /// 视频库
    /// </summary>
    public class VideoLibrary
    {
        #region Fields

        private const string TAG = "VideoLibrary";
        /// <summary>
        /// Hold the most recently started worker and its token source, shared by the start, stop
        /// and worker methods.
        /// </summary>
        private static Task _Task;
        private static CancellationTokenSource _TokenSource;

        #endregion

        #region Properties

        /// <summary>
        /// 视频资源文件
        /// </summary>
        private static List<Model.FileInfoModel> VideoResources { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null rather than an empty list when the library yields no files.
        /// </summary>
        public static async Task<List<GroupingItemList<object>>> GetGroupingVideoByNameLetter()
        {
            // An empty cache counts as not loaded, so a library with no videos is queried again on
            // every call.
            if (VideoResources == null || VideoResources.Count <= 0)
            {
                VideoResources = await GetVideoResources();
            }

            if (VideoResources.Count > 0)
            {
                List<GroupingItemList<object>> result = new List<GroupingItemList<object>>();

                // Items are sorted by their grouping key and then grouped by the same key, so
                // groups come out in key order. For example, if Lookup gives "A" for two names and
                // "B" for one, the result is group A with two items, then group B with one.
                var query = from item in VideoResources
                            orderby App.LocalCultureGroupingCharacters.Lookup(item.DisplayName)
                            group item by App.LocalCultureGroupingCharacters.Lookup(item.DisplayName) into g
                            select new
                            {
                                GroupName = g.Key,
                                Items = g
                            };

                foreach (var g in query)
                {
                    GroupingItemList<object> gil = new GroupingItemList<object>();
                    gil.Key = g.GroupName;

                    foreach (var item in g.Items)
                    {
                        gil.Add(item);
                    }

                    result.Add(gil);
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// 获取视频资源
        /// </summary>
        /// <returns></returns>
        private static async Task<List<Model.FileInfoModel>> GetVideoResources()
        {
            IReadOnlyList<Windows.Storage.StorageFile> files = null;

            try
            {
                // Any exception from the query is swallowed, which leaves files null and yields an
                // empty list.
                files = await Windows.Storage.KnownFolders.VideosLibrary.GetFilesAsync(CommonFileQuery.OrderByName);
            }
            catch
            {

            }
            
            List<Model.FileInfoModel> fileInfos = new List<Model.FileInfoModel>();

            if (files != null)
            {
                foreach (var file in files)
                {
                    fileInfos.Add(new Model.FileInfoModel(file));
                }
            }

            return fileInfos;
        }

        /// <summary>
        /// 开始异步获取视频缩略图
        /// </summary>
        public static void StartGetThumbnailAsync()
        {
            // The cache must already be filled by GetGroupingVideoByNameLetter, or only a warning
            // is logged.
            if (VideoLibrary.VideoResources == null)
            {
                Logger.W(TAG, "VideoResources is null");
                return;
            }

            // Each call creates a fresh token source and task, replacing those stored by an
            // earlier call.
            _TokenSource = new CancellationTokenSource();
            _Task = new Task(GetThumbnailAsync, _TokenSource.Token);
            _Task.Start();
            Logger.I(TAG, "Task [{0}] : 被启动...", _Task.Id.ToString());
        }

        /// <summary>
        /// 停止异步获取视频缩略图
        /// </summary>
        public static void StopGetThumbnailAsync()
        {
            if (_TokenSource != null)
            {
                // The worker checks cancellation only between items, so a GetFileInfo call already
                // awaiting runs to its end.
                _TokenSource.Cancel();
            }
        }

        /// <summary>
        /// 异步获取缩略图
        /// </summary>
        private async static void GetThumbnailAsync()
        {
            Logger.I(TAG, "Task [{0}] : 被创建...", _Task.Id.ToString());

            // Files are processed one at a time, each awaited before the next starts.
            foreach (var item in VideoLibrary.VideoResources)
            {
                if (_TokenSource.Token.IsCancellationRequested)
                {
                    Logger.I(TAG, "Task [{0}] : 终止Task...", _Task.Id.ToString());
                    break;
                }
                await item.GetFileInfo();
            }
        }

        #endregion
    }
}
