/*
 * Sends a friends count and gets back rewards as a map from an integer key to Goods; protobuf-net
 * writes the dictionary as repeated key and value entries.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using Newtonsoft.Json;
using TypeAlias;

namespace GameCommon.Message
{
	#region Request Messages

	[ProtoContract]
	[TypeAlias]
	public class PqTakeFacebookFriendsRewards : MessageBase
	{
		[ProtoMember(1)]
		public int FriendsCount;
	}
	#endregion Request Messages

	#region Reaponse Messages
	[ProtoContract]
	[TypeAlias]
	public class PrTakeFacebookFriendsRewards : MessageBase
	{
		[ProtoMember(1)]
		public Dictionary<int, Goods> Rewards;
	}
	#endregion Reaponse Messages
}
