/*
 * Protobuf messages for private chat channels: creating one, joining and leaving by channel id,
 * adding a request for a user, listing requests and answering one. A PrivateChatRequest carries
 * its own RequestId along with the channel, uid and user count. PqConfirmPrivateChatRequest
 * answers a request by that RequestId, with Ok true to accept or false to refuse.
 */
using System.Collections.Generic;
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    [ProtoContract, TypeAlias]
    public class PqCreatePrivateChatChannel : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrCreatePrivateChatChannel : MessageBase
    {
        [ProtoMember(1)] public long Channel;
    }

    [ProtoContract, TypeAlias]
    public class PqJoinPrivateChatChannel : MessageBase
    {
        [ProtoMember(1)] public long Channel;
    }

    [ProtoContract, TypeAlias]
    public class PrJoinPrivateChatChannel : MessageBase
    {
        /// <summary>
        /// UserCount is the channel's user count as the join response reports it.
        /// </summary>
        [ProtoMember(1)] public int UserCount;
    }

    [ProtoContract, TypeAlias]
    public class PqLeavePrivateChatChannel : MessageBase
    {
        [ProtoMember(1)] public long Channel;
    }

    [ProtoContract]
    public class PrivateChatRequest
    {
        [ProtoMember(1)] public long RequestId;
        [ProtoMember(2)] public long Channel;
        [ProtoMember(3)] public int Uid;
        [ProtoMember(4)] public int UserCount;
    }

    [ProtoContract, TypeAlias]
    public class PqAddPrivateChatRequest : MessageBase
    {
        [ProtoMember(1)] public long Channel;
        /// <summary>
        /// Uid names the user the request is added for in Channel.
        /// </summary>
        [ProtoMember(2)] public int Uid;
    }

    [ProtoContract, TypeAlias]
    public class PqGetPrivateChatRequests : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrGetPrivateChatRequests : MessageBase
    {
        [ProtoMember(1)] public List<PrivateChatRequest> Requests;
    }

    [ProtoContract, TypeAlias]
    public class PqConfirmPrivateChatRequest : MessageBase
    {
        [ProtoMember(1)] public long RequestId;
        [ProtoMember(2)] public bool Ok;
    }

    [ProtoContract, TypeAlias]
    public class PrConfirmPrivateChatRequest : MessageBase
    {
    }
}
