/*
 * One peer entry: its IP address, device id and OS type, each marked for omission when null.
 */
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage
{
    public class CloudiscoveryMessageBody
    {
        [DataMember(EmitDefaultValue = false)]
        public string ip;

        [DataMember(EmitDefaultValue = false)]
        public string device_id;

        [DataMember(EmitDefaultValue = false)]
        public string os_type;
    }
}
