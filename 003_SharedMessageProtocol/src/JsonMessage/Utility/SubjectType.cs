/*
 * Subject strings that, paired with msg_type or packet_type, let MessageFilter pick a message's
 * protocol type.
 */
using System;

namespace Shared.MessageProtocol.JsonMessage.Utility
{
    public class SubjectType
    {
        public const string SUBJECT_TYPE_COMMAND = "command";

        public const string SUBJECT_TYPE_NOTIFY = "notify";

        public const string SUBJECT_TYPE_ITEM_EXISTS = "item_exists";

        public const string SUBJECT_TYPE_CANCEL_ITEM = "cancel_item";
        
        public const String SUBJECT_TYPE_KICKOFF = "kickoff";
    }
}
