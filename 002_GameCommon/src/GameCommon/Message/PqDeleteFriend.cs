/*
 * Names a friend to delete by user id and request type, sent under protobuf tags 1 and 2.
 */
using Core.Message;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 친구 삭제

	[ProtoContract]
	[TypeAlias]
	public class PqDeleteFriend : MessageBase
	{
		[ProtoMember(1)]
		public int FriendUid;

		[ProtoMember(2)]
		public FriendRequestType Type;
	}

	#endregion 친구 삭제
}
