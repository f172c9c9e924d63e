/*
 * An empty request and a reply that returns one FriendRequestData in a single field.
 */
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using Newtonsoft.Json;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 친구 정보 갱신

	[ProtoContract]
	[TypeAlias]
	public class PqReloadFriendData : MessageBase
	{
	}

	[ProtoContract]
	[TypeAlias]
	public class PrReloadFriendData : MessageBase
	{
		[ProtoMember(1)]
		public FriendRequestData FriendRequestData;
	}

	#endregion 친구 정보 갱신
}
