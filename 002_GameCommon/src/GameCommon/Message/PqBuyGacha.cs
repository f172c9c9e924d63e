/*
 * Gacha purchase request with a product id and count, and a reply returning the granted goods as a
 * list.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqBuyGacha : MessageBase
	{
		[ProtoMember(1)] public int ProductId;
		[ProtoMember(2)] public int Count;
	}

	[ProtoContract, TypeAlias]
	public class PrBuyGacha : MessageBase
	{
		[ProtoMember(1)] public List<Goods> GoodsList;
	}
}
