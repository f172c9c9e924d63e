/*
 * Three lookups share this file: last week's endless result for the user, last week's result for
 * the user's guild together with the user's own record, and per-member scores for a guild. Each
 * request except the guild score one is empty, and ranks are nullable, so a rank left unset
 * arrives as null.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 지난주 성적 보기

	[ProtoContract]
	[TypeAlias]
	public class PqGetLastWeekEndlessInfo : MessageBase
	{
	}

	[ProtoContract]
	[TypeAlias]
	public class PrGetLastWeekEndlessInfo : MessageBase
	{
		[ProtoMember(1)]
		public EndlessLeagueType CurrentWeekLeague;

		[ProtoMember(2)]
		public int LastWeekRecord;

		[ProtoMember(3)]
		public int? LastWeekRank;
	}

	#endregion 지난주 성적 보기

	[ProtoContract]
	[TypeAlias]
	public class PqGetLastWeekEndlessGuildInfo : MessageBase
	{
	}

	[ProtoContract]
	[TypeAlias]
	public class PrGetLastWeekEndlessGuildInfo : MessageBase
	{
		[ProtoMember(1)]
		public EndlessGuildLeagueType CurrentWeekLeague;

		[ProtoMember(2)]
		public int LastWeekGuildRecord;

		[ProtoMember(3)]
		public int? LastWeekGuildRank;

		[ProtoMember(4)]
		public int LastWeekMyRecord;

		[ProtoMember(5)]
		public int? LastWeekMyRank;
	}

	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildMemberScores : MessageBase
	{
		[ProtoMember(1)]
		public int GuildId;
	}

	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildMemberScores : MessageBase
	{
		[ProtoMember(1)]
		public int GuildScore;

		/// <summary>
		/// Reuses EndlessScore, so each entry is a uid with a weekly max distance.
		/// </summary>
		[ProtoMember(2)]
		public List<EndlessScore> MemberScores;
	}
}
