/*
 * Mission reward claim by TargetMissionId; the reply returns three separate goods lists, Rewards,
 * PostRewards and GachaRewards, each in its own protobuf field.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqTakeMissionReward : MessageBase
	{
		[ProtoMember(1)] public int TargetMissionId;
	}

	[ProtoContract, TypeAlias]
	public class PrTakeMissionReward : MessageBase
	{
		[ProtoMember(1)] public List<Goods> Rewards;
		[ProtoMember(2)] public List<Goods> PostRewards;
		[ProtoMember(3)] public List<Goods> GachaRewards;
	}
}
