/*
 * Request carrying only a 64-bit session token as protobuf field 1.
 */
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(21)]
	public class PqBindSession : MessageBase
	{
		[ProtoMember(1)] public long SessionToken;
	}
}
