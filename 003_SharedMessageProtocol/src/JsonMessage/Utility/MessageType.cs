/*
 * String values for msg_type and packet_type. MessageFilter reads them through PackageType, and
 * BaseMessage subclasses set several of them as literals.
 */
using System;

namespace Shared.MessageProtocol.JsonMessage.Utility
{
    public class MessageType
    {
        public const String MESSAGE = "message";

        public const String PRESENCE = "presence";

        public const String USER_PRESENCE = "user_presence";

	    public const String CONTENT_ITEM = "content_item";

	    public const String CONTENT_ITEMS = "content_items";

        public const String CONTENT_ITEM_EXIST = "content_item_exist";

        public const String CONTENT_ITEM_ERROR = "content_item_error";

    	public const String CONTENTS_NOTIFY = "contents_notify";

        public const String CONTROL_MESSAGE = "control_message";

        /// <summary>
        /// The msg_type set by the parameterless CancelItemMessage constructor.
        /// </summary>
        public const String CANCEL_SHARED_ITEM = "cancel_shared_item";


    }
}
