/*
 * Asks for the rankings of one region by id. The reply gives the caller's ranking and score, the
 * total count, and two lists of EventRegionPlayData entries holding uid, score, character id and
 * name.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;
using Newtonsoft.Json;

namespace GameCommon.Message
{
	#region Request Messages

	[ProtoContract]
	[TypeAlias]
	public class PqGetEventRegionRankings : MessageBase
	{
		[ProtoMember(1)]
		public int RegionId;
	}
	#endregion Request Messages

	#region Sub Contracts
	[ProtoContract]
	public class EventRegionPlayData
	{
		[ProtoMember(1)]
		public int Uid;
		[ProtoMember(2)]
		public int Score;
		[ProtoMember(3)]
		public int CharacterId;
		[ProtoMember(4)]
		public string Name;
	}
	#endregion 

	#region Reaponse Messages
	[ProtoContract]
	[TypeAlias]
	public class PrGetEventRegionRankings : MessageBase
	{		
		/// <summary>
		/// MyRanking and MyScore are nullable and arrive as null when not set, which stays distinct
		/// from a value of 0.
		/// </summary>
		[ProtoMember(1)]
		public int? MyRanking;		
		[ProtoMember(2)]
		public int? MyScore;			
		[ProtoMember(3)]
		public int TotalRankingCount;		
		[ProtoMember(4)]
		public List<EventRegionPlayData> Rankings;
		[ProtoMember(5)]
		public List<EventRegionPlayData> TopRankings;
	}

	#endregion
}
