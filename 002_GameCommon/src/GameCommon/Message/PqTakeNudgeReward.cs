/*
 * Nudge reward claim carrying a name, quantity, unique value and security token; the reply lists
 * the granted goods.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqTakeNudgeReward : MessageBase
	{
		[ProtoMember(1)] public string Name;
		[ProtoMember(2)] public int Quantity;
		[ProtoMember(3)] public string UniqueValue;
		[ProtoMember(4)] public string SecurityToken;
	}

	[ProtoContract, TypeAlias]
	public class PrTakeNudgeReward : MessageBase
	{
		[ProtoMember(1)] public List<Goods> Rewards;
	}
}
