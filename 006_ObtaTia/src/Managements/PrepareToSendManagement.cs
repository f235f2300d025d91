/*
 * Holds the files chosen for sending in one static dictionary keyed by each file's Identifier, so
 * adding the same file twice keeps the first entry. Files arrive either as ready models or as
 * storage items, which are wrapped and have their properties read before being stored. The count
 * and the summed size feed the gift-box display string. GetNorvoMexemsMessage turns every stored
 * file into a message body for the peer, or returns null when nothing is stored.
 */
using ObtaTia.Model;
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.Utilities;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage;

namespace ObtaTia.Managements
{
    /// <summary>
    /// 管理需要发送的资源
    /// </summary>
    public sealed class PrepareToSendManagement
    {
        private static Dictionary<string, FileInfoModel> _prepareToUploadList;
        /// <summary>
        /// The dictionary is created lazily on first access; every member goes through this
        /// property, so none of them reads the field while it is null.
        /// </summary>
        private static Dictionary<string, FileInfoModel> PrepareToUploadList
        {
            get
            {
                if (_prepareToUploadList == null)
                {
                    _prepareToUploadList = new Dictionary<string, FileInfoModel>();
                }
                return _prepareToUploadList;
            }
        }

        /// <summary>
        /// 资源个数
        /// </summary>
        public static int FilesCount
        {
            get
            {
                return PrepareToUploadList.Count;
            }
        }

        /// <summary>
        /// 资源大小
        /// </summary>
        public static string FilesSize
        {
            get
            {
                // A model whose GetFileInfo has not run, or failed before reading the size, has
                // FileSize 0 and adds nothing to the total.
                return Utils.AdjustedFileSize(PrepareToUploadList.Values.ToList().Sum(item => item.FileSize));
            }
        }

        public static string GiftboxDisplayString
        {
            get
            {
                // The count comes first, then the size text from AdjustedFileSize, joined by the
                // separator shown.
                return string.Format("{0}个 / {1}", FilesCount.ToString(), FilesSize);
            }
        }
        public static void Clear()
        {
            PrepareToUploadList.Clear();
        }

        public static void AddPrepareToSendItem(FileInfoModel file)
        {
            // Null files and identifiers already in the list are ignored, so the first model added
            // for a path stays.
            if (file != null && !PrepareToUploadList.ContainsKey(file.Identifier))
            {
                PrepareToUploadList.Add(file.Identifier,file);
            }
        }

        /// <summary>
        /// The method is async void, so the caller cannot await it, and FilesCount may not yet
        /// include these files right after the call.
        /// </summary>
        public static async void AddPrepareToSendItems(IList<FileInfoModel> files)
        {
            foreach (var item in files)
            {
                // Duplicates are skipped before GetFileInfo, so their properties are not read
                // again.
                if (PrepareToUploadList.ContainsKey(item.Identifier))
                {
                    continue;
                }
                await item.GetFileInfo();
                PrepareToUploadList.Add(item.Identifier, item);
            }

        }

        public static async System.Threading.Tasks.Task AddPrepareToSendItems(IEnumerable<IStorageItem> items)
        {
            foreach (var item in items)
            {
                var model = new FileInfoModel(item as StorageFile);
                // Properties are read for every item, including one whose identifier is already
                // stored; that later duplicate is then dropped.
                await model.GetFileInfo();
                if (!PrepareToUploadList.ContainsKey(model.Identifier))
                {
                    PrepareToUploadList.Add(model.Identifier, model);
                }
            }
        }

        public static FileInfoModel GetPrepareToSendItem(string id)
        {
            // An unknown id gives null instead of throwing.
            if (PrepareToUploadList.ContainsKey(id))
            {
                return PrepareToUploadList[id];
            }
            else
            {
                return null;
            }
        }

        public static void RemovePrepareToSendItem(string id)
        {
            if (PrepareToUploadList.ContainsKey(id))
            {
                PrepareToUploadList.Remove(id);
            }
        }

        public static void RemoveAllPrepareToSendItem()
        {
            PrepareToUploadList.Clear();
        }

        public static NorvoMexemsMessage GetNorvoMexemsMessage()
        {
            List<Shared.MessageProtocol.JsonMessage.MessageBody.NorvoMexemMessageBody> messageBodys = new List<Shared.MessageProtocol.JsonMessage.MessageBody.NorvoMexemMessageBody>();
            // One body is built per stored file, in the dictionary's enumeration order.
            foreach (var item in PrepareToUploadList)
            {
                // id and record_id both carry the file's Identifier, sender is this device's id,
                // and duration is in whole milliseconds, 0 for files with no duration read.
                messageBodys.Add(new Shared.MessageProtocol.JsonMessage.MessageBody.NorvoMexemMessageBody
                {
                    id = item.Key,
                    type = item.Value.FileType.ToString().ToLower(),
                    filepath = item.Value.File.Path,
                    has_item = true,
                    albumname = item.Value.Album,
                    url = "http://dumy",
                    record_id = item.Key,// 指出这个资源是否已经发送给对方
                    sender = DeviceInfos.Instance.DeviceID,
                    rawfilename = item.Value.Name,
                    filesize = item.Value.FileSize,
                    has_thumbnail = true,
                    rawfile_ext = item.Value.FileExtension,
                    showname = item.Value.DisplayName,
                    name = item.Value.DisplayName,
                    autoopen = false,
                    filename = "dumy",
                    duration = (long)item.Value.Duration.TotalMilliseconds,
                });
            }

            // When no files are stored there is no message at all, so callers must handle null.
            if (messageBodys.Count > 0)
            {
                //添加资源
                NorvoMexemsMessage result = new NorvoMexemsMessage();
                result.AddContentItems(messageBodys);
                return result;
            }
            else
            {
                return null;
            }
        }
    }


    
}
