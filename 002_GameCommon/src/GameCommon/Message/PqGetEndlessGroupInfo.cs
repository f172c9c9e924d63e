/*
 * Defines the endless tower leaderboard lookup: an empty request, and a reply with the caller's
 * league and group, an optional rank, distance totals, play count, and score lists for group
 * members, friends and guilds. The four small contracts carry no TypeAlias.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract]
	public class EndlessScore
	{
		[ProtoMember(1)]
		public int Uid;

		[ProtoMember(2)]
		public int WeeklyMaxDistance;
	}

	[ProtoContract]
	public class LeagueKey
	{
		[ProtoMember(1)]
		public int LeagueId;

		[ProtoMember(2)]
		public int GroupId;
	}

	[ProtoContract]
	public class GuildScore
	{
		[ProtoMember(1)]
		public int GuildId;

		[ProtoMember(2)]
		public int Score;
	}

	[ProtoContract]
	public class GuildLeagueKey
	{
		[ProtoMember(1)]
		public EndlessGuildLeagueType LeagueType;

		[ProtoMember(2)]
		public int GroupId;
	}

	#region 무한의 탑 리더보드 - 그룹 인원 조회

	[ProtoContract]
	[TypeAlias]
	public class PqGetEndlessGroupInfo : MessageBase
	{
	}

	[ProtoContract]
	[TypeAlias]
	public class PrGetEndlessGroupInfo : MessageBase
	{
		[ProtoMember(1)]
		public int LeagueId;

		[ProtoMember(2)]
		public int GroupId;

		/// <summary>
		/// Nullable, so an unset rank arrives as null rather than 0.
		/// </summary>
		[ProtoMember(3)]
		public int? Rank;

		[ProtoMember(4)]
		public int MaxDistance;

		[ProtoMember(5)]
		public int AccumDistance;

		[ProtoMember(6)]
		public int PlayCount;

		[ProtoMember(7)]
		public List<EndlessScore> GroupUsers;

		[ProtoMember(8)]
		public List<EndlessScore> Friends;

		/// <summary>
		/// Tags go from 8 to 12; fields are matched by number, so existing numbers must stay
		/// unchanged.
		/// </summary>
		[ProtoMember(12)]
		public GuildLeagueKey GuildLeagueKey;

		[ProtoMember(13)]
		public List<GuildScore> GuildScores;
	}

	#endregion 무한의 탑 리더보드 - 그룹 인원 조회
}
