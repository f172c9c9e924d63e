/*
 * Carries an answer to a friend request: which user, which request type, which request id, and
 * whether it is accepted.
 */
using Core.Message;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 친구 수락/거절

	[ProtoContract]
	[TypeAlias]
	public class PqConfirmFriendRequest : MessageBase
	{
		[ProtoMember(1)]
		public int FriendUid;

		[ProtoMember(2)]
		public FriendRequestType Type;

		[ProtoMember(3)]
		public int RequestId;

		[ProtoMember(4)]
		public bool Ok;
	}

	#endregion 친구 수락/거절
}
