/*
 * Request to take a ruby subscription product, identified only by ProductId as field 1.
 */
using Core.Message;
using GameCommon.Data;
using GameCommon.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqTakeRubySubscriptionProduct : MessageBase
	{
		[ProtoMember(1)] public int ProductId;
	}
}
