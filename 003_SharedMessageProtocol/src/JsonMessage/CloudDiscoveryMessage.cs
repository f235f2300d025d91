/*
 * Holds the peers list of a discovery reply, one entry per peer with ip, device_id and os_type.
 * The constructor starts the list empty so callers can add entries without a null check.
 */
using Shared.BaseClass;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage
{
    // http:// <host>:/user/get_peer_device
    //{
    // "peer" : [
    // {
    // "ip" : " 10.128.1.1",
    // "devide_id" : " Device 1",
    // "os_type” : “win8”
    // },
    // {
    // "ip" : " 10.128.1.2",
    // "devide_id" : " Device 2",
    // "os_type” : “Andriod”
    // }
    // ]
    // }
    public class CloudDiscoveryMessage: JsonSerializer
    {
        [DataMember(EmitDefaultValue = false)]
        public List<CloudiscoveryMessageBody> peers;

        public CloudDiscoveryMessage()
            : base()
        {
            peers = new List<CloudiscoveryMessageBody>();
        }
    }
}
