namespace Shared.MessageProtocol.JsonMessage.Utility
{
    public class MessageFilter
    {
        public static ProtocolTypeEnum GetJsonMessageType(Shared.MessageProtocol.JsonMessage.BaseMessage m)
        {
            if (m.msg_type == "user_presence")
            {
                return ProtocolTypeEnum.USER_PRESENCE;
            }

            if (m.msg_type == MessageType.MESSAGE || m.packet_type == MessageType.MESSAGE)//message
            {
                if (m.subject == SubjectType.SUBJECT_TYPE_KICKOFF)
                {
                    return ProtocolTypeEnum.USER_KICKED;
                }

                if (m.subject == SubjectType.SUBJECT_TYPE_ITEM_EXISTS || m.msg_type == PackageType.CONTENT_ITEM_EXIST)
                {
                    return ProtocolTypeEnum.CONTENTS_EXISTS;
                }

                if (m.subject == SubjectType.SUBJECT_TYPE_CANCEL_ITEM)
                {
                    return ProtocolTypeEnum.CONTENTS_CANCEL;
                }
            }

            if (m.msg_type == PackageType.CONTENT_ITEMS || m.packet_type == PackageType.CONTENT_ITEMS)//Item shared
            {
                if (m.subject == SubjectType.SUBJECT_TYPE_NOTIFY)
                {
                    return ProtocolTypeEnum.CONTENT_ITEMS;
                }
            }

            if (m.msg_type == PackageType.CONTENT_ITEM || m.packet_type == PackageType.CONTENT_ITEM)//Item shared
            {
                if (m.subject == SubjectType.SUBJECT_TYPE_COMMAND)
                {
                    return ProtocolTypeEnum.CONTENT_ITEM;
                }
            }

            return ProtocolTypeEnum.NONE;
        }
    }
}
