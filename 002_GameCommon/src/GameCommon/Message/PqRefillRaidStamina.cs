/*
 * Raid stamina refill request with no fields; the message type itself is the whole request.
 */
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqRefillRaidStamina : MessageBase
	{
	}
}
