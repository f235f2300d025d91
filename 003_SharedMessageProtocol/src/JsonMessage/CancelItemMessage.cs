/*
 * A cancel-item message whose body, a record id plus a share type, travels as a JSON string in the
 * message field. Setting message parses that string back into Item, so the two stay in step. The
 * two-argument constructor builds the body, serializes it through message, and sets msg_type
 * "message", which MessageFilter needs before it reports CONTENTS_CANCEL. The parameterless
 * constructor leaves an empty body and sets msg_type "cancel_shared_item".
 */
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage.MessageBody;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Shared.MessageProtocol.JsonMessage
{
    public class CancelItemMessage:BaseMessage
    {
        /*
         { 
 msg_id: "string", 
 msg_type: "message", 
 msg_ver:4, 
 from : "string", 
 to: "string", 
 message: "cancel_item" 
}
 */
        public CancelItemMessage() : base()
        {
            if (Item == null)
            {
                Item = new CancelItemMessageBody();
            }
            msg_type = "cancel_shared_item";
            subject = "cancel_item";
        }

        #region message
        private string _message = string.Empty;
        public CancelItemMessage(string recordId, int shareType):base()
        {
            if (Item == null)
            {
                var itemInfo = new CancelItemMessageBody() { record_id = recordId, share_type = shareType };
                Item = itemInfo;
            }
            message = WriteFromObject<CancelItemMessageBody>(Item);
            msg_type = "message";
            subject = "cancel_item";
        }
        [DataMember(EmitDefaultValue = false)]
        public string message
        {
            get { return _message; }
            set 
            {
                _message = value;
                // A null value throws in Encoding.UTF8.GetBytes before Item is replaced, though
                // _message has already been set.
                Item = ReadToObject<CancelItemMessageBody>(Encoding.UTF8.GetBytes(value));
            }
        }
        #endregion message

        public CancelItemMessageBody Item { get; private set; }
    }
}
