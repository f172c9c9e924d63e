/*
 * A request with no fields and a reply that returns one FriendRaidData instance, the class defined
 * with the friend raid messages.
 */
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract]
	[TypeAlias]
	public class PqCreateTutorialFriendRaid : MessageBase
	{
	}

	[ProtoContract]
	[TypeAlias]
	public class PrCreateTutorialFriendRaid : MessageBase
	{
		[ProtoMember(1)]
		public FriendRaidData Instance;
	}
}
