/*
 * Defines the protocol kinds a received message can be classified as, including the error,
 * heartbeat and unrecognized results.
 */
using System;

namespace Shared.MessageProtocol.JsonMessage.Utility
{
    /// <summary>
    /// Members take consecutive values from zero, so NONE is the default, and inserting a member
    /// shifts every later value.
    /// </summary>
    public enum ProtocolTypeEnum : Int32
    {
        NONE,
        ERROR,
        USER_REQUEST_PRESENCE,
        USER_RESPONSE_PRESENCE,
        USER_PRESENCE,
        USER_KICKED,
        CONTENTS_NOTIFY,
        CONTENT_ITEMS,
        CONTENT_ITEM,
        CONTENTS_CANCEL,
        CONTENTS_EXISTS,
        HEART_BEATS,
        ShareFriendRecommendation,
        ShareFriendApp
    };
}
