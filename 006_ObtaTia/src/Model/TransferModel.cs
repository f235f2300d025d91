using System;
using Shared.BaseClass;
using ObtaTia.Utilities;
using Shared.Utilities;

namespace ObtaTia.Model
{
    /// <summary>
    /// this class defined the transfer model stand for the file which is transfering
    /// </summary>
    public class TransferModel : Notifier
    {
        /// <summary>
        /// the progress's state which the transfer item is
        /// </summary>
        private int _currentPercent = 0;

        /// <summary>
        /// the size which has transfered, the default value is 0
        /// </summary>
        private double _transferedSize = 0;

        /// <summary>
        /// the transfer's state
        /// </summary>
        private TransferItemStateEnum _transferState;

        /// <summary>
        /// the thumbnail state
        /// </summary>
        private ThumbnailStateEnum _thumbState;

        /// <summary>
        /// Gets or sets User stand for the Sender or the Receiver
        /// </summary>
        public UserModel User { get; set; }

        /// <summary>
        /// Gets or sets the model's id
        /// </summary>
        public String Id { get; set; }

        public String Record_id { get; set; }

        /// <summary>
        /// Gets or sets FilePath describe the full path of file
        /// </summary>
        public String FilePath { get; set; }

        /// <summary>
        /// Gets or sets the flag which means the transfer content is from device to server or from server to device
        /// </summary>
        public String FromTo { get; set; }

        /// <summary>
        /// Gets or sets the name of the transfer content
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the Extension of the File
        /// </summary>
        public String ExtName { get; set; }

        /// <summary>
        /// Gets or sets the Full Name with Extension
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// Gets or sets the Raw Name without Extension
        /// </summary>
        public String RawName { get; set; }

        /// <summary>
        /// Gets or sets FileType
        /// </summary>
        public FileTypeEnum FileType { get; set; }

        public String AlbumName { get; set; }

        public String Artist { get; set; }

        public String FileUri { get; set; }

        /// <summary>
        /// Gets or sets ThumbnailUri stand for the photo uri on the server
        /// </summary>
        public String ThumbnailUri { get; set; }

        public bool HasThumbnail { get; set; }

        /// <summary>
        /// Gets or sets the transfer type, Send or Receive
        /// </summary>
        public TransferTypeEnum TransferType { get; set; }

        public Int64 Duration { get; set; }

        public string DefaultThumbnail
        {
            get
            {
                switch (FileType)
                {
                    case FileTypeEnum.Photo:
                        return "ms-appx:///Images/UI_photo_icon.png";
                    case FileTypeEnum.Music:
                        return "ms-appx:///Images/UI_music_icon.png";
                    case FileTypeEnum.Video:
                        return "ms-appx:///Images/UI_video_icon.png";
                    case FileTypeEnum.App:
                    case FileTypeEnum.File:
                    default:
                        return "ms-appx:///Images/UI_file_icon.png";
                }
            }
        }

        /// <summary>
        /// stand for thumbnail's full path
        /// </summary>
        public string _thumbnailPath = String.Empty;

        /// <summary>
        /// Gets or sets ThumbnailPath stand for the thumbnail's full path
        /// </summary>
        public string ThumbnailPath
        {
            get
            {
                return this._thumbnailPath;
            }

            set
            {
                this._thumbnailPath = value;
                NotifyPropertyChanged("ThumbnailPath");
            }
        }

        /// <summary>
        /// Gets or sets CurrentPercent
        /// </summary>
        public int CurrentPercent
        {
            get
            {
                return this._currentPercent;
            }

            set
            {
                this._currentPercent = value;
                NotifyPropertyChanged("CurrentPercent");
                NotifyPropertyChanged("CurrentPercentString");
            }
        }

        public String CurrentPercentString
        {
            get { return string.Format("{0}%", this._currentPercent); }
        }

        /// <summary>
        /// Gets RateOfProgress, formatted as the file size followed by the state
        /// </summary>
        public String RateOfProgress
        {
            get
            {
                String _transferStateString = String.Empty;
                switch (TransferState)
                {
                    case TransferItemStateEnum.Canceled:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Canceled");
                        break;
                    case TransferItemStateEnum.Done:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Done");
                        break;
                    case TransferItemStateEnum.Downloading:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Downloading");
                        break;
                    case TransferItemStateEnum.Exists:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Exists");
                        break;
                    case TransferItemStateEnum.Failed:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Failed");
                        break;
                    case TransferItemStateEnum.Uploading:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Uploading");
                        break;
                    case TransferItemStateEnum.Waiting:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_Waiting");
                        break;
                    case TransferItemStateEnum.NotSupport:
                        _transferStateString = LocalizedStrings.GetString("RateOfProgress_String_NotSupport");
                        break;
                }

                return string.Format("{0}  {1}", Utils.AdjustedFileSize(FileSize), _transferStateString);
            }
        }

        /// <summary>
        /// Gets or sets FileSize
        /// </summary>
        public double FileSize { get; set; }

        /// <summary>
        /// Gets or sets TransferedSize
        /// </summary>
        public double TransferedSize
        {
            get
            {
                return this._transferedSize;
            }

            set
            {
                this._transferedSize = value;

                // notify the UI
                CurrentPercent = FileSize > 0 ? Convert.ToInt32(((this._transferedSize / FileSize) * 100)) : 0;
                NotifyPropertyChanged("TransferedSize");
                NotifyPropertyChanged("TransferedSizeString");
            }
        }

        /// <summary>
        /// Gets TransferedSizeString which formated
        /// </summary>
        public String TransferedSizeString
        {
            get { return Utils.AdjustedFileSize(TransferedSize); }
        }

        /// <summary>
        /// Gets or sets the transfer state
        /// </summary>
        public TransferItemStateEnum TransferState
        {
            get
            {
                return this._transferState;
            }

            set
            {
                switch (value)
                {
                    case TransferItemStateEnum.Failed:
                        CurrentPercent = 0;
                        break;
                    case TransferItemStateEnum.Done:
                    case TransferItemStateEnum.Exists:
                        CurrentPercent = 100;
                        break;
                }

                this._transferState = value;

                // notify the UI
                NotifyPropertyChanged("TransferState");
                NotifyPropertyChanged("RateOfProgress");
                NotifyPropertyChanged("ButtonShownImage");
            }
        }

        /// <summary>
        /// Gets or sets ThumbState
        /// </summary>
        public ThumbnailStateEnum ThumbState
        {
            get
            {
                return this._thumbState;
            }

            set
            {
                this._thumbState = value;
            }
        }

        public FileInfoModel OriginContentItemObject { get; set; }

        public String ButtonShownImage
        {
            get
            {
                switch (TransferState)
                {
                    case TransferItemStateEnum.Waiting:
                    case TransferItemStateEnum.Downloading:
                    case TransferItemStateEnum.Uploading:
                        return "/Images/UI_transfer_cancel_button.png";
                    case TransferItemStateEnum.Failed:
                    case TransferItemStateEnum.Canceled:
                        return "/Images/UI_transfer_notic_button.png";
                    default:
                        return "/Images/UI_transfer_OK_button.png";
                }
            }
        }

        public string GetAnalysisString(DiscoveryModeEnum discoveryMode)
        {
            String DataString = String.Empty;
            String type = FileType.ToString().ToUpper();
            String transferState = this.TransferState.ToString().ToUpper();
            if (this.TransferState == TransferItemStateEnum.Failed)
            {
                DataString = String.Format("{{\"{0}\":{1}}}", type, 
                    string.Format("{{\"{0}\":{1}}}", this.TransferType.ToString().ToUpper(), 
                    string.Format("{{\"{0}\":\"{1}\"}}", this.User.CurrentPresence != null ? this.User.CurrentPresence.os_type.ToUpper() : "Unknown", discoveryMode.ToString().ToUpper())));
            }
            else
            {
                DataString = String.Format("{{\"{0}\":\"{1}\"}}", type, transferState);
            }

            return DataString;
        }
    }
}
