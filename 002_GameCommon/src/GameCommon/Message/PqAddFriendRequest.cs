/*
 * Defines the request that asks to add a friend by user id and request type, and the reply that
 * carries two integer ids.
 */
using Core.Message;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 친구 요청

	[ProtoContract]
	[TypeAlias]
	public class PqAddFriendRequest : MessageBase
	{
		[ProtoMember(1)]
		public int FriendUid;

		[ProtoMember(2)]
		public FriendRequestType Type;
	}

	[ProtoContract]
	[TypeAlias]
	public class PrAddFriendRequest : MessageBase
	{
		[ProtoMember(1)]
		public int RequestId;
		[ProtoMember(2)]
		public int FriendRequestId;
	}

	#endregion 친구 요청
}
