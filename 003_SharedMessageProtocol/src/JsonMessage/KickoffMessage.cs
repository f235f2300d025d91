/*
 * A kickoff notice: msg_type "message" with subject "kickoff", which MessageFilter maps to
 * USER_KICKED. Its body is a nested KickoffMessageBody object rather than a JSON string, and user
 * also carries the user id at the top level.
 */
using Shared.MessageProtocol.JsonMessage.MessageBody;
using System.Linq;
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage
{
    public class KickoffMessage:BaseMessage
    {
        //"from":"DeviceID",
        //"msg_type":"message",
        //"subject":"kickoff",
        //"to":"UserID",
        //"user":"UserID-000",
        //"message":{
        //           "nickname":"UserNickName",
        //           "user":"UserID-000"
        //}
        [DataMember(EmitDefaultValue = false)]
        public KickoffMessageBody message;
        
        //user
        [DataMember(EmitDefaultValue = false)]
        public string user;

        public KickoffMessage() : base()
        {
            msg_type = "message";
            subject = "kickoff";
        }
    }
}
