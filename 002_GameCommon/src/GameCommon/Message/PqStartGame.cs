/*
 * Defines the messages that open and close one game play. PqStartGame names the stage, team and
 * optional co-play partner with item and bonus flags, and PrStartGame returns a friend data string
 * and daily values. PqFinishGame reports the outcome with timing, core health and per-wave times,
 * and GameResultStat carries rewards, bonus ratios and the old levels and exps.
 */
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region 게임 시작

	[ProtoContract]
	[TypeAlias]
	public class PqStartGame : MessageBase
	{
		[ProtoMember(1)]
		public int StageId;

		/// <summary>
		/// A byte, so team ids range from 0 to 255.
		/// </summary>
		[ProtoMember(3)]
		public byte TeamId;

		[ProtoMember(4)]
		public int CoplayUid;

		[ProtoMember(5)]
		public UserItem CoplayFriendItem;

		/// <summary>
		/// Declared among tags 5 to 8 but tagged 9; protobuf-net matches fields by number, not
		/// position, so the number must stay.
		/// </summary>
		[ProtoMember(9)]
		public bool CoplayFriendSecondaryItem;

		[ProtoMember(6)]
		public bool CoplayQuickBonus;

		[ProtoMember(7)]
		public int AttackPower;

		[ProtoMember(8)]
		public CoplayType CoplayType;
	}

	[ProtoContract]
	[TypeAlias]
	public class PrStartGame : MessageBase
	{
		[ProtoMember(1)]
		public string FriendData;

		[ProtoMember(2)]
		public int RewardMaxCount;

		[ProtoMember(3)]
		public int DailyElementIndex;

		[ProtoMember(4)]
		public int DailyElementSubIndex;
	}

	#endregion 게임 시작

	#region 게임 종료

	[ProtoContract]
	[TypeAlias]
	public class PqFinishGame : MessageBase
	{
		[ProtoMember(1)]
		public GameResult Result;

		[ProtoMember(2)]
		public float PlayTime;

		/// <summary>
		/// Tag 14 sits out of order for the same reason; only the number identifies the field on
		/// the wire.
		/// </summary>
		[ProtoMember(14)]
		public float PauseTime;

		[ProtoMember(3)]
		public byte WaveProgress;

		/// <summary>
		/// A float, while CoreMaxHp is an int.
		/// </summary>
		[ProtoMember(4)]
		public float CoreHealth;

		[ProtoMember(5)]
		public int CoreMaxHp;

		[ProtoMember(6)]
		public int TotalCoreHeal;

		[ProtoMember(7)]
		public int TotalCoreDamage;

		[ProtoMember(8)]
		public int AttackPower;

		[ProtoMember(9)]
		public short SkillUseCount;

		[ProtoMember(10)]
		public short ManualMoveCount;

		[ProtoMember(11)]
		public float GameFpsAvg;

		[ProtoMember(12)]
		public float GameFpsMin;

		[ProtoMember(13)]
		public System.Collections.Generic.List<float> WavePlayTimes;
	}

	[ProtoContract]
	public class GameResultStat : MessageBase
	{
		[ProtoMember(1)]
		public int Exp;

		[ProtoMember(2)]
		public float ExpBonusRatio;

		[ProtoMember(3)]
		public int Gold;

		[ProtoMember(4)]
		public float GoldBonusRatio;

		[ProtoMember(5)]
		public int Fame;

		[ProtoMember(6)]
		public float FameBonusRatio;

		/// <summary>
		/// Old levels and old exps travel as two separate lists; nothing in this class ties their
		/// lengths together.
		/// </summary>
		[ProtoMember(7)]
		public System.Collections.Generic.List<short> CharacterOldLevels;

		[ProtoMember(8)]
		public System.Collections.Generic.List<int> CharacterOldExps;

		[ProtoMember(9)]
		public bool RegionClear;

		[ProtoMember(10)]
		public bool RankUp;

		[ProtoMember(11)]
		public bool StageUnlocked;

		[ProtoMember(12)]
		public UserStageGrade StageGrade;

		[ProtoMember(13)]
		public bool NewStageGradeRecorded;

		[ProtoMember(14)]
		public int QuickPlayTicket;

		[ProtoMember(15)]
		public int UserExp;

		[ProtoMember(16)]
		public int UserOldLevel;

		[ProtoMember(17)]
		public int UserOldExp;
	}
	#endregion 게임 종료
}
