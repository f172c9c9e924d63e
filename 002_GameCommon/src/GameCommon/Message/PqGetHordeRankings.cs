/*
 * An empty request fetches horde rankings. The reply holds one set and a weekly set, each with the
 * caller's nullable rank, a total count, a ranking list and friend scores, all as HordeScoreData
 * entries with uid, score, name and photo url.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region Request Messages

	[ProtoContract]
	[TypeAlias]
	public class PqGetHordeRankings : MessageBase
	{
	}
	#endregion Request Messages

	#region Sub Contracts
	[ProtoContract]
	public class HordeScoreData
	{
		[ProtoMember(1)]
		public int Uid;
		[ProtoMember(2)]
		public int Score;
		[ProtoMember(3)]
		public string Name;
		[ProtoMember(4)]
		public string PhotoUrl;
	}
	#endregion 

	#region Reaponse Messages
	[ProtoContract]
	[TypeAlias]
	public class PrGetHordeRankings : MessageBase
	{	
		/// <summary>
		/// Null when not set, which stays distinct from rank 0.
		/// </summary>
		[ProtoMember(1)]
		public int? MyRank;		
		[ProtoMember(2)]
		public int TotalRankingCount;
		[ProtoMember(3)]
		public List<HordeScoreData> Rankings;
		[ProtoMember(4)]
		public List<HordeScoreData> FriendScores;
		[ProtoMember(5)]
		public int? WeeklyMyRank;		
		[ProtoMember(6)]
		public int WeeklyTotalRankingCount;
		[ProtoMember(7)]
		public List<HordeScoreData> WeeklyRankings;
		[ProtoMember(8)]
		public List<HordeScoreData> WeeklyFriendScores;
	}
	#endregion
}
