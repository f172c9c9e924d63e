// The friend requests the user has sent and received.
using System.Collections.Generic;
using ProtoBuf;

namespace GameCommon.Model
{
    /// <summary>
    /// Holds two lists of friend requests, split into sent and received, as one protobuf message;
    /// each request has two ids, a uid and a type under members 1–4, and both lists stay null until
    /// assigned.
    /// </summary>
    [ProtoContract]
    public class FriendRequestData
    {
        [ProtoContract]
        public class FriendRequest
        {
            [ProtoMember(1)] public int RequestId;
            [ProtoMember(2)] public int FriendRequestId;
            [ProtoMember(3)] public int Uid;
            [ProtoMember(4)] public FriendRequestType Type;
        }

        [ProtoMember(1)] public List<FriendRequest> SentRequests;
        [ProtoMember(2)] public List<FriendRequest> ReceivedRequests;
    }
}
