/*
 * Protobuf messages for chat: joining and changing channels, sending a message, receiving a pushed
 * message and listing a channel's users. Channels are long ids in the join, change and user-list
 * messages but strings in PqSendChatMessage and PcRecvChatMessage.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    [ProtoContract, TypeAlias]
    public class PqJoinChatChannel : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrJoinChatChannel : MessageBase
    {
        /// <summary>
        /// The join response returns two channel ids, a general one and a guild one.
        /// </summary>
        [ProtoMember(1)] public long Channel;
        [ProtoMember(2)] public long GuildChannel;
    }

    [ProtoContract, TypeAlias]
    public class PqChangeChatChannel : MessageBase
    {
        [ProtoMember(1)] public long JoiningChannel;
    }

    [ProtoContract, TypeAlias]
    public class PrChangeChatChannel : MessageBase
    {
        [ProtoMember(1)] public long Channel;
    }

    [ProtoContract, TypeAlias]
    public class PqSendChatMessage : MessageBase
    {
        [ProtoMember(1)] public string Channel;
        [ProtoMember(2)] public string Message;
    }

    [ProtoContract, TypeAlias]
    public class PcRecvChatMessage : MessageBase
    {
        [ProtoMember(1)] public string Channel;
        // ChatMessageInfo as JSON
        [ProtoMember(2)] public string ChatMessageInfo;
    }

    [ProtoContract, TypeAlias]
    public class PqGetChatChannelUsers : MessageBase
    {
        [ProtoMember(1)] public long Channel;
        [ProtoMember(2)] public ChatChannelType Type;
    }

    [ProtoContract, TypeAlias]
    public class PrGetChatChannelUsers : MessageBase
    {
        /// <summary>
        /// Uids is a HashSet, so each user appears at most once and no order is kept.
        /// </summary>
        [ProtoMember(1)] public HashSet<int> Uids;
    }
}
