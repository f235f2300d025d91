/*
 * Manages one peer connection over a StreamSocket: a receive loop reads framed messages and acts
 * on them, and send methods write framed messages, optionally followed by raw file bytes. Each
 * frame on the wire is a 6-byte header, then a JSON-serialized PeerMessage body whose size comes
 * from the header's length field, then, for SendData, exactly FileSize raw bytes. Listening reads
 * one frame, handles it (including downloading any trailing file bytes), then calls itself again
 * while the _listening flag stays set, so the socket is read strictly in order. SendThumbnails and
 * SendRaws work through waiting items in the shared TransferManagement list one at a time via
 * SendMessage, thumbnails first. Presence and transfer progress are exposed as properties with
 * change notification.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking.Proximity;
using Windows.Networking.Sockets;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using ObtaTia.Managements;
using ObtaTia.Model;
using ObtaTia.Utilities;
using Shared.BaseClass;
using Shared.MessageProtocol.MessagePacket;
using Shared.Utilities;

namespace ObtaTia.Channel.MicrosoftPeer
{
    public class MicrosoftPeerUserInfo : Notifier
    {
        private const string TAG = "PeerUserInfo";

        public delegate void MessageRecievedHandler(PeerMessage message);

        /// <summary>
        /// Raised for every message Listening parses, including those it has already handled, and
        /// only after the next read has been started.
        /// </summary>
        public event MessageRecievedHandler MessageRecievedEvent;

        public PeerInformation Info { get; private set; }
        /// <summary>
        /// The single socket used in both directions; Listening and ProcessDownloadFile both read
        /// its InputStream, and they stay sequential only because Listening awaits the download
        /// before reading again.
        /// </summary>
        private StreamSocket Session { get; set; }
        /// <summary>
        /// Upper bound for each read while downloading, so file data reaches disk in chunks of at
        /// most this size.
        /// </summary>
        private uint _buffSize = 65536;
        private Visibility _userVisibility = Visibility.Collapsed;
        /// <summary>
        /// Kept in step with Presence by Listening: Visible for true, Collapsed for false. The
        /// constructor does not set it, so it starts Collapsed even when presence is passed as
        /// true.
        /// </summary>
        public Visibility UserVisibility
        {
            get { return _userVisibility; }
            private set
            {
                _userVisibility = value;
                NotifyPropertyChanged("UserVisibility");
            }
        }
        public bool Presence
        {
            get { return _presence; }
            private set
            {
                _presence = value;
                NotifyPropertyChanged("Presence");
            }
        }

        /// <summary>
        /// Progress text, set as "N bytes" while downloading and "N%" while uploading.
        /// </summary>
        public string TransferingPercentage { get; private set; }

        public MicrosoftPeerUserInfo(PeerInformation info, StreamSocket socket, bool presence = false)
        {
            Info = info;
            Session = socket;

            Presence = presence;
        }

        private bool _listening = false;
        private bool _presence;

        /// <summary>
        /// Listening runs synchronously up to its first read and then returns, so later messages
        /// are handled on continuations.
        /// </summary>
        public void Start()
        {
            // Keep listening data from the user.
            _listening = true;
            Listening();
        }

        public void Stop()
        {
            // The flag is checked only when Listening is entered, so a read already pending still
            // completes and that message is still handled before the loop ends.
            _listening = false;
        }

        private async void Listening()
        {
            if (_listening)
            {
                // A null result (error or short read) ends the loop without re-arming it.
                var headerPackage = await ReadData(Session, 6);
                if (headerPackage == null)
                {
                    return;
                }

                var basePacket = Shared.MessageProtocol.MessagePacket.BasePacket.Create(headerPackage);
                // The cast assumes every header parses to a GeneralPacket; its length field is the
                // size of the JSON body that follows.
                var bodyPackage = (GeneralPacket)basePacket;

                var data = await ReadData(Session, (uint)bodyPackage.length);
                if (data == null)
                {
                    return;
                }
                bodyPackage.SetBody(data);

                var message = JsonSerializer.ReadToObject<PeerMessage>(data);

                switch (message.PeerMessageType)
                {
                    case PeerMessageTypeEnum.SendData:
                        // Awaited before Listening is called again because the file bytes directly
                        // follow this frame; starting the next header read first would take file
                        // data as a header.
                        await ProcessDownloadFile(message);
                        break;
                    case PeerMessageTypeEnum.SendDataRequest:
                        await
                            SendMessage(
                                new PeerMessage
                                {
                                    PeerMessageType = PeerMessageTypeEnum.ReceiveDataResponse,
                                    NickName = Info.DisplayName,
                                    NeedFeedback = false,
                                    Presence = true,
                                    PeerId = Info.Id
                                });
                        break;
                    // Nothing is done for these types here, though subscribers still receive them
                    // through MessageRecievedEvent.
                    case PeerMessageTypeEnum.ReceiveDataResponse:
                    case PeerMessageTypeEnum.Cancel:
                        break;
                    case PeerMessageTypeEnum.Presence:
                    // Any unrecognized type is handled as a presence update.
                    default:
                        this.Presence = message.Presence;
                        if (message.Presence)
                        {
                            UserVisibility = Visibility.Visible;
                        }
                        else
                        {
                            UserVisibility = Visibility.Collapsed;
                        }

                        // The reply uses SendPresenceMessage's default needFeedback of false, so
                        // two peers answering each other stop after one round.
                        if (message.NeedFeedback)
                        {
                            await SendPresenceMessage();
                        }
                        break;
                }
       

                // Not awaited: the async void call runs until its first read and returns, so the
                // event below fires while the next header read is pending.
                Listening();

                if (MessageRecievedEvent != null)
                {
                    MessageRecievedEvent(message);
                }
            }
        }

        /// <summary>
        /// Requests exactly length bytes with InputStreamOptions.None, which waits until that many
        /// arrive or the stream ends. Any exception is logged and turned into null, so callers need
        /// only a null check.
        /// </summary>
        static async Task<byte[]> ReadData(StreamSocket session, uint length)
        {
            var buffer = new byte[length].AsBuffer();

            try
            {
                // The returned buffer's Length is the number of bytes actually read, which is why
                // it replaces the one passed in.
                buffer = await session.InputStream.ReadAsync(buffer, length, InputStreamOptions.None);
            }
            catch (Exception e)
            {
                Logger.W(TAG, "ReadData failed - {0}", e.Message);
                return null;
            }

            // Fewer bytes than asked for: the peer closed the connection.
            return buffer.Length == length ? buffer.ToArray() : null;
        }

        /// <summary>
        /// Sends the first item whose thumbnail is Waiting, records Done or Failed from
        /// SendMessage's result, and repeats. Each sent item leaves Waiting before the next lookup,
        /// so the chain ends, then moves on to SendRaws.
        /// </summary>
        private async void SendThumbnails()
        {
            var transferItem = TransferManagement.Instance.TransferItems.FirstOrDefault(item => item.ThumbState == ThumbnailStateEnum.Waiting);

            if (transferItem != null)
            {
                var file = await StorageFile.GetFileFromPathAsync(transferItem.ThumbnailPath);

                var message = new PeerMessage()
                {
                    Presence = true,
                    PeerMessageType = PeerMessageTypeEnum.SendData,
                    NickName = Info.DisplayName,
                    PeerId = Info.Id,

                    FileName = transferItem.Name,
                    FileId = transferItem.Record_id,
                    FileType = transferItem.FileType,
                    IsThumbnail = true,
                };

                using (var stream = await file.OpenStreamForReadAsync())
                {
                    message.FileSize = stream.Length;
                }


                transferItem.ThumbState = await this.SendMessage(message, file) ? ThumbnailStateEnum.Done : ThumbnailStateEnum.Failed;

                this.SendThumbnails();
            }
            else
            {
                this.SendRaws();
            }

        }

        /// <summary>
        /// Follows the same one-at-a-time loop as SendThumbnails for whole files, keyed on
        /// TransferState, and stops when no item is waiting.
        /// </summary>
        private async void SendRaws()
        {
            var transferItem = TransferManagement.Instance.TransferItems.FirstOrDefault(item => item.TransferState == TransferItemStateEnum.Waiting);

            if (transferItem != null)
            {
                var file = await StorageFile.GetFileFromPathAsync(transferItem.FilePath);

                var message = new PeerMessage()
                {
                    Presence = true,
                    PeerMessageType = PeerMessageTypeEnum.SendData,
                    NickName = Info.DisplayName,
                    PeerId = Info.Id,

                    FileName = transferItem.Name,
                    FileId = transferItem.Record_id,
                    FileType = transferItem.FileType,
                    IsThumbnail = false,
                };

                using (var stream = await file.OpenStreamForReadAsync())
                {
                    message.FileSize = stream.Length;
                }


                transferItem.TransferState = await this.SendMessage(message, file) ? TransferItemStateEnum.Done : TransferItemStateEnum.Failed;

                this.SendRaws();
            }
        }

        private async Task ProcessDownloadFile(PeerMessage message)
        {
            // The file goes into the library folder chosen by file type. Path.GetFileName drops
            // any directory part the sender included, and GenerateUniqueName avoids overwriting an
            // existing file.
            var lib = StorageHelper.GetLibraryFolder(message.FileType);
            var fileName = Path.GetFileName(message.FileName);
            var file = await lib.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);

            int i = 0;
            Stream stream = null;
            // Up to five attempts to open the new file for writing; each failure is only logged.
            for (; i < 5; i++)
                try
                {
                    stream = await file.OpenStreamForWriteAsync();
                    Logger.I(TAG, "Open file as a stream for writting...");
                    break;
                }
                catch (Exception e)
                {
                    Logger.I(TAG, "Open file as a stream for writting exception, ex : {0} ( path : {1} ) ...", e.Message, file.Path);
                }

            var total = 0L;
            try
            {
                // Reads exactly FileSize bytes so the next header read starts at the frame
                // boundary; Math.Min keeps the last read from taking bytes of the following frame.
                // For a 150000-byte file the reads are 65536, 65536 and 18928.
                while (total < message.FileSize)
                {
                    var receiveBuffer = new byte[_buffSize].AsBuffer();
                    var readLength = await Session.InputStream.ReadAsync(receiveBuffer, (uint)Math.Min(_buffSize, message.FileSize - total), InputStreamOptions.None);
                    if (readLength.Length != 0)
                    {
                        total += readLength.Length;

                        await stream.WriteAsync(receiveBuffer.ToArray(), 0, (int)readLength.Length);
                        this.TransferingPercentage = string.Format("{0} bytes", total);
                        this.NotifyPropertyChanged("TransferingPercentage");
                    }
                    else
                    {
                        // Zero bytes means the stream ended before FileSize bytes arrived; the
                        // loop stops and a partial file stays on disk.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Downloading failed - {0}", e.Message);
            }
            stream.Dispose();
            Logger.I(TAG, "Downloading finished, {0} / {1} ...", total, message.FileSize);
        }

        /// <summary>
        /// Writes one frame: the message as JSON in a GeneralPacket, then the file's raw bytes when
        /// a file is given. FileSize is overwritten from the file's length or set to 0, which tells
        /// the receiver how many raw bytes follow. Returns false if any step throws, including
        /// partway through the file, and the file stream is disposed in every case.
        /// </summary>
        public async Task<bool> SendMessage(PeerMessage message, StorageFile file = null)
        {
            Stream stream = null;
            try
            {
                if (file != null)
                {
                    stream = await file.OpenStreamForReadAsync();
                    message.FileSize = stream.Length;
                }
                else
                {
                    message.FileSize = 0;
                }

                GeneralPacket package = new GeneralPacket(JsonSerializer.WriteFromObject(message));

                // The header and body are flushed before any file data is written.
                await Session.OutputStream.WriteAsync(package.GetBytes().AsBuffer());
                await Session.OutputStream.FlushAsync();

                if (stream != null)
                {
                    long total = 0;

                    for (;;)
                    {
                        byte[] block = new byte[65536];
                        var length = stream.Read(block, 0, block.Length);

                        if (length > 0)
                        {
                            var chunk = block.AsBuffer(0, length);

                            var result = await Session.OutputStream.WriteAsync(chunk);

                            total += length;
                            // Example: 65536 of 131072 bytes gives "50%". An empty file ends the
                            // loop on its first Read, so this division never runs with FileSize 0.
                            this.TransferingPercentage = string.Format("{0}%", total * 100 / message.FileSize);
                            Logger.I(TAG, "Uploading {0}/{1} - {2} - iBuffer {3} / writted {4}", total.ToString(), stream.Length, message.FileSize, chunk.Length, result);
                        }
                        else
                        {
                            await Session.OutputStream.FlushAsync();
                            Logger.I(TAG, "Read complete...{0}/{1}", total.ToString(), stream.Length.ToString());
                            break;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "WriteData faild - {0}", e.Message);
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Sends a Presence frame with no file; passing needFeedback as true asks the peer to reply
        /// with its own presence.
        /// </summary>
        public async Task SendPresenceMessage(bool presence = true, bool needFeedback = false)
        {
            var message = new PeerMessage()
            {
                Presence = presence,
                PeerMessageType = PeerMessageTypeEnum.Presence,
                NickName = Info.DisplayName,
                PeerId = Info.Id,
                NeedFeedback = needFeedback,
            };

            await SendMessage(message);
        }
    }
}
