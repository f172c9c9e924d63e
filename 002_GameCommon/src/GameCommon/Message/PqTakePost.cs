/*
 * Protobuf messages for the post inbox: taking several posts at once, reloading post data,
 * resetting the count of posts dropped for capacity from one sender, and a push that a post
 * arrived. PrTakePost returns the combined Rewards next to Errors, and each TakePostError pairs a
 * PostId with its ResultCode, so one reply can report both taken and failed posts.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    [ProtoContract, TypeAlias]
    public class PqTakePost : MessageBase
    {
        [ProtoMember(1)] public List<int> PostIds;
    }

    [ProtoContract, TypeAlias]
    public class PrTakePost : MessageBase
    {
        [ProtoContract]
        public class TakePostError
        {
            [ProtoMember(1)] public int PostId;
            [ProtoMember(2)] public ResultCode Result;
        }

        [ProtoMember(1)] public List<Goods> Rewards;
        [ProtoMember(2)] public List<TakePostError> Errors;
    }

    [ProtoContract, TypeAlias]
    public class PqReloadPostData : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrReloadPostData : MessageBase
    {
        // Posts dropped for a full inbox, by sender uid
        [ProtoMember(1)] public Dictionary<int, int> ExpiredPostCountByCapacity;
    }

    [ProtoContract, TypeAlias]
    public class PqResetExpiredPostCount : MessageBase
    {
        [ProtoMember(1)] public int SenderUid;
    }

    [ProtoContract, TypeAlias]
    public class PcNoticePostReceived : MessageBase
    {
        [ProtoMember(1)] public string SenderUserName;
    }
}
