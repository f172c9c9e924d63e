/*
 * Declares the message contracts exchanged through Core.Message, covering game sessions, guilds,
 * connection points and login. Each message class derives from MessageBase and carries
 * ProtoContract so protobuf-net can encode it. The ProtoMember tag on each public field, not the
 * field's name or declaration order, identifies it on the wire. Classes come in groups that share
 * a suffix, such as PqFinishHordeGame and PrFinishHordeGame. Plain ProtoContract classes such as
 * GuildDigestData and GuildJoinRequest are embedded as payload fields inside other messages. The
 * classes hold no methods or state beyond their public fields.
 */
using TypeAlias;
using ProtoBuf;
using GameCommon;
using Core;
using Core.Message;
using TrackableData;
using TrackableData.Protobuf;
using System.Collections.Generic;
using System;
using Core.Utility;
//autogen
namespace GameCommon.Message {
	/// <summary>
	/// Tags are not declared in order here: RewardExtras takes 6 and RegionMaxScoreRewards takes 7,
	/// while FriendRewardIndices and FriendRaidInstance keep 4 and 5. A new field must take a tag
	/// unused in this class, 8 or higher, rather than its declaration position. Renumbering an
	/// existing tag would make previously encoded payloads decode into the wrong field.
	/// </summary>
	[ProtoContract]
	[TypeAlias]
	public class PrFinishGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameResultStat ResultStat;
		[ProtoMember(2)] 
		public List<GameCommon.Data.Goods> Rewards;
		[ProtoMember(3)] 
		public List<GameCommon.Data.Goods> RewardMores;
		[ProtoMember(6)] 
		public List<GameCommon.Data.Goods> RewardExtras;
		[ProtoMember(7)] 
		public List<GameCommon.Data.Goods> RegionMaxScoreRewards;
		[ProtoMember(4)] 
		public List<System.Int32> FriendRewardIndices;
		[ProtoMember(5)] 
		public FriendRaidData FriendRaidInstance;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqQuickPlayGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 StageId;
		/// <summary>
		/// Byte caps the team id at 0 through 255; protobuf-net still writes it as a varint, so the
		/// narrow type limits the range rather than the encoded size.
		/// </summary>
		[ProtoMember(3)] 
		public System.Byte TeamId;
		[ProtoMember(4)] 
		public System.Int32 CoplayUid;
		[ProtoMember(5)] 
		public System.Boolean CoplayQuickBonus;
		[ProtoMember(6)] 
		public GameCommon.Model.UserItem CoplayFriendItem;
		/// <summary>
		/// Tag 8 is declared ahead of CoplayType's tag 7; on the wire each field is matched by its
		/// tag alone, so the two can sit in either order.
		/// </summary>
		[ProtoMember(8)] 
		public System.Boolean CoplayFriendSecondaryItem;
		[ProtoMember(7)] 
		public GameCommon.Data.CoplayType CoplayType;

	}
	/// <summary>
	/// Uses the same tags 1 to 5 as PrFinishGame for the same-named fields but has no tag 6 or 7.
	/// Tags are scoped to each class, so the two contracts evolve independently.
	/// </summary>
	[ProtoContract]
	[TypeAlias]
	public class PrQuickPlayGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameResultStat ResultStat;
		[ProtoMember(2)] 
		public List<GameCommon.Data.Goods> Rewards;
		[ProtoMember(3)] 
		public List<GameCommon.Data.Goods> RewardMores;
		[ProtoMember(4)] 
		public List<System.Int32> FriendRewardIndices;
		[ProtoMember(5)] 
		public FriendRaidData FriendRaidInstance;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqEndGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 FriendRewardIndex;
		[ProtoMember(2)] 
		public System.Boolean IsSpecial;
		/// <summary>
		/// protobuf-net omits a null string, and the receiver then reads null for Comment, not an
		/// empty string.
		/// </summary>
		[ProtoMember(3)] 
		public System.String Comment;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqContinueGame : Core.Message.MessageBase 
	{
		/// <summary>
		/// Has the same single Int32 field and tag as PqBuyRewardMore, so for equal ids the two
		/// bodies encode to identical bytes. Only the message type tells them apart.
		/// </summary>
		[ProtoMember(1)] 
		public System.Int32 ShopProductId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqBuyRewardMore : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 ShopProductId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrBuyRewardMore : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GameCommon.Data.Goods> RewardMores;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqStartHordeGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 StageId;
		[ProtoMember(2)] 
		public System.Byte TeamId;
		[ProtoMember(3)] 
		public System.Int32 AttackPower;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrStartHordeGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 DailyElementIndex;
		[ProtoMember(2)] 
		public System.Int32 DailyElementSubIndex;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqFinishHordeGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameResult Result;
		[ProtoMember(2)] 
		public System.Single PlayTime;
		/// <summary>
		/// PauseTime carries tag 14, the highest in this class, although it is declared second.
		/// WavePlayTimes, declared last, has 13.
		/// </summary>
		[ProtoMember(14)] 
		public System.Single PauseTime;
		[ProtoMember(3)] 
		public System.Byte WaveProgress;
		[ProtoMember(4)] 
		public System.Single CoreHealth;
		[ProtoMember(5)] 
		public System.Int32 CoreMaxHp;
		[ProtoMember(6)] 
		public System.Int32 TotalCoreHeal;
		[ProtoMember(7)] 
		public System.Int32 TotalCoreDamage;
		[ProtoMember(8)] 
		public System.Int32 AttackPower;
		/// <summary>
		/// Int16 limits the count to -32768 through 32767; a larger value must be clamped before it
		/// is assigned.
		/// </summary>
		[ProtoMember(9)] 
		public System.Int16 SkillUseCount;
		[ProtoMember(10)] 
		public System.Int16 ManualMoveCount;
		[ProtoMember(11)] 
		public System.Single GameFpsAvg;
		[ProtoMember(12)] 
		public System.Single GameFpsMin;
		/// <summary>
		/// Each element is encoded as a 32-bit float.
		/// </summary>
		[ProtoMember(13)] 
		public List<System.Single> WavePlayTimes;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrFinishHordeGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameResultStat ResultStat;
		[ProtoMember(2)] 
		public List<GameCommon.Data.Goods> Rewards;
		[ProtoMember(3)] 
		public List<GameCommon.Data.Goods> RewardExtras;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqStartFriendRaidGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 StageId;
		[ProtoMember(2)] 
		public System.Int32 InstanceId;
		[ProtoMember(3)] 
		public System.Byte TeamId;
		[ProtoMember(4)] 
		public System.Int32 AttackPower;
		[ProtoMember(5)] 
		public System.Int32 EnterableRaidCount;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrStartFriendRaidGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 BossHp;

	}
	/// <summary>
	/// Holds most of PqFinishHordeGame's fields, but InstanceId and AttackDamage occupy tags 2 and
	/// 3, so every later tag is shifted. For example, CoreHealth is 6 here and 4 there, and
	/// PauseTime is 15 here and 14 there. Code that maps between the two must go by field name, not
	/// tag number.
	/// </summary>
	[ProtoContract]
	[TypeAlias]
	public class PqFinishFriendRaidGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameResult Result;
		[ProtoMember(2)] 
		public System.Int32 InstanceId;
		[ProtoMember(3)] 
		public System.Int32 AttackDamage;
		[ProtoMember(4)] 
		public System.Single PlayTime;
		[ProtoMember(15)] 
		public System.Single PauseTime;
		/// <summary>
		/// Byte limits the wave counter to 255.
		/// </summary>
		[ProtoMember(5)] 
		public System.Byte WaveProgress;
		[ProtoMember(6)] 
		public System.Single CoreHealth;
		[ProtoMember(7)] 
		public System.Int32 CoreMaxHp;
		[ProtoMember(8)] 
		public System.Int32 TotalCoreHeal;
		[ProtoMember(9)] 
		public System.Int32 TotalCoreDamage;
		[ProtoMember(10)] 
		public System.Int32 AttackPower;
		[ProtoMember(11)] 
		public System.Int16 SkillUseCount;
		[ProtoMember(12)] 
		public System.Int16 ManualMoveCount;
		[ProtoMember(13)] 
		public System.Single GameFpsAvg;
		[ProtoMember(14)] 
		public System.Single GameFpsMin;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrFinishFriendRaidGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public FriendRaidData RaidInstance;
		[ProtoMember(2)] 
		public List<GameCommon.Data.Goods> Rewards;
		[ProtoMember(3)] 
		public List<GameCommon.Data.Goods> RewardMores;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqQuickPlayFriendRaid : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 StageId;
		[ProtoMember(2)] 
		public System.Int32 InstanceId;
		[ProtoMember(3)] 
		public System.Byte TeamId;
		[ProtoMember(4)] 
		public System.Int32 EnterableRaidCount;

	}
	/// <summary>
	/// Has the same field names, types and tags as PrFinishFriendRaidGame, so the same data encodes
	/// identically in both and only the message type distinguishes them.
	/// </summary>
	[ProtoContract]
	[TypeAlias]
	public class PrQuickPlayFriendRaid : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public FriendRaidData RaidInstance;
		[ProtoMember(2)] 
		public List<GameCommon.Data.Goods> Rewards;
		[ProtoMember(3)] 
		public List<GameCommon.Data.Goods> RewardMores;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqStartEndlessGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 StageId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrStartEndlessGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<EndlessScore> GroupUsers;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqFinishEndlessGame : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameResult Result;
		[ProtoMember(2)] 
		public System.Single PlayTime;
		/// <summary>
		/// PauseTime takes tag 4 while Distance, declared after it, keeps 3.
		/// </summary>
		[ProtoMember(4)] 
		public System.Single PauseTime;
		[ProtoMember(3)] 
		public System.Int32 Distance;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrFinishEndlessGame : Core.Message.MessageBase 
	{
		/// <summary>
		/// Besides the flag, the reply carries AccumDistance and two separate reward lists,
		/// MaxDistanceRewards and AccumDistanceRewards.
		/// </summary>
		[ProtoMember(1)] 
		public System.Boolean IsMaxDistance;
		[ProtoMember(2)] 
		public System.Int32 AccumDistance;
		[ProtoMember(3)] 
		public List<GameCommon.Data.Goods> MaxDistanceRewards;
		[ProtoMember(4)] 
		public List<GameCommon.Data.Goods> AccumDistanceRewards;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqCreateGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.String Name;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrCreateGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GuildDigestData GuildDigestData;
		[ProtoMember(2)] 
		public List<GuildMemberDigest> GuildMembers;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqCheckCreateGuildName : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.String Name;

	}
	/// <summary>
	/// Has neither TypeAlias nor a MessageBase parent. It is embedded as a field in PrCreateGuild,
	/// PrJoinGuild, PrGetGuildData, PrSearchGuild, PrGetRecommendedGuild, PrGetGuildDigests and
	/// PcNoticeGuildContextChanged, so changing a tag here changes all of their encodings.
	/// </summary>
	[ProtoContract]
	public class GuildDigestData 
	{
		[ProtoMember(1)] 
		public System.Int32 GuildId;
		[ProtoMember(2)] 
		public System.String Name;
		[ProtoMember(3)] 
		public System.Int32 LeaderUid;
		[ProtoMember(4)] 
		public System.String Notice;
		/// <summary>
		/// Int16 caps Level at 32767, a narrower range than the Int32 fields beside it.
		/// </summary>
		[ProtoMember(5)] 
		public System.Int16 Level;
		[ProtoMember(6)] 
		public System.Int32 Reputation;
		[ProtoMember(7)] 
		public System.Boolean AutoApproval;
		[ProtoMember(8)] 
		public System.Int32 MaxScore;
		[ProtoMember(9)] 
		public System.Int32 MemberCount;
		/// <summary>
		/// An enum field is encoded as its underlying integer value. Renumbering
		/// EndlessGuildLeagueType members would therefore alter what older payloads decode to.
		/// </summary>
		[ProtoMember(10)] 
		public GameCommon.Data.EndlessGuildLeagueType LeagueType;

	}
	/// <summary>
	/// Is embedded as a list in the guild replies and in PcNoticeGuildContextChanged, one entry per
	/// member Uid.
	/// </summary>
	[ProtoContract]
	public class GuildMemberDigest 
	{
		[ProtoMember(1)] 
		public System.Int32 Uid;
		[ProtoMember(2)] 
		public System.Int32 Contribution;
		[ProtoMember(3)] 
		public System.DateTime RegisterTime;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqJoinGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 GuildId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrJoinGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GuildDigestData GuildDigestData;
		[ProtoMember(2)] 
		public List<GuildMemberDigest> GuildMembers;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqSetGuildNotice : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.String Notice;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqSetGuildAutoApproval : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Boolean AutoApproval;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqSetGuildLeader : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 LeaderUid;

	}
	/// <summary>
	/// Declares no fields of its own, so the message type alone conveys its meaning.
	/// </summary>
	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildData : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildData : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GuildDigestData Guild;
		[ProtoMember(2)] 
		public List<GuildMemberDigest> GuildMembers;
		/// <summary>
		/// JoinRequests holds GuildJoinRequest entries, which are keyed by MemberUid.
		/// UserJoinRequests holds GuildUserJoinRequest entries, which are keyed by GuildId. The
		/// reply therefore carries requests listed both by member and by guild.
		/// </summary>
		[ProtoMember(3)] 
		public List<GuildJoinRequest> JoinRequests;
		[ProtoMember(4)] 
		public List<GuildUserJoinRequest> UserJoinRequests;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildMembers : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 GuildId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildMembers : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GuildMemberDigest> GuildMembers;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqConfirmGuildMemberRequest : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 Uid;
		[ProtoMember(2)] 
		public System.Boolean Ok;

	}
	/// <summary>
	/// Identifies a request by the target GuildId, whereas GuildJoinRequest identifies one by
	/// MemberUid. Both use tag 2 for RequestTime.
	/// </summary>
	[ProtoContract]
	public class GuildUserJoinRequest 
	{
		[ProtoMember(1)] 
		public System.Int32 GuildId;
		[ProtoMember(2)] 
		public System.DateTime RequestTime;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildUserJoinRequests : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildUserJoinRequests : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GuildUserJoinRequest> Requests;

	}
	[ProtoContract]
	public class GuildJoinRequest 
	{
		[ProtoMember(1)] 
		public System.Int32 MemberUid;
		[ProtoMember(2)] 
		public System.DateTime RequestTime;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildJoinRequests : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildJoinRequests : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GuildJoinRequest> Requests;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqCancelGuildJoinRequest : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 GuildId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqSearchGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.String Name;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrSearchGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GuildDigestData> GuildList;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqGetRecommendedGuild : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetRecommendedGuild : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GuildDigestData> GuildDigestDatas;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqContributeToGuild : Core.Message.MessageBase 
	{
		/// <summary>
		/// ErrorCode is a nested type, not a ProtoMember field, so it adds nothing to the encoded
		/// payload; Goods is the only serialized field.
		/// </summary>
		public enum ErrorCode { Success = 1 }
		[ProtoMember(1)] 
		public GameCommon.Data.Goods Goods;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildDigests : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<System.Int32> GuildIdList;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildDigests : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public List<GuildDigestData> GuildList;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqLeaveGuild : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias]
	public class PqKickGuildMember : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 TargetUid;

	}
	/// <summary>
	/// Has the same two fields and tags as PrCreateGuild and PrJoinGuild.
	/// </summary>
	[ProtoContract]
	[TypeAlias]
	public class PcNoticeGuildContextChanged : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GuildDigestData GuildDigestData;
		[ProtoMember(2)] 
		public List<GuildMemberDigest> GuildMembers;

	}
	[ProtoContract]
	[TypeAlias]
	public class PqGetGuildReputationRanking : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Int32 GuildId;

	}
	[ProtoContract]
	[TypeAlias]
	public class PrGetGuildReputationRanking : Core.Message.MessageBase 
	{
		/// <summary>
		/// A null Nullable&lt;Int32&gt; is omitted on the wire and decodes back to null, so the
		/// receiver can tell an absent value from 0.
		/// </summary>
		[ProtoMember(1)] 
		public System.Nullable<System.Int32> Ranking;

	}
	[ProtoContract]
	[TypeAlias]
	public class PcNoticeGuildJoinRequest : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GuildJoinRequest Request;
		/// <summary>
		/// false is the default for Remove, and protobuf-net normally does not write a default
		/// value. The receiver still reads false when the field is absent.
		/// </summary>
		[ProtoMember(2)] 
		public System.Boolean Remove;

	}
	[ProtoContract]
	[TypeAlias]
	public class PcNoticeGuildUserJoinRequest : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GuildUserJoinRequest Request;
		[ProtoMember(2)] 
		public System.Boolean Remove;

	}
	/// <summary>
	/// From here on TypeAlias takes explicit arguments: 11 through 19, one per class in declaration
	/// order. Earlier classes use the attribute without an argument.
	/// </summary>
	[ProtoContract]
	[TypeAlias(11)]
	public class PqQueryConnectPoint : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias(12)]
	public class PrQueryConnectPoint : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.Boolean IsConnectable;
		[ProtoMember(2)] 
		public System.String ConnectAddr;
		/// <summary>
		/// Is an Int32 like Hash in PrQueryConnectPointData, and both sit alongside connection
		/// address data.
		/// </summary>
		[ProtoMember(3)] 
		public System.Int32 ConnectPointDataHash;

	}
	[ProtoContract]
	[TypeAlias(13)]
	public class PqQueryConnectPointData : Core.Message.MessageBase 
	{
	}
	[ProtoContract]
	[TypeAlias(14)]
	public class PrQueryConnectPointData : Core.Message.MessageBase 
	{
		/// <summary>
		/// The array is encoded as a repeated string field, one entry per address.
		/// </summary>
		[ProtoMember(1)] 
		public System.String[] ConnectAddrs;
		[ProtoMember(2)] 
		public System.Int32 Hash;

	}
	[ProtoContract]
	[TypeAlias(15)]
	public class PqLogin : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public GameCommon.Data.AuthType AuthType;
		[ProtoMember(2)] 
		public System.String AuthToken;
		[ProtoMember(3)] 
		public System.String DeviceModel;
		[ProtoMember(4)] 
		public GameCommon.Data.OsType DeviceOs;
		[ProtoMember(5)] 
		public GameCommon.Data.MarketType Market;
		[ProtoMember(6)] 
		public System.String Country;
		[ProtoMember(7)] 
		public Core.Utility.LocaleCode Locale;
		[ProtoMember(8)] 
		public System.String PhoneNumber;
		/// <summary>
		/// Uses the same AuthType enum as tag 1 but is a separate field with its own tag, so both
		/// values can be set together.
		/// </summary>
		[ProtoMember(9)] 
		public GameCommon.Data.AuthType AdditionalAuthType;
		[ProtoMember(10)] 
		public System.Int32 ClientAppVersion;
		[ProtoMember(11)] 
		public System.Int32 ClientBuildNumber;

	}
	[ProtoContract]
	[TypeAlias(16)]
	public class PrLogin : Core.Message.MessageBase 
	{
		/// <summary>
		/// Int64 gives the token the full 64-bit range.
		/// </summary>
		[ProtoMember(1)] 
		public System.Int64 SessionToken;
		[ProtoMember(2)] 
		public System.String AuthId;
		[ProtoMember(3)] 
		public System.String AuthLoginId;
		[ProtoMember(4)] 
		public System.String AuthName;
		[ProtoMember(5)] 
		public System.Int32 Uid;
		/// <summary>
		/// Is encoded as a single length-prefixed bytes field, so its contents are opaque to this
		/// contract and must be decoded by whatever code reads it.
		/// </summary>
		[ProtoMember(6)] 
		public System.Byte[] UserContext;
		[ProtoMember(7)] 
		public System.DateTime RegisterTime;
		[ProtoMember(8)] 
		public System.DateTime LastLoginTime;
		[ProtoMember(9)] 
		public System.Int32 DeviceDataHash;
		[ProtoMember(10)] 
		public System.String XignCodeSeed;
		[ProtoMember(11)] 
		public System.Int32 IncomingFame;
		[ProtoMember(12)] 
		public System.String BanInfo;
		[ProtoMember(13)] 
		public System.Boolean IsDayChanged;
		/// <summary>
		/// Each DynDataDigest is encoded as an embedded message within this repeated field.
		/// </summary>
		[ProtoMember(14)] 
		public List<DynDataDigest> DynDataDigests;

	}
	[ProtoContract]
	[TypeAlias(17)]
	public class PqReportXignCodeCookie : Core.Message.MessageBase 
	{
		[ProtoMember(1)] 
		public System.String Cookie;

	}
	[ProtoContract]
	[TypeAlias(18)]
	public class PcKickClient : Core.Message.MessageBase 
	{
		/// <summary>
		/// Encoded as the underlying integer value of KickedReason.
		/// </summary>
		[ProtoMember(1)] 
		public KickedReason Reason;

	}
	/// <summary>
	/// Declares no fields, so the type itself is the whole signal.
	/// </summary>
	[ProtoContract]
	[TypeAlias(19)]
	public class PcLogout : Core.Message.MessageBase 
	{
	}

}
