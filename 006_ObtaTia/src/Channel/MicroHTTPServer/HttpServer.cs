/*
 * Runs a small single-instance HTTP server over a Windows Runtime socket listener, so that peers
 * can download files held by the transfer list. Each accepted connection goes through
 * HandleRequest, which reads the request line and headers byte by byte and dispatches on the
 * method parsed by Requesting. A "download" request either streams the item's original file,
 * honouring a Range header, or sends its cached thumbnail; unknown methods get a 404. Every send
 * path disposes the socket itself. Stop and each raw send share _continueFlag, which ends raw
 * transfers early, and raw sends report progress through the item's fields and the two events.
 */
using Shared.BaseClass;
using Shared.Utilities;
using System;
using System.Collections.Generic;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.Storage;
using System.IO;
using ObtaTia.Model;
using System.Threading.Tasks;
using ObtaTia.Utilities;
using Windows.Foundation;
using ObtaTia.Managements;
using System.Runtime.InteropServices.WindowsRuntime;

namespace ObtaTia.Channel.MicroHTTPServer
{
    public class HttpServer
    {
        #region Event
        /// <summary>
        /// Raised from the finally block of SendRaw, so it fires once per raw send after the item
        /// has ended as Done, Failed or Canceled.
        /// </summary>
        public delegate void UploadedChangedHandler(TransferModel item);
        public event UploadedChangedHandler UploadedChanged;

        /// <summary>
        /// Receives the byte count of each chunk just written (at most 65536), not a running total.
        /// </summary>
        public delegate void BytesSentHandler(long bytes);
        public event BytesSentHandler BytesSent;
        #endregion

        private static string TAG = "HttpServer";

        private static HttpServer _httpServer;

        /// <summary>
        /// Created on first access; the private constructor means this property is the only way to
        /// get an instance.
        /// </summary>
        public static HttpServer Instance
        {
            get
            {
                if (_httpServer == null)
                    _httpServer = new HttpServer();
                return _httpServer;
            }
        }

        private StreamSocketListener _listener = null;
        /// <summary>
        /// _isActive and _listener together keep Start from creating a second listener until Stop
        /// has reset both.
        /// </summary>
        private bool _isActive = false;

        /// <summary>
        /// Shared by every SendRaw loop: each SendRaw sets it to true when it begins, and Stop sets
        /// it to false so running loops end with the item marked Failed.
        /// </summary>
        private bool _continueFlag = true;

        private HttpServer()
        {

        }

        /// <summary>
        /// A bind failure is only reported to analytics, and _isActive and _listener stay set, so
        /// further Start calls do nothing until Stop is called.
        /// </summary>
        public async void Start()
        {
            if (!_isActive && _listener == null)
            {
                _isActive = true;
                _listener = new StreamSocketListener();
                // HandleRequest is async void, so this handler returns at once and several
                // connections can be served at the same time.
                _listener.ConnectionReceived += (sender, args) =>
                {
                    HandleRequest(args.Socket);
                };
                try
                {
                    // The port constant is passed as a service name string, so the listener binds
                    // it on all local addresses.
                    await _listener.BindServiceNameAsync(Consts.HTTP_SERVER_DEFALUT_PORT.ToString());

                }
                catch (Exception ex)
                {
                    StatisticAnalysisHelper.Exception_HttpServer_Repeat_Binding(ex);
                }
            }


        }

        /// <summary>
        /// Disposing the listener stops new connections; transfers already running see
        /// _continueFlag at their next chunk.
        /// </summary>
        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Dispose();
                _listener = null;
            }
            _isActive = false;
            _continueFlag = false;
        }

        /// <summary>
        /// 取消发送项目
        /// </summary>
        public void CancelItem(TransferModel item)
        {
            // Only the state changes here; SendRaw checks this state before each chunk and returns
            // without marking the item Done.
            item.TransferState = TransferItemStateEnum.Canceled;
        }


        /// <summary>
        /// Reads until the blank line that ends the headers. Each header key is lowercased and its
        /// value trimmed, so "Range: bytes=100-" is stored as "range" → "bytes=100-". Lines without
        /// a colon are skipped, and a repeated key makes Dictionary.Add throw, which ends in the
        /// catch below with a 404.
        /// </summary>
        private async void HandleRequest(StreamSocket session)
        {
            try
            {
                var reader = new DataReader(session.InputStream);

                // The first line, for example "GET /download?... HTTP/1.1", is parsed by
                // Requesting into RequareMethod and QueryString.
                string requestUri = await StreamReadLine(reader);

                var req = new Requesting(requestUri);

                var header = new Dictionary<string, string>();

                while (true)
                {
                    var line = await StreamReadLine(reader);
                    var header_attribute = line.Trim();
                    if (!string.IsNullOrEmpty(header_attribute))
                    {
                        if (header_attribute.Contains(":"))
                        {
                            var attr_key = header_attribute.Substring(0, header_attribute.IndexOf(":")).ToLower();
                            var attr_value = header_attribute.Substring(header_attribute.IndexOf(":") + 1).Trim();
                            header.Add(attr_key, attr_value);
                        }
                    }
                    else
                        break;
                }

                switch (req.RequareMethod)
                {
                    case "download":
                        await ProcessDownloadFileRequesting(session, req, header);
                        break;
                    case "loadusericon":
                        ProcessGetUserIconRequesting(session);
                        break;
                    default:
                        Send404(session);
                        Logger.W(TAG, "Unknown http requesting : {0}", req.RequareMethod);
                        break;
                }
            }
            catch (Exception ex)
            {
                Send404(session);
                Logger.W(TAG, "HandleRequest err : {0}", ex.Message);
            }
        }

        private void ProcessGetUserIconRequesting(StreamSocket session)
        {
        }

        /// <summary>
        /// The id checks run in order, so a later key overrides an earlier one: with
        /// ?msgid=a&amp;recordid=b the value ends as "b". That value is only used to require that
        /// at least one of the three keys is present.
        /// </summary>
        private async Task ProcessDownloadFileRequesting(StreamSocket session, Requesting req, Dictionary<string, string> header)
        {


            string msgid = string.Empty;
            if (req.QueryString.ContainsKey("msgid"))
                msgid = req.QueryString["msgid"];
            if (req.QueryString.ContainsKey("collection_share_id"))
                msgid = req.QueryString["collection_share_id"];

            if (req.QueryString.ContainsKey("recordid"))
                msgid = req.QueryString["recordid"];

            if (msgid == string.Empty)//none of msgid and recordid has been set, can not find resource to return
            {
                Logger.I(TAG, "Can not find msgid or recordid...");
                Send404(session);
                return;
            }

            // These reads use the indexer, so a missing filetype or metadataid throws, and
            // HandleRequest's catch answers with a 404.
            var filetype = req.QueryString["filetype"];
            var metadataid = req.QueryString["metadataid"];
            var metadatatype = req.QueryString["metadatatype"];

            // The lookup uses the URI-unescaped id, while the removal below is passed metadataid
            // as it arrived.
            var item = TransferManagement.Instance.GetTransferItemById(Uri.UnescapeDataString(metadataid));

            if (item == null)
            {
                PrepareToSendManagement.RemovePrepareToSendItem(metadataid);
                Logger.I(TAG, "Can not find file from transfer list by id : {0}", metadataid);
                Send404(session);
                return;
            }

            // Only "raw" sends the original file; any other filetype value is treated as a
            // thumbnail request.
            switch (filetype)
            {
                case "raw":
                    // raw文件
                    Logger.I(TAG, "Requair download raw file : {0} , Sockect hashcode : {1}", item.FullName, session.GetHashCode().ToString());
                    switch (req.RequareMethod)
                    {
                        case "download":
                            try
                            {
                                // If the file cannot be opened, the catch sends a 404, which also
                                // disposes the socket.
                                var sr = await item.OriginContentItemObject.File.OpenStreamForReadAsync();
                                await SendRaw(session, sr, item, header);
                            }
                            catch (Exception ex)
                            {
                                Logger.E(TAG, "Send RAW file failed, ex : {0}", ex.Message);
                                Send404(session);
                            }
                            break;
                        default:
                            break;
                    }
                    // Runs after SendRaw has finished, so it reports every outcome except an item
                    // left Canceled, Uploading or Waiting.
                    if (item.TransferState != TransferItemStateEnum.Canceled && item.TransferState != TransferItemStateEnum.Uploading && item.TransferState != TransferItemStateEnum.Waiting)
                        StatisticAnalysisHelper.Event_Report_Transmission_Item_Info(item.GetAnalysisString(PeeringManager.Instance.DiscoveryMode));
                    break;
                default:
                    // 缩略图
                    Logger.I(TAG, "Requair download thumbnail file : {0} , Sockect hashcode : {1}", item.FullName, session.GetHashCode().ToString());
                    switch (req.RequareMethod)
                    {
                        case "download":
                            try
                            {
                                var folder = await FileInfoHelper.GetCacheForder();
                                // The cached thumbnail's file name is the hash that MD5Helper
                                // computes from the item's file path.
                                var file = await folder.GetFileAsync(MD5Helper.GetImageCacheMd5String(item.FilePath));
                                var stream = await file.OpenStreamForReadAsync();
                                // SendThumbnail is async void and is not awaited, so this method
                                // returns before the thumbnail is written; SendThumbnail disposes
                                // both the socket and the stream itself.
                                SendThumbnail(session, stream);
                            }
                            catch (Exception ex)
                            {
                                Logger.E(TAG, "Send thumnail failed, ex : {0}", ex.Message);
                                Send404(session);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes a normal header carrying the full stream length, then reads the whole stream into
        /// one array and writes it in a single call.
        /// </summary>
        private async void SendThumbnail(StreamSocket session, Stream stream)
        {
            try
            {
                var total_bufferBytes = HeaderHelper.GetNormalResponseHead(stream.Length);
                var total_buffer = total_bufferBytes.AsBuffer();
                await session.OutputStream.WriteAsync(total_buffer);
                await session.OutputStream.FlushAsync();

                var bufferbytes = new byte[stream.Length];
                stream.Read(bufferbytes, 0, bufferbytes.Length);
                var buffer = bufferbytes.AsBuffer();
                await session.OutputStream.WriteAsync(buffer);
                await session.OutputStream.FlushAsync();
            }
            catch (Exception ex)
            {
                Logger.I(TAG, "Send thumbnail faild... exMessage : {0}...", ex.Message);
            }
            finally
            {
                session.Dispose();
                session = null;
                stream.Dispose();
            }
        }

        /// <summary>
        /// 原始文件
        /// </summary>
        /// <param name="session"></param>
        /// <param name="stream"></param>
        private async Task SendRaw(StreamSocket session, Stream stream, TransferModel item, Dictionary<string, string> hearder)
        {
            // Resets the shared flag, so a Stop made before this send began does not abort it.
            this._continueFlag = true;
            long writted_buffer = 0;

            try
            {
                // Write response header
                byte[] total_bufferBytes;
                // A null result means a plain full response. Otherwise a partial-content header is
                // sent and reading starts at RangeStart; with RangeStart 1000 on a 5000-byte file,
                // the position and the sent counter both begin at 1000.
                var rangeInfo = RangeAcceptHearderInfo.GetItem(hearder, stream.Length);
                if (rangeInfo == null)
                    total_bufferBytes = HeaderHelper.GetNormalResponseHead(stream.Length);
                else
                {
                    total_bufferBytes = HeaderHelper.GetPartialContentResponseHead(rangeInfo);

                    writted_buffer = rangeInfo.RangeStart;
                    stream.Position = rangeInfo.RangeStart;
                    item.TransferedSize = stream.Position - 1;
                }

                var total_buffer = total_bufferBytes.AsBuffer();
                await session.OutputStream.WriteAsync(total_buffer);
                await session.OutputStream.FlushAsync();

                int readed;
                IBuffer observablebuffer;
                uint writted;

                Logger.I(TAG, "Start read ... StreamSocket hashcode {0}...", session.GetHashCode().ToString());

                var bufferbytes = new byte[65536];
                while (_continueFlag && item.TransferState != TransferItemStateEnum.Canceled)
                {
                    // Each read is min(65536, limit − Position), where the limit is stream.Length
                    // or RangeEnd + 1. For a 5000-byte file with no range, the first read returns
                    // 5000 and the next returns 0, which ends the loop. For a range of 1000–1999,
                    // the loop reads 1000 bytes and then 0.
                    readed = stream.Read(bufferbytes, 0, (int)Math.Min(bufferbytes.Length, (rangeInfo == null ? stream.Length : rangeInfo.RangeEnd + 1) - stream.Position));
                    if (readed > 0)
                    {
                        observablebuffer = bufferbytes.AsBuffer(0, readed);
                        writted = await session.OutputStream.WriteAsync(observablebuffer);
                        Logger.I(TAG, "Uploading {0}/{1} - {2} - iBuffer {3} / writted {4}", writted_buffer.ToString(), stream.Length, item.FileSize, observablebuffer.Length, writted);
                        // TransferedSize is set before the chunk is added, so it holds the offset
                        // where this chunk starts.
                        item.TransferedSize = writted_buffer;
                        bufferbytes.Initialize();
                        writted_buffer += readed;
                        // The percentage is always measured against the whole file. A range of
                        // 1000–1999 in a 5000-byte file therefore ends at 2000*100/5000 = 40.
                        item.CurrentPercent = Convert.ToInt32((writted_buffer * 100) / stream.Length);
                        if (BytesSent != null)
                            BytesSent(readed);
                    }
                    else
                    {
                        break;
                    }
                }

                // Flush buffer in case
                await session.OutputStream.FlushAsync();
                // Canceled is checked first, so a canceled item keeps that state even after Stop.
                // Both early returns still run the finally block, which disposes the socket and
                // raises UploadedChanged.
                if (item.TransferState == TransferItemStateEnum.Canceled) return;
                if (!_continueFlag)
                {
                    item.TransferState = TransferItemStateEnum.Failed;
                    return;
                }
                item.TransferState = TransferItemStateEnum.Done;
                Logger.I(TAG, "Read complete...{0}/{1}", writted_buffer.ToString(), stream.Length.ToString());
                // Update applicaton information
                switch (item.FileType)
                {
                    // The counters receive the full file length, even when only a range was sent.
                    case FileTypeEnum.Photo: App.AppViewModel.SendPictureFile(stream.Length); break;
                    case FileTypeEnum.Music: App.AppViewModel.SendMusicFile(stream.Length); break;
                    case FileTypeEnum.Video: App.AppViewModel.SendVideoFile(stream.Length); break;
                    default: App.AppViewModel.SendFile(stream.Length); break;
                }

                // Only transfers that reached Done are added to the transmitted table.
                App.DBTransmittedTable.Add(item);
            }
            catch (Exception ex)
            {
                // Any exception during the header write or the loop marks the item Failed. The
                // finally block still releases the socket and the stream.
                item.TransferState = TransferItemStateEnum.Failed;
                Logger.I(TAG, "Send file faild... exMessage : {0}...", ex.Message);
            }
            finally
            {
                session.Dispose();
                session = null;
                stream.Dispose();

                if (UploadedChanged != null)
                    UploadedChanged(item);
            }
        }


        /// <summary>
        /// The socket is disposed after the try/catch, so it is closed even when writing the 404
        /// fails. Callers do not await this method.
        /// </summary>
        private async void Send404(StreamSocket session)
        {
            try
            {
                byte[] total_bufferBytes = HeaderHelper.Get404Response();
                var total_buffer = total_bufferBytes.AsBuffer();
                await session.OutputStream.WriteAsync(total_buffer);
                await session.OutputStream.FlushAsync();
            }
            catch (Exception ex)
            {
                Logger.I(TAG, "Send404 error... exMessage : {0}...", ex.Message);
            }
            session.Dispose();
        }

        /// <summary>
        /// Reads one byte at a time, drops every '\r' and stops at '\n', so "GET / HTTP/1.1\r\n"
        /// yields "GET / HTTP/1.1". Each byte becomes one char on its own, so a multi-byte UTF-8
        /// sequence turns into several chars.
        /// </summary>
        private async Task<string> StreamReadLine(DataReader reader)
        {
            int next_char;
            string sb = "";
            while (true)
            {
                await reader.LoadAsync(1);
                next_char = reader.ReadByte();
                if (next_char == '\n')
                    break;
                else
                    if (next_char == '\r')
                    continue;
                sb += Convert.ToChar(next_char);
            }

            return sb;
        }
    }
}
