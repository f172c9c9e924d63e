/*
 * Carries the friend request a user has just received, together with the requester's user name, as
 * a protobuf message.
 */
using Core.Message;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 내가 친구 요청을 받았을 때 같이 서버에서 보내는 패킷

	[ProtoContract]
	[TypeAlias]
	public class PcNoticeFriendRequestReceived : MessageBase
	{
		[ProtoMember(1)]
		public FriendRequestData.FriendRequest Request;
		[ProtoMember(2)]
		public string RequesterUserName;
	}

	#endregion 내가 친구 요청을 받았을 때 같이 서버에서 보내는 패킷
}
