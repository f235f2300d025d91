/*
 * Body of a cancel-item message: the record to cancel and its share type. A share_type of 0 is
 * marked for omission.
 */
using Shared.BaseClass;
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage.MessageBody
{
    [DataContract]
    public class CancelItemMessageBody
    {
        /* 
            {
                share_type: "int", 
                record_id: "string" 
            } 
        */
        [DataMember(EmitDefaultValue = false)]
        public int share_type;

        [DataMember(EmitDefaultValue = false)]
        public string record_id;
    }
}
