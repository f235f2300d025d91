using System.Runtime.Serialization;
namespace ObtaTia.Channel.MicrosoftPeer
{
    /// <summary>
    /// PeerMessage
    /// </summary>
    [DataContract]
    public class PeerMessage : Shared.BaseClass.JsonSerializer
    {
        /// <summary>
        /// PeerId
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string PeerId;
        /// <summary>
        /// NickName
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string NickName;
        /// <summary>
        /// peer message type
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public PeerMessageTypeEnum PeerMessageType;
        /// <summary>
        /// need feedback from client
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool NeedFeedback;

        #region Presence
        /// <summary>
        /// Presence
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public bool Presence;
        #endregion

        #region File
        /// <summary>
        /// FileId
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string FileId;
        /// <summary>
        /// IsThumbnail
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public bool IsThumbnail;
        /// <summary>
        /// FileName
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string FileName;
        /// <summary>
        /// FileType
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public Shared.BaseClass.FileTypeEnum FileType;
        /// <summary>
        /// FileSize
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public long FileSize;
        #endregion
    }
}
