/*
 * Nested body of a kickoff message, holding the user id and nickname.
 */
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage.MessageBody
{
    [DataContract]
    public class KickoffMessageBody
    {
        [DataMember(EmitDefaultValue = false)]
        public string user;

        [DataMember(EmitDefaultValue = false)]
        public string nickname;
    }
}
