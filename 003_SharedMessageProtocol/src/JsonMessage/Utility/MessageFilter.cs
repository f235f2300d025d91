/*
 * Maps a parsed message envelope to a ProtocolTypeEnum by testing msg_type, packet_type and
 * subject in a fixed order. It returns the first match, or NONE when nothing matches. For the
 * message, content_items and content_item groups, either msg_type or packet_type may carry the
 * group name, and the subject then picks the case. A null message throws at the first field
 * access.
 */
namespace Shared.MessageProtocol.JsonMessage.Utility
{
    public class MessageFilter
    {
        public static ProtocolTypeEnum GetJsonMessageType(Shared.MessageProtocol.JsonMessage.BaseMessage message)
        {
            // Tested first and on msg_type alone, so a user_presence msg_type wins over any
            // subject.
            if (message.msg_type == "user_presence")
            {
                return ProtocolTypeEnum.USER_PRESENCE;
            }

            if (message.msg_type == MessageType.MESSAGE || message.packet_type == MessageType.MESSAGE)//message
            {
                if (message.subject == SubjectType.SUBJECT_TYPE_KICKOFF)
                {
                    return ProtocolTypeEnum.USER_KICKED;
                }

                if (message.subject == SubjectType.SUBJECT_TYPE_ITEM_EXISTS || message.msg_type == PackageType.CONTENT_ITEM_EXIST)
                {
                    return ProtocolTypeEnum.CONTENTS_EXISTS;
                }

                if (message.subject == SubjectType.SUBJECT_TYPE_CANCEL_ITEM)
                {
                    return ProtocolTypeEnum.CONTENTS_CANCEL;
                }
            }

            // Example: NorvoMexemsMessage sets both types to content_items with subject notify,
            // which gives CONTENT_ITEMS.
            if (message.msg_type == PackageType.CONTENT_ITEMS || message.packet_type == PackageType.CONTENT_ITEMS)//Item shared
            {
                if (message.subject == SubjectType.SUBJECT_TYPE_NOTIFY)
                {
                    return ProtocolTypeEnum.CONTENT_ITEMS;
                }
            }

            if (message.msg_type == PackageType.CONTENT_ITEM || message.packet_type == PackageType.CONTENT_ITEM)//Item shared
            {
                if (message.subject == SubjectType.SUBJECT_TYPE_COMMAND)
                {
                    return ProtocolTypeEnum.CONTENT_ITEM;
                }
            }

            return ProtocolTypeEnum.NONE;
        }
    }
}
