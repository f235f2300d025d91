/*
 * Body of an item-exists message: the item's type as a string and its id, each marked for omission
 * when null.
 */
using Shared.BaseClass;
using System.Runtime.Serialization;

namespace Shared.MessageProtocol.JsonMessage.MessageBody
{
    [DataContract]
    public class ItemExistsMessageBody
    {
        /*
            {
                item_type: "enum", //item_type: "text"|"file"|"contact"|"application"|"photo"|"music"|"video"|"location", 
                item_id: "string"
            }
         */

        [DataMember(EmitDefaultValue = false)]
        public string item_type;

        [DataMember(EmitDefaultValue = false)]
        public string item_id;
    }
}
