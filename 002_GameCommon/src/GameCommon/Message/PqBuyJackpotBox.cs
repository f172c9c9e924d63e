/*
 * Jackpot box purchase request naming product and box ids; the reply carries a single Goods item
 * rather than a list.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqBuyJackpotBox : MessageBase
	{
		[ProtoMember(1)] public int ProductId;
		[ProtoMember(2)] public int JackpotBoxId;
	}

	[ProtoContract, TypeAlias]
	public class PrBuyJackpotBox : MessageBase
	{
		[ProtoMember(1)] public Goods Item;
	}
}
