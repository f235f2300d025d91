/*
 * Base JSON envelope for the message classes derived from it. Each instance gets two separate
 * fresh GUIDs for msg_id and packet_id, the protocol version as both an int and a string, and this
 * device's id in both from and identity. msg_type and packet_type default to user_presence.
 * Subclasses overwrite msg_type and subject after base() runs, and MessageFilter routes on
 * msg_type, packet_type and subject.
 */
using Shared.BaseClass;
/*
 * 
{
"msg_id":"Unique uuid per message",
"msg_type":"message",
"msg_ver":4,
"from":"Unique user id",
"to":""
}
*/
using System;
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage
{
    public class BaseMessage: JsonSerializer
    {
        [DataMember(EmitDefaultValue = false)]
        public string msg_id;

        [DataMember(EmitDefaultValue = false)]
        public string msg_type;

        /// <summary>
        /// EmitDefaultValue = false marks a msg_ver of 0 for omission, as it does null strings in
        /// the other fields.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int msg_ver;

        [DataMember(EmitDefaultValue = false)]
        public string from;

        [DataMember(EmitDefaultValue = false)]
        public string to;

        [DataMember(EmitDefaultValue = false)]
        public string subject;

        [DataMember(EmitDefaultValue = false)]
        public string packet_id;
        [DataMember(EmitDefaultValue = false)]
        public string packet_type;

        [DataMember(EmitDefaultValue = false)]
        public string version;
        [DataMember(EmitDefaultValue = false)]
        public string identity;
        [DataMember(EmitDefaultValue = false)]
        public string nickname;

        public BaseMessage()
            : base()
        {
            msg_id = Guid.NewGuid().ToString();
            packet_id = Guid.NewGuid().ToString();
            msg_type = "user_presence";
            packet_type = "user_presence";
            msg_ver = Consts.MSG_PROTOCOL_VERSION;
            version = Consts.MSG_PROTOCOL_VERSION.ToString();
            from = DeviceInfos.Instance.DeviceID;
            identity = DeviceInfos.Instance.DeviceID;
            to = "";
            nickname = AppSettings.UserNickName;
        }
    }
}
