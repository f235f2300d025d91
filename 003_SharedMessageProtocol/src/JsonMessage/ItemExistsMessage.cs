/*
 * An item-exists notice: msg_type "message" with subject "item_exists", the pair MessageFilter
 * maps to CONTENTS_EXISTS. The item type and id travel as a JSON string in message. Setting
 * message replaces Item with the parsed body, and until then Item is an empty body.
 */
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage.MessageBody;
using System.Runtime.Serialization;
using System.Text;

namespace Shared.MessageProtocol.JsonMessage
{
    public class ItemExistsMessage:BaseMessage
    {
         #region message
        private string _message = string.Empty;
       
        public ItemExistsMessage()
            : base()
        {
            if (Item == null)
            {
                Item = new ItemExistsMessageBody();
            }

            msg_type = "message";
            subject = "item_exists";
        }

        [DataMember(EmitDefaultValue = false)]
        public string message
        {
            get { return _message; }
            set 
            {
                _message = value;
                Item = ReadToObject<ItemExistsMessageBody>(Encoding.UTF8.GetBytes(value));
            }
        }
        public ItemExistsMessageBody Item { get;  private set; }
        #endregion message
    }
}
