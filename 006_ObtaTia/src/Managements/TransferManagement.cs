/*
 * Keeps one list of files being sent to or received from peers, and passes progress from the
 * download and upload channels on to listeners. The singleton subscribes to Downloader and
 * HttpServer in its constructor, so their item state changes and byte counts come back out through
 * this class's own events. AddTransferItem turns each entry of a peer message into a
 * TransferModel, with a cleaned file name and fetch URIs built from the sender's base URL, and
 * then raises TransferListItemAdded. Cancellation finds an item by record id, stops the channel
 * that matches the item's current state, and then marks the item Canceled.
 */
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage;
using Shared.MessageProtocol.JsonMessage.MessageBody;
using Shared.Utilities;
using Shared.Utilities.Network;
using ObtaTia.Channel;
using ObtaTia.Channel.MicroHTTPServer;
using ObtaTia.Model;
using ObtaTia.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.UI.Core;

namespace ObtaTia.Managements
{
    public class TransferManagement
    {
        private const string TAG = "TransferManagement";

        // Events
        public delegate void TransferListItemsStateChangedHandler(TransferModel item);
        public event TransferListItemsStateChangedHandler TransferListItemsStateChanged;
        public delegate void TransferListItemAddedHandler();
        public event TransferListItemAddedHandler TransferListItemAdded;
        public delegate void BytesTransferedHandler(long bytes);
        public event BytesTransferedHandler BytesTransfered;

        private ObservableCollection<TransferModel> _transferItems;
        /// <summary>
        /// Created on first read, so callers never get null.
        /// </summary>
        public ObservableCollection<TransferModel> TransferItems
        {
            get
            {
                if (_transferItems == null)
                {
                    _transferItems = new ObservableCollection<TransferModel>();
                }
                return _transferItems;
            }
        }

        /// <summary>
        /// Counts items that are still pending: Waiting, None, or actively Downloading or
        /// Uploading. Any exception thrown during the count gives 0 instead.
        /// </summary>
        public int NotCompletedItemCount
        {
            get
            {
                try
                {
                    return TransferItems.Where(
                        items => items.TransferState == TransferItemStateEnum.Downloading
                        || items.TransferState == TransferItemStateEnum.Uploading
                        || items.TransferState == TransferItemStateEnum.Waiting
                        || items.TransferState == TransferItemStateEnum.None
                    ).Count();
                }
                catch
                {
                    return 0;
                }
            }
        }

        private static TransferManagement _transferManagement = null;
        /// <summary>
        /// Lazy singleton. The first read runs the private constructor that wires up the channel
        /// events, so channel updates are forwarded only after Instance has been read once.
        /// </summary>
        public static TransferManagement Instance
        {
            get
            {
                if (_transferManagement == null)
                {
                    _transferManagement = new TransferManagement();
                }
                return _transferManagement;
            }
        }
        private TransferManagement()
        {
            Downloader.Instance.DownloadedChanged += CheckTransferListState;
            Downloader.Instance.BytesReceived += NotifyBytesTransfered;

            HttpServer.Instance.UploadedChanged += CheckTransferListState;
            HttpServer.Instance.BytesSent += NotifyBytesTransfered;
        }

        /// <summary>
        /// Forwards a single item's state change, raised by either channel, to
        /// TransferListItemsStateChanged subscribers.
        /// </summary>
        private void CheckTransferListState(TransferModel item)
        {
            if (TransferListItemsStateChanged != null)
            {
                TransferListItemsStateChanged(item);
            }
        }

        private void NotifyBytesTransfered(long bytes)
        {
            if (BytesTransfered != null)
            {
                BytesTransfered(bytes);
            }
        }

        /// <summary>
        /// Adds one item for each content entry flagged has_item whose record_id is not already in
        /// the list, so a repeated message adds nothing twice. Received items start as Waiting and
        /// sent items start as Uploading.
        /// </summary>
        public void AddTransferItem(NorvoMexemsMessage message, TransferTypeEnum transferType, UserModel user)
        {
            foreach (var item in message.ContentItems)
            {
                if (item.has_item)
                {
                    if (TransferItems.Where(items => items.Record_id == item.record_id).Count() <= 0)
                    {
                        // Removes : ; / \ | , * ? " < > from the name so it can serve as a file
                        // name. For example, "a:b?.jpg" becomes "ab.jpg".
                        Regex regex = new Regex("\\:|\\;|\\/|\\\\|\\||\\,|\\*|\\?|\\\"|\\<|\\>");
                        string fullName = regex.Replace(item.name, "");
                        // A cleaned name that starts with a dot, such as ".jpg", gets a new GUID
                        // in front so it has a stem. A name that is empty after cleaning becomes
                        // just a GUID.
                        if (fullName.Length > 0 && fullName.IndexOf('.') == 0)
                        {
                            fullName = string.Format("{0}{1}", Guid.NewGuid().ToString(), fullName);
                        }
                        if (fullName.Length <= 0)
                        {
                            fullName = Guid.NewGuid().ToString();
                        }
                        TransferModel transferItem = null;
                        try
                        {
                            transferItem = new TransferModel()
                            {
                                User = user,
                                Record_id = item.record_id,
                                Id = item.id,
                                Name = item.name,
                                ExtName = item.rawfile_ext,
                                FullName = fullName,
                                RawName = item.rawfilename,
                                FilePath = item.filepath,
                                FileSize = item.filesize,
                                FileType = FileTypeStringToEnum(item.type),
                                Duration = item.duration,
                                FileUri = GetUri(message.from, "raw", item),
                                AlbumName = (string.IsNullOrEmpty(item.albumname) ? item.album : item.albumname),
                                Artist = item.artist,
                                ThumbnailUri = GetUri(message.from, "thumbnail", item),
                                HasThumbnail = item.has_thumbnail,
                                ThumbState = item.has_thumbnail ? ThumbnailStateEnum.Waiting : ThumbnailStateEnum.None,
                                TransferType = transferType,
                                TransferState = (transferType == TransferTypeEnum.Receive ? TransferItemStateEnum.Waiting : TransferItemStateEnum.Uploading),
                                FromTo = (transferType == TransferTypeEnum.Receive ? string.Format(LocalizedStrings.GetString("TRANSFER_FROM"), user.NickName) : string.Format(LocalizedStrings.GetString("TRANSFER_TO"), user.NickName)),
                            };

                            // An outgoing item must still have its prepared local entry. Without
                            // one, the entry is skipped and never listed. With one, its thumbnail
                            // comes from that entry, so the thumbnail is marked Done at once.
                            if (transferType == TransferTypeEnum.Send)
                            {
                                var fileInfoItem = PrepareToSendManagement.GetPrepareToSendItem(transferItem.Id);
                                if (fileInfoItem == null)
                                {
                                    Logger.W(TAG, "Send a empty package to {0}", message.nickname);
                                    continue;
                                }
                                transferItem.OriginContentItemObject = fileInfoItem;
                                transferItem.ThumbState = ThumbnailStateEnum.Done;
                                transferItem.ThumbnailPath = fileInfoItem.Thumbnail;
                            }

                            // When the peer reports os_type "windows", the type sent in the
                            // message is replaced by one derived from the file extension.
                            if (transferItem.User.CurrentPresence != null && transferItem.User.CurrentPresence.os_type == "windows")
                            {
                                transferItem.FileType = FileInfoHelper.GetFileType(transferItem.ExtName);
                            }
                            // FileTypeStringToEnum only returns these four values, so this branch
                            // is reached only through the FileInfoHelper result above. Such items
                            // are canceled with the peer but still listed, with the state
                            // NotSupport.
                            if (transferItem.FileType != FileTypeEnum.Photo && transferItem.FileType != FileTypeEnum.Music && transferItem.FileType != FileTypeEnum.Video && transferItem.FileType != FileTypeEnum.File)
                            {
                                user.SendCancelItemMessage(transferItem.Record_id, 0);
                                transferItem.TransferState = TransferItemStateEnum.NotSupport;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while building one entry is reported to statistics and
                            // only that entry is skipped. The loop goes on with the rest.
                            StatisticAnalysisHelper.Exception_AddTransferItem_Failed(e);
                            continue;
                        }
                        TransferItems.Add(transferItem);
                    }
                }
            }
            // This checks the whole list, not just the entries added by this call. The report and
            // TransferListItemAdded therefore fire whenever the list is non-empty, even if this
            // message added nothing.
            if (TransferItems.Count > 0)
            {
                StatisticAnalysisHelper.Event_Report_Transmission_Info(user.CurrentPresence != null ? user.CurrentPresence.os_type.ToUpper() : "UnknownUser", transferType, PeeringManager.Instance.DiscoveryMode);
                if (TransferListItemAdded != null)
                {
                    TransferListItemAdded();
                }
            }
        }

        /// <summary>
        /// Builds the URL a file or thumbnail is fetched from. A message from this device points at
        /// the local HTTP server's "download" path; any other sender uses its ContentBaseUrl.
        /// Returns null when the sender is not a known user or when formatting throws.
        /// </summary>
        private string GetUri(string identity, string typeString, NorvoMexemMessageBody itemBody)
        {
            string downloadBaseUri;
            if (identity == DeviceInfos.Instance.DeviceID)
            {
                downloadBaseUri = string.Format("http://{0}:{1}/{2}", NetworkInfo.GetLocalHostName().CanonicalName, Consts.HTTP_SERVER_DEFALUT_PORT, "download");
            }
            else
            {
                var user = UserManagement.GetUserByIdentityId(identity);
                if (user == null)
                {
                    return null;
                }
                downloadBaseUri = user.ContentBaseUrl;
            }

            try
            {
                // Placeholders 7 to 12 fill the six query keys in order. For a base of B, type
                // "photo", id "x", typeString "raw" and record id "r", the result is
                // B?metadatatype=photo&metadataid=x&filetype=raw&msgid=r&ip=<local
                // host>&collection_share_id=r.
                return string.Format("{0}?{1}={7}&{2}={8}&{3}={9}&{4}={10}&{5}={11}&{6}={12}", downloadBaseUri, "metadatatype", "metadataid", "filetype", "msgid", "ip", "collection_share_id", itemBody.type, Uri.EscapeUriString(itemBody.id), typeString, itemBody.record_id, NetworkInfo.GetLocalHostName().CanonicalName, itemBody.record_id);
            }
            catch (Exception e)
            {
                Logger.W(TAG, "GetDownloadUri({0}) : {1}", identity, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the first item with that record id, or null if there is none.
        /// </summary>
        public TransferModel GetTransferItemByRecordId(string recordId)
        {
            return TransferItems.Where(item => item.Record_id == recordId).FirstOrDefault();
        }

        public TransferModel GetTransferItemById(string id)
        {
            return TransferItems.Where(item => item.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// More than one item can share an Id, so this overload also matches on the file type.
        /// </summary>
        public TransferModel GetTransferItemById(string id, FileTypeEnum fileType)
        {
            return TransferItems.Where(item => item.Id == id && item.FileType == fileType).FirstOrDefault();
        }

        /// <summary>
        /// Marks the matching item Exists and notifies listeners. An id and type pair with no match
        /// is ignored.
        /// </summary>
        public void TransferItemExist(string id, string fileType)
        {
            var item = GetTransferItemById(id, FileTypeStringToEnum(fileType));
            if (item == null)
            {
                return;
            }
            item.TransferState = TransferItemStateEnum.Exists;
            if (TransferListItemsStateChanged != null)
            {
                TransferListItemsStateChanged(item);
            }
        }

        public void TransferItemCanceled(string recordId)
        {
            var item = GetTransferItemByRecordId(recordId);
            if (item == null)
            {
                return;
            }
            TransferItemCanceled(item);
        }

        /// <summary>
        /// The channel checks read the item's state before it is overwritten, so the matching
        /// channel is stopped first. A Waiting item is reported to listeners while it is still
        /// Waiting, and only then set to Canceled. Items in any other state simply become Canceled.
        /// </summary>
        public void TransferItemCanceled(TransferModel item)
        {
            if (item == null)
            {
                return;
            }
            if (item.TransferState == TransferItemStateEnum.Downloading)
            {
                Downloader.Instance.CancelCurrent();
            }
            if (item.TransferState == TransferItemStateEnum.Uploading)
            {
                HttpServer.Instance.CancelItem(item);
            }
            if (item.TransferState == TransferItemStateEnum.Waiting && TransferListItemsStateChanged != null)
            {
                TransferListItemsStateChanged(item);
            }
            item.TransferState = (TransferItemStateEnum.Canceled);
        }

        public async Task StopAllItem()
        {
            // Runs on the root frame's dispatcher and cancels only Waiting items. Items that are
            // already downloading or uploading are left alone.
            await App.RootFrame.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                var notCompletedItems = TransferItems.Where(item => item.TransferState == TransferItemStateEnum.Waiting);
                foreach (var item in notCompletedItems)
                {
                    TransferItemCanceled(item);
                }
            });
        }

        /// <summary>
        /// Maps the message's type string to an enum. Any value other than "photo", "music" or
        /// "video", including null, becomes File.
        /// </summary>
        private FileTypeEnum FileTypeStringToEnum(string fileType)
        {
            switch (fileType)
            {
                case "photo": return FileTypeEnum.Photo;
                case "music": return FileTypeEnum.Music;
                case "video": return FileTypeEnum.Video;
                default: return FileTypeEnum.File;
            }
        }
    }
}
