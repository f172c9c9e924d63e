/*
 * Four protobuf messages for a two-step cash purchase: a prepare request naming product and
 * market, a reply holding a Tid, then a purchase request repeating that Tid with price and receipt
 * data, and a reply with VIP level-up rewards.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqBuyCashProductPrepare : MessageBase
	{
		[ProtoMember(1)] public int ProductId;
		[ProtoMember(2)] public MarketType Market;
	}

	[ProtoContract, TypeAlias]
	public class PrBuyCashProductPrepare : MessageBase
	{
		[ProtoMember(1)] public long Tid;
	}

	[ProtoContract, TypeAlias]
	public class PqBuyCashProduct : MessageBase
	{
		[ProtoMember(1)] public int ProductId;
		[ProtoMember(2)] public long Tid;
		[ProtoMember(3)] public MarketType Market;
		/// <summary>
		/// Price and Date are sent as strings rather than numbers or timestamps, so any parsing
		/// happens on the receiving side.
		/// </summary>
		[ProtoMember(4)] public string Price;
		[ProtoMember(5)] public string ReceiptKey;
		[ProtoMember(6)] public string ReceiptEncrypted;
		[ProtoMember(7)] public string ReceiptJson;
		[ProtoMember(8)] public string StoreProductId;
		[ProtoMember(9)] public string Date;
	}

	[ProtoContract, TypeAlias]
	public class PrBuyCashProduct : MessageBase
	{
		[ProtoMember(1)] public List<Goods> VipLevelUpRewards;
		[ProtoMember(2)] public int VipLevelUpCount;
	}
}
