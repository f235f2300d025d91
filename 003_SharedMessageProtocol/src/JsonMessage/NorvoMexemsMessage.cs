/*
 * Shares a list of content items: msg_type and packet_type are "content_items" and subject is
 * "notify", which MessageFilter maps to CONTENT_ITEMS. The list travels as one JSON string in
 * message. It is re-serialized in full on every add and parsed back by the message setter.
 */
using Shared.BaseClass;
using Shared.MessageProtocol.JsonMessage.MessageBody;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Shared.MessageProtocol.JsonMessage
{
    public class NorvoMexemsMessage:BaseMessage
    {
         #region message
        private string _message = string.Empty;

        /*
         * Message for ContentItems transfer
         * msg_type": "content_items",
         *"subject":"notify"
         */
        public NorvoMexemsMessage()
            : base()
        {
            if (ContentItems == null)
            {
                ContentItems = new List<NorvoMexemMessageBody>();
            }

            packet_type = msg_type = "content_items";
            subject = "notify";
        }

        [DataMember(EmitDefaultValue = false)]
        public string message
        {
            get { return _message; }
            set 
            {
                _message = value;
                ContentItems = ReadToObject<List<NorvoMexemMessageBody>>(Encoding.UTF8.GetBytes(_message));
            }
        }
         #endregion message

        /// <summary>
        /// Assigning this directly leaves message unchanged until the next add.
        /// </summary>
        public List<NorvoMexemMessageBody> ContentItems { get; set; }

        public void AddContentItem(NorvoMexemMessageBody contentItem)
        {
            ContentItems.Add(contentItem);
            // The setter then parses message into a new list, so references to the previous
            // ContentItems list stop tracking the message.
            message = WriteFromObject<List<NorvoMexemMessageBody>>(ContentItems);
        }

        public void AddContentItems(List<NorvoMexemMessageBody> contentItems)
        {
            ContentItems.AddRange(contentItems);
            message = WriteFromObject<List<NorvoMexemMessageBody>>(ContentItems);
        }
    }
}
