/*
 * Holds the game's tunable rule values in one shared instance, Data, and provides the calculations
 * that read them. Load fills Data from serialized data, and Patch later overwrites fields of that
 * same object in place. Team strength starts from a per-character base attack built from level,
 * power level and packed awakening bits. That base goes into AttackPowerItem objects, which leader
 * skills then multiply. CalcTeamAttackDamage adds element, awakening, tank-HP and skill factors,
 * and CalcWinRate and CalcFriendRaidDamage build on it. The other helpers map ranks, VIP levels,
 * scores or stage progress onto the configured tables by clamped index, first threshold match or
 * cumulative scan, and several read the static Data rather than this, so Load must run before any
 * of them.
 */
#pragma warning disable 162
namespace GameCommon.Data
{
	using Core.Utility;
	using GameCommon.Model;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using System;
	
	public class GameRule
	{
		/// <summary>
		/// Shared instance that Load replaces on every call. Patch and the methods that go through
		/// Data read whatever instance is held here, so Load has to run first.
		/// </summary>
		public static GameRule Data;		
		
		public LocaleCode[] AvailableLocales;
		
		#region DEBUG
		public bool EnableEndless;
		public bool EnableHorde;
		public bool EnableFriendRaid;
		public bool EnableTutorial;
		#endregion
		#region CHARACTER
		/// <summary>
		/// Read through GetAttackDamageBaseFactor, which falls back to the CharacterClass.None
		/// entry for any missing class, so that entry has to be present.
		/// </summary>
		public Dictionary<CharacterClass, float> AttackDamageBaseFactors;
		/// <summary>
		/// Read through GetAttackSpeedBaseFactor with the same fallback to the CharacterClass.None
		/// entry.
		/// </summary>
		public Dictionary<CharacterClass, float> AttackSpeedBaseFactors;
		/// <summary>
		/// 캐릭터의 공격력을 구할 때 곱해주는 파워레벨의 인자.
		/// `기본 공격력 + 캐릭터 레벨 * DamageLevelFactor + 강화(파워레벨) * PowerLevelFactor`
		/// </summary>
		public int PowerLevelFactor;
		public float GamePlaySpeedUpRate;
		#endregion // CHARACTER
		
		#region CHARACTER LEVEL
		/// <summary>
		/// Indexed by expTableId - 1. Each inner array holds the exp for one level step, read
		/// singly by GetCharacterLevelExp and summed by GetCharacterLevelAccumExp.
		/// </summary>
		public int[][] CharacterLevelExpTables;
		#endregion // CHARACTER LEVEL
		#region CHARACTER RAISE
		/// <summary>
		/// Indexed by character grade - 1 in GetCharacterRaiseCost, so grade 1 reads element 0.
		/// </summary>
		public int[] CharacterRaiseCosts;
		/// <summary>
		/// Max 레벨이 높아질때마다 증가하는 레벨업 비용의 계수. 교배지 조화 비용 계산에 들어가는 보정치.
		/// = n%
		/// </summary>
		public float CharacterRaiseLevelCost;
		/// <summary>
		/// 강화수치를 1 올리는 데 필요한 골드.
		/// </summary>
		public int CharacterRaisePowerLevelCost;
		/// <summary>
		/// 경험치의 최종 증가량에 영향을 주는 계수.
		/// (재료 캐릭터의 기본 증가량) + (이제까지의 재료 캐릭터들의 상승량의 합) * CharacterRaiseExpFactor
		/// </summary>
		public float CharacterRaiseExpFactor;
		public float CharacterRaiseLuckProbability;
		public float CharacterRaiseLuckBonusFactor;
		/// <summary>
		/// Multiplier used in GetCharacterRaiseGainExp only when the target and the material share
		/// an element other than None; otherwise the factor is 1.0.
		/// </summary>
		public float CharacterRaiseElementBonusFactor;
		/// <summary>
		/// Number of awakening slots packed into one int. It bounds the slot ids that
		/// SetAwakeningId and GetAwakeningId accept, and the slots every awakening scan visits.
		/// </summary>
		public int CharacterAwakeningSlotMaxCount;
		/// <summary>
		/// Indexed by base character grade - 1. Grades above the table length reuse the last entry.
		/// </summary>
		public int[] CharacterAwakeningCosts;
		/// <summary>
		/// Caps how many materials CheckAwakeningMaterials demands: min(base grade, this value),
		/// one per grade starting at 1.
		/// </summary>
		public int AwakeningMaterialMaxGrade;
		/// <summary>
		/// Compared in CheckRaiseStatMax together with the item's MaxLevel.
		/// </summary>
		public short CharacterPowerLevelMax;
		#endregion // CHARACTER RAISE
		#region CHARACTER SELL
		public int[] CharacterSellGoldGradeBases;
		public float CharacterSellGoldLevelFactor;
		#endregion // CHARACTER SELL
		
		#region CHARACTER AUTO FAVORITE
		public int AutoFavoriteCharacterRarity;
		#endregion // CHARACTER AUTO FAVORITE
		
		#region GACHA
		public float RubyGachaRotationProbBias;
		public float RubyGachaNormalFestivalProbBias;
		public float RubyGachaSpecialFestivalProbBias;
		
		public float RubyGachaRotationNoticeProb;
		public float RubyGachaNormalFestivalNoticeProb;
		public float RubyGachaSpecialFestivalNoticeProb;
		
		public float FameGachaNormalFestivalProbBias;
		public float FameGachaNormalFestivalNoticeProb;
		
		/// <summary>
		/// 만렙 강화의 확률.
		/// </summary>
		public float GachaFamePowerBonusProbability;
		public float GachaRubyPowerBonusProbability;
		/// <summary>
		/// 특별가챠(Element-Ruby 가챠)의 순찰방식 캐릭터. 
		/// </summary>
		public int[][] GachaRubyRotationCharacter;
		public int[] GachaFameBaseCharacter;
		
		#endregion // GACHA
		#region VIP
		/// <summary>
		/// Point thresholds in ascending order. CalcVipLevel counts how many of them the total
		/// reaches, so a total below the first entry gives VIP level 0.
		/// </summary>
		public int[] VipLevelPoints;
		public List<Goods[]> VipLevelUpGifts;
		/// <summary>
		/// Pairs of (minimum VIP level, reduction) in ascending level order.
		/// GetCoplayCoolTimeReduceAmount stops at the first level the user has not reached, so
		/// out-of-order entries would be skipped.
		/// </summary>
		public Tuple<int, TimeSpan>[] VipCoplayCoolTimeReduceAmounts;
		#endregion // VIP
		
		#region NEW USER GIFT
		public int[][] CharacterInitials;
		public int GoldInitial;
		public int RubyInitial;
		public short VipLevelInitial;
        public TimeSpan StaminaRefillPeriod;
		public TimeSpan RaidStaminaRefillPeriod;
        public string CommentInitial;
        public int JackpotKeyInitial;
        public int TankInitial;
		#endregion // NEW USER GIFT
		#region TRACKABLE PROPERTY MAXIMUM
        public int GoldMax;
        public int RubyMax;
        public int StaminaMax;
		public int RaidStaminaMax;
        public int FameMax;
        public int MedalMax;
        public int RankMax;
		public short TankLevelMax;
        public int JackpotKeyMax;
		public short SoulStoneMax;
        public int QuickPlayCountMax;
        public int NormalRegionMaxId;
        public int SuperiorRegionMaxId;
        public int HordeStageCount;
		public int TranscendenceMax;
		public int TranscendenceLevelFactor;
		/// <summary>
		/// Indexed first by base character grade - 1, then by the target's current transcendence
		/// count.
		/// </summary>
		public int[][] TranscendencePrice;
		public int[] TranscendenceExp;
		public float[] TranscendenceProbability;
		public int TranscendenceLevelExp;
		/// <summary>
		/// Indexed by base character grade - 1. Its length is the only bound
		/// GetMaxTranscendenceReward checks, for this table and the first-achievement table alike.
		/// </summary>
		public Goods[] MaxTranscendenceAchievedRewards;
		public Goods[] MaxTranscendenceFirstAchievedRewards;
		#endregion
		#region TABLE SIZE LIMIT
        public int StaminaBaseCount;
		public int RaidStaminaBaseCount;
        /// <summary>
        /// Indexed by rank - 1, clamped into the table, so ranks past the end reuse the last count.
        /// </summary>
        public int[] TeamBaseCounts;
        public int EndlessTeamBaseCount;
        /// <summary>
        /// Indexed like TeamBaseCounts: rank - 1, clamped into the table.
        /// </summary>
        public int[] InventoryBaseSizes;
        /// <summary>
        /// Indexed directly by VIP level (not level - 1), clamped into the table;
        /// GroupPostBoxBaseSizes, InventoryExtraSizeMaxes and DailyIncreaseQuickPlayTicketCounts
        /// work the same way.
        /// </summary>
        public int[] GroupBaseSizes;
        public int[] GroupPostBoxBaseSizes;
        public TimeSpan GroupPostBoxBaseTime;
		public short[] InventoryExtraSizeMaxes;
		#endregion // TABLE SIZE LIMIT
		#region FRIEND
		public short IncomingFriendRequestMax;
		public float CoplayQuickBonusRate;
        public int GameFriendRecommendedMax;
        public TimeSpan FriendDeletionHistoryExpirationTime;
        public int GroupDeleteMaxCountInDay;
        public int GroupConfirmMaxCountInDay;
		public TimeSpan FriendRequestExpirationTime;
		public int FriendAlternativeMainItemCharacterId;
		public int FriendCoplayFameReward;
		public int GroupFriendCoplayFameReward;
		/// <summary>
		/// Pairs of (maximum rank difference, cool time), scanned in order by
		/// GetFriendCoplayCoolTime. The last entry also covers any larger difference.
		/// </summary>
		public Tuple<int, TimeSpan>[] FriendCoplayCoolTimes;
		#endregion // FRIEND
		#region FRIEND REWARD
		/// <summary>
		/// Addressed by FriendRewardInfo.SenderBonusIndex - 1. An index of 0 means a
		/// default-constructed bonus instead of an entry.
		/// </summary>
		public FriendRewardSenderBonusInfo[] FriendRewardSenderBonus;
		/// <summary>
		/// GetFriendRewardInfoByRank takes the first entry whose sender and friend rank maxima both
		/// cover the given ranks, so entry order decides which bracket wins.
		/// </summary>
		public FriendRewardInfo[] FriendRewardByRank;
		/// <summary>
		/// Its length is the number of low bits of a desired-reward setting that are examined. Bit
		/// j selects row j.
		/// </summary>
		public Goods[][] FriendRewardTable;
        /// <summary>
        /// Bit mask returned by SaturateFriendRewardSetting in place of any setting with fewer than
        /// DesiredFriendRewardMinCount bits set.
        /// </summary>
        public int DesiredFriendRewardDefaultSetting;
		public short DesiredFriendRewardMinCount;
		public short SelectFriendRewardCount;
		public short SpecialFriendRewardSendMaxCount;
        public TimeSpan RewardExpirationTime;
        public int FriendRewardMaxCount;
		#endregion // FRIEND REWARD
		#region ADVENTURER
        public int AdventurerRequiredRank;
        public int AdventurerRecommendIndexMax;
        public int AdventurerRecommendCount;
		#endregion // ADVENTURER
		#region RUBY MAKER
        public int RubyMakerCount;
        public int RubyMakerMaxCount;
        public TimeSpan RubyMakerInterval;
		#endregion // RUBY MAKER
		#region GROW PACKAGE
		public int GrowPackageLevelLimit;
		public Goods GrowPackageBuyReward;
		public Goods[] GrowPackageRewards;
		public int[] GrowPackageRewardRequireLevels;
		#endregion // GROW PACKAGE
		#region TUTORIAL
		public int TutorialGachaRuby;
		public int[][] TutorialStage1Rewards;
		public int[][] TutorialGachaCharacterIds;
		public int TutorialSoulStoneReward;
		#endregion // TUTORIAL
		#region WEEKLY MEDAL CHARACTER RECOMMENDATION
		public int WeeklyMedalCharacterCount;
		#endregion // WEEKLY MEDAL CHARACTER RECOMMENDATION
		#region UNLOCK
		public int AutoPlayRequiredStageId;
		public int EvolveRequiredStageId;
		public int TeamRemoveRequiredStageId;
        public int MissionRequiredStageId;
        public int SellRequiredStageId;
		public int RaiseRequiredStageId;
		public int TranscendRequiredStageId;
		public int AwakenRequiredStageId;
		public int TankRaiseRequiredStageId;
		public int TankManageRequiredStageId;
		public int HordeRequiredStageId;
		public int SpecialStageRequiredStageId;
		public int GuerrillaRequiredStageId;
		public int FriendRaidRequiredStageId;
		public int EndlessRequiredStageId;

		public int PlazaButtonRequiredStageId; 
		public int CommunityButtonRequiredStageId;
		public int HallOfFameButtonRequiredStageId;
		
		#endregion // UNLOCK
		#region STAGE REWARD
		public Goods NormalStageFirstTopGradeReward;
		#endregion // STAGE REWARD
		#region HORDE
		public int HordeStageSlotCount;
        public short HordeMaxWave;
		public int HordeWaveBaseScore;
		public int HordeWaveMaxClearTime;
        public float HordeTotalScoreFactor;
		public float HordeWaveScoreFactor;
		public Goods[] HordeRankRewards;
		/// <summary>
		/// Fractions of rank / total in ascending order, parallel to HordeRankRewards. The first
		/// fraction the player's share stays within picks the reward.
		/// </summary>
		public float[] HordeRankRewardsGradePercent;
		public Goods[] HordeTopRankRewards;
		/// <summary>
		/// Absolute rank limits in ascending order, parallel to HordeTopRankRewards. They are
		/// checked before the percentage brackets.
		/// </summary>
		public int[] HordeTopRankRewardsGrade;
        public Goods[][] HordeWeeklyTopRankRewardTable;
		/// <summary>
		/// Rank limits scanned in order by GetHordeWeeklyTopRankingReward. The matched index also
		/// chooses the first row of HordeWeeklyTopRankRewardTable to hand out.
		/// </summary>
		public int[] HordeWeeklyTopRankRewardsGrade;
        public Goods[][] HordeWeeklyRankRewardTable;
		/// <summary>
		/// Score thresholds scanned in order by GetHordeWeeklyRankingReward. The method tests the
		/// last entry as the minimum, so the thresholds are expected to run from highest to lowest.
		/// </summary>
		public int[] HordeWeeklyRankRewardsScore;
		public short HordeRankShowCount;
		#endregion // HORDE

        #region EVENT REGION
        public byte EventRegionRequiredRankToShow;
        public short EventRegionRankShowCount;
        public TimeSpan EventRegionRewardRestictionPeriod;
        public short EventRegionMaxWave;
        public int EventRegionWaveBaseScore;
        public int EventRegionWaveMaxClearTime;
        public float EventRegionTotalScoreFactor;
        public float EventRegionWaveScoreFactor;

        public int[] EventRegionMaxScoreRewardScores;
        public Goods[] EventRegionMaxScoreRewards;
        #endregion // EVENT REGION

		#region SUPERIOR REGION
		public byte SuperiorRegionRequiredRank;
		/// <summary>
		/// Rows for Wood, Fire and Earth in that order. Each row lists the days the region opens,
		/// as DayOfWeek integers (Sunday = 0).
		/// </summary>
		public int[][] GoddessRegionElementTable;
		#endregion // SUPERIOR REGION

		#region SOCIAL INFO 
		public int UserNameMinLength;
        public int UserNameMaxLength;
		public int GuildNameMinLength;
		public int GuildNameMaxLength;
		#endregion // SOCIAL INFO 

		#region CHAT
		public long ChatChannelMaxCount;
		public int ChatMaxUserCountPerChannel;
		public int ChatShowCharacterRarityMinimum;
		public int ChatMessageMaxLength;
		public int PrivateChatChannelNameMaxLength;
		public int PrivateChatChannelMax;
		public int PrivateChatRequestMaxCount;
		public int PrivateChatMaxUserCountPerChannel;
		#endregion // CHAT
		
		#region TANK & BOSS DAMAGE
		/// <summary>
		/// Starting core HP in GetCoreHp and GetCoreHpWithoutMutiplierBonus, before the user level
		/// bonus and the multipliers.
		/// </summary>
		public int BaseTankHp;
		/// <summary>
		/// Damage multiplier in CalcTeamAttackDamage, applied when a character's controlling
		/// element equals the stage's element.
		/// </summary>
		public float ElementAdvantageDamage;
		/// <summary>
		/// In CalcWinRate the power ratio is multiplied by this factor and then
		/// WinRateStandardFactor is subtracted. For example, ratio 1.2, deviation 1.0 and standard
		/// 0.2 give 1.0 before the curves.
		/// </summary>
		public float WinRateDeviationFactor;
		public float WinRateStandardFactor;
		#endregion // TANK & BOSS DAMAGE
		#region QUICKPLAY
		public int QuickPlayRequiredGrade;
        public float QuickPlayTicketDropRateInStage;
        public int[] DailyIncreaseQuickPlayTicketCounts;
        public float[] QuickPlayWinRateCategory;
		#endregion // QUICKPLAY

        public int DailyJackpotKeyCount;

        public TimeSpan RepurchaseDiscountDuration;

        public int DaysRequiredToReregister;

		#region FRIEND RAID
		public short FriendRaidStaminaCost;
		public short FriendRaidContributionRewardUserCount;
		public float QuickPlayFriendRaidRequireHpPercent;
		/// <summary>
		/// Integer multiplier that CalcFriendRaidDamage applies to one team damage result.
		/// </summary>
		public int QuickPlayFriendRaidAttackTimeFactor;
		/// <summary>
		/// Fraction of the boss max HP that caps one quick-play friend raid hit in
		/// GetFriendRaidAttackDamage.
		/// </summary>
		public float QuickPlayFriendRaidAttackMaxPercent;
		#endregion // FRIEND RAID
		#region RAID BOX
        public int BoxSpawnMaxCount;
		#endregion // RAID BOX
		#region MIGRATION
		public Goods MigrationReward;
		#endregion // MIGRATION
		#region ENDLESS
		public int[] EndlessPartyPowerUpCounts;
		public float[] EndlessPartyPowerUpIncreaseAmounts;
		public float SkipWaveDropCoolTime;
        public Goods[] EndlessDailyRewards;
        /// <summary>
        /// Distance thresholds in ascending order, parallel to EndlessDailyRewards. Every threshold
        /// reached grants its reward.
        /// </summary>
        public int[] EndlessDailyRewardsAccumDistances;
		/// <summary>
		/// Indexed as [leagueId - 1][reward tier], where the tier comes from
		/// EndlessTopRankRewardGrades.
		/// </summary>
		public Goods[][][] EndlessLeagueRewardTable;
		/// <summary>
		/// Rank limits in ascending order. The first limit the rank fits under chooses the reward
		/// tier.
		/// </summary>
		public int[] EndlessTopRankRewardGrades;
		public float[] EndlessLeagueBoundary;
		public int[] EndlessMaxDistanceRewardDistances;
		public Goods[] EndlessMaxDistanceRewards;
        public int EndlessMaxUserCountInGroup;
        public int[] EndlessLeagueBoundaryByRank;
		public float[] EndlessGuildLeagueProportion;
		public int EndlessMaxGuildCountInGroup;
        public int EndlessGuildHighRankerScoreMultiplier;
        public int EndlessGuildHighRankerThreshold;
        public int[] EndlessGuildRewardGrades;
        public int[][] EndlessGuildReputationRewards;
        #endregion // ENDLESS
        #region GUILD
        public int CreateGuildGoldCost;
        /// <summary>
        /// Indexed by guild level - 1, clamped into the table, so levels 0 and 1 both read the
        /// first entry.
        /// </summary>
        public int[] GuildMemberCounts;
		public TimeSpan GuildJoinRequestExpirationTime;
        public TimeSpan GuildJoinCoolTimeAfterLeave;
        public int GuildJoinRequestMaxCount;
        public short GuildEffectRequiredLevelRewardsForFreeContribution;
        public short GuildEffectRequiredLevelDoubleRewardsForFreeContribution;
        public short GuildEffectRequiredLevelCoplayCoolTimeReduce;
        public short GuildEffectRequiredLevelRaiseLuckProbability;
        public short GuildEffectRequiredLevelMinimumAwakening;
        public float GuildEffectRaiseLuckProbability;
        public TimeSpan GuildEffectCoplayCoolTimeReduce;
		public int GuildEffectMinimumAwakening;
        public int[] GuildLevelUpRequiredReputation;
        public short[] GuildMaxCoplayCount;
        public int GuildRecommendedPoolMax;
        public int GuildRecommendedMax;

        public class GuildContributionProduct
        {
            public Goods Goods;
            public int Reputation;
            public Goods[][] Rewards;
        }
        public GuildContributionProduct[] GuildContributionProducts;
        public short GuildFreeContrbutionCountMax;
		public int GuildContributionHighRankerThreshold;
		#endregion // GUILD
		#region PROFILE
		public string SpecialCharacters;
		#endregion // PROFILE
		#region PULL TO RETENTION
		/// <summary>
		/// Only elements [0] and [1] are read. Hours from [0] up to but not including [1] count as
		/// daytime; every other hour is night for IsNightPushTime.
		/// </summary>
		public int[] PushToleranceHours;
		#endregion // PULL TO RETENTION
		#region COMEBACK
		public Goods GameCenterFirstSignInBonus;
		public Goods GooglePlusFirstSignInBonus;
        public Goods FacebookFirstSignInBonus;
        #endregion // COMEBACK
        #region COMMENT
        public int AccountNumberFactor;
        #endregion // COMMENT

		#region UPDATE CELEBRATION
		public bool NudgeSpecialPurchaseTrackerTest;
		public int GachaElementPeriodDays;
		public int GachaClassPeriodDays;
        #endregion // UPDATE CELEBRATION

		#region RAISE TUTORIAL
		public int[][] RaiseTutorialMaterialIds;
		#endregion // RAISE TUTORIAL
		#region CHARACTER WEB BOARD
		public bool EnableCharacterWebBoard;
		#endregion // CHARACTER WEB BOARD
        #region GAME CONTINUE
        public int GameContinueCountMax;
		#endregion // GAME CONTINUE
		#region REGION DISCOUNT
		public int RegionDiscountCountMax;
		public float RegionDiscountRate;
		#endregion
		#region HALL OF FAME
		public int HordeDailyHallOfFameDays;
		public int HordeDailyHallOfFameRankerCount;
		public int HordeWeeklyHallOfFameWeeks;
		public int HordeWeeklyHallOfFameRankerCount;
		public int GuildHallOfFameCount;
		public int EventHallOfFameEventCount;
		public int EventHallOfFameRankerCount;
		#endregion


		/// <summary>
		/// Deserializes a new GameRule into Data. When additional is supplied, it hands that data
		/// and the freshly created instance to JsonHelper.PopulateObjectFromData, so the second
		/// step works on the new object and not on any earlier Data.
		/// </summary>
		public static void Load(object data, object additional = null)
		{
			Data = JsonHelper.DeserializeObjectFromData<GameRule>(data);
			if (additional != null)
				JsonHelper.PopulateObjectFromData(additional, Data);
		}
		
		/// <summary>
		/// Json.NET's Populate writes onto the existing Data object. Only members present in json
		/// change and everything else keeps its loaded value, which is why Load must have run
		/// first.
		/// </summary>
		public static void Patch(Newtonsoft.Json.Linq.JObject json)
		{
			var serializer = JsonSerializer.Create(JsonHelper.DeserializerSettings);
			using (var reader = new Newtonsoft.Json.Linq.JTokenReader(json))
			{
				serializer.Populate(reader, Data);
			}
		}

		#region CHARACTER LEVEL
		
		/// <summary>
		/// Team ids above this value are endless teams. An endless team index is stored as index +
		/// 10, so endless team 1 is id 11.
		/// </summary>
		const byte EndlessTeamBaseIndex = 10;
		
		#endregion // CHARACTER LEVEL
		#region CHARACTER AWAKENING

		/// <summary>
		/// Each awakening slot holds a 5-bit value. Slot n occupies bits (n-1)*5 through (n-1)*5+4
		/// of the awakening int.
		/// </summary>
		private const byte AwakeningBitCount = 5;
		/// <summary>
		/// (1 &lt;&lt; 5) - 1 = 31, the mask for one slot's 5 bits.
		/// </summary>
		private const byte AwakeningBitMask = (byte)((1 << AwakeningBitCount) - 1);
		#endregion // CHARACTER AWAKENING
		/// <summary>
		/// An item without a Character contributes 0. Otherwise the item's level, power level and
		/// awakening bits go to the overload that does the arithmetic.
		/// </summary>
		public int GetBaseAttackPower(UserItem userItem)
		{
			var character = userItem.Character;

			if(character == null)
				return 0;
			return GetBaseAttackPower(character, (int)userItem.Level, (int)userItem.PowerLevel, userItem.AwakeningData);
		}

		/// <summary>
		/// Sums four parts, truncating the float ones: DamageBase, DamageLevelFactor * (level - 1),
		/// powerLevel * PowerLevelFactor, and the summed AttackPowerUp awakening values. Example:
		/// DamageBase 100, factor 2.5, level 5, power level 3, PowerLevelFactor 10, no awakening
		/// gives 100 + 10 + 30 + 0 = 140.
		/// </summary>
		public int GetBaseAttackPower(Character character, int level, int powerLevel, int awakeningData)
		{
			return character.DamageBase
				+ (int)(character.DamageLevelFactor * (level - 1))
				+ powerLevel * PowerLevelFactor
				+ (int)GetAwakeningValue(awakeningData, AwakeningSkillType.AttackPowerUp);
		}

		/// <summary>
		/// Collects leader skills from positions 0 and 4, builds one AttackPowerItem per position
		/// with those skills applied, and sums the results.
		/// </summary>
		public int GetTeamAttackPower(UserItem[] userItems)
		{
			var leaderSkillItems = GetLeaderSkillItems(userItems);
			return GetTeamAttackPower(leaderSkillItems, userItems);
		}

		public int GetTeamAttackPower(LeaderSkillItem[] leaderSkillItems, UserItem[] userItems)
		{
			var attackPowerItems = GetAttackPowerItems(leaderSkillItems, userItems);
			return GetTeamAttackPower(attackPowerItems);
		}
		
		/// <summary>
		/// Empty positions hold null items and are skipped. Each remaining item adds its rounded,
		/// leader-skill-multiplied AttackPower.
		/// </summary>
		public int GetTeamAttackPower(AttackPowerItem[] attackPowerItems)
		{
			return attackPowerItems.Where(item => item != null).Sum(item => item.AttackPower);
		}
		
		public static void ApplyLeaderSkillBonus(
			LeaderSkillItem[] leaderSkillItems,
			UserItem[] userItems,
			AttackPowerItem[] attackPowerItems)
		{
			// Null items become null characters at the same index, so character positions stay
			// aligned with attackPowerItems.
			Character[] characters = userItems.Select(i => i == null ? null : i.Character).ToArray();
			ApplyLeaderSkillBonus(leaderSkillItems, characters, attackPowerItems);
		}
		
		/// <summary>
		/// Skill i writes only into bonus slot i of each item. Every AttackPowerItem must therefore
		/// have been created with at least leaderSkillItems.Length slots.
		/// </summary>
		public static void ApplyLeaderSkillBonus(
			LeaderSkillItem[] leaderSkillItems,
			Character[] characters,
			AttackPowerItem[] attackPowerItems)
		{
			for (int i = 0; i < leaderSkillItems.Length; ++i)
			{
				ApplyLeaderSkillBonus(leaderSkillItems[i], characters, attackPowerItems, i);
			}
		}
		
		public static void ApplyLeaderSkillBonus(
			LeaderSkillItem leaderSkillItem,
			Character[] characters, 
			AttackPowerItem[] attackPowerItems,
			int index)
		{
			// A null skill leaves its bonus slot at 1.0 for every item.
			if (leaderSkillItem == null)
				return;

			LeaderSkill leaderSkill = leaderSkillItem.LeaderSkill;
			// AreTargets returns one flag per position. The loop below reads it at the same
			// indices as characters and attackPowerItems.
			bool[] targets = leaderSkill.AreTargets(characters);

			for (int i = 0; i < attackPowerItems.Length; ++i)
			{
				// Checking the character first also skips the null AttackPowerItem that
				// GetAttackPowerItems leaves at empty positions.
				if (characters[i] != null && targets[i])
				{
					attackPowerItems [i].ApplyLeaderSkill(leaderSkillItem, index);
				}
			}
		}
		
		/// <summary>
		/// Builds one item per position, leaving null where the position or its Character is
		/// missing. Each item gets one bonus slot per leader skill so index-based application lines
		/// up. With null leaderSkillItems the items have no slots and AttackPower equals the base.
		/// </summary>
		public AttackPowerItem[] GetAttackPowerItems(LeaderSkillItem[] leaderSkillItems, UserItem[] userItems)
		{
			var items = new AttackPowerItem[userItems.Length];

			for (int i = 0; i < items.Length; ++i)
			{
				if (userItems[i] == null
					|| userItems[i].Character == null)
					items[i] = null;
				else
					items[i] = new AttackPowerItem(
						GetBaseAttackPower(userItems[i]),
						leaderSkillItems != null ? leaderSkillItems.Length : 0);
			}

			if (leaderSkillItems != null)
				ApplyLeaderSkillBonus(leaderSkillItems, userItems, items);
			return items;
		}

		/// <summary>
		/// Same construction from parallel arrays. levels, powerLevels and awakeningDataList are
		/// read at the same index as characters, so they must be at least as long.
		/// </summary>
		public AttackPowerItem[] GetAttackPowerItems(LeaderSkillItem[] leaderSkillItems, Character[] characters, int[] levels, int[] powerLevels, int[] awakeningDataList)
		{
			var items = new AttackPowerItem[characters.Length];

			for (int i = 0; i < items.Length; ++i)
			{
				if (characters[i] == null)
				{
					items[i] = null;
				}
				else
				{
					var baseAttackPower = this.GetBaseAttackPower(
					characters[i],
					levels[i], powerLevels[i],
					awakeningDataList[i]);
					items [i] = new AttackPowerItem(baseAttackPower,
						leaderSkillItems != null ? leaderSkillItems.Length : 0);
				}
			}

			if (leaderSkillItems != null)
				ApplyLeaderSkillBonus(leaderSkillItems, characters, items);
			return items;
		}

		/// <summary>
		/// Unlike GetAttackPowerItems this never returns null. An empty position becomes an item
		/// with base 0 that still has leaderSkillCount slots.
		/// </summary>
		public AttackPowerItem CreateAttackPowerItem(UserItem userItem, int leaderSkillCount)
		{
			return (userItem == null || userItem.Character == null)
				? new AttackPowerItem(0, leaderSkillCount)
				: new AttackPowerItem(GetBaseAttackPower(userItem), leaderSkillCount);
		}

		/// <summary>
		/// Base attack plus one multiplier per leader skill. The multipliers stay separate until
		/// AttackPower combines them.
		/// </summary>
		public class AttackPowerItem
		{
			public int BaseAttackPower;
			public float[] LeaderSkillBonuses;

			/// <summary>
			/// Multiplies the base by every bonus slot and rounds with Math.Round's default to-even
			/// rule. Example: base 200 with bonuses 1.2 and 1.1 gives 264.
			/// </summary>
			public int AttackPower
			{
				get
				{
					float attackPower = BaseAttackPower;
					for (int i = 0; i < LeaderSkillBonuses.Length; ++i)
						attackPower *= LeaderSkillBonuses[i];
					return (int)Math.Round(attackPower);
				}
			}

			public AttackPowerItem(int baseAttackPower, int leaderSkillCount)
			{
				BaseAttackPower = baseAttackPower;
				// Slots start at 1.0 so a skill that never targets this item leaves the product
				// unchanged.
				LeaderSkillBonuses = new float[leaderSkillCount];
				for (int i = 0; i < leaderSkillCount; ++i)
					LeaderSkillBonuses[i] = 1.0f;
			}

			/// <summary>
			/// Restores the new base and neutral multipliers but keeps the existing slot count.
			/// </summary>
			public void Reset(int baseAttackPower = 0)
			{
				BaseAttackPower = baseAttackPower;
				for (int i = 0; i < LeaderSkillBonuses.Length; ++i)
					LeaderSkillBonuses[i] = 1.0f;
			}

			public void ApplyLeaderSkill(LeaderSkillItem leaderSkillItem, int index)
			{
				// Multiplies instead of replacing, so applying the same skill twice to one slot
				// compounds. A factor of 0.2 applied twice gives 1.44, not 1.4.
				LeaderSkillBonuses[index] *= 1.0f + leaderSkillItem.AttackBonusFactor;
			}
		}
		
		#region CHARACTER RAISE
		/// <summary>
		/// Recomputed from the full character table on each access, keeping classes 1 through 6
		/// inclusive. JsonIgnore keeps it out of the Json.NET serialization that Load and Patch
		/// use.
		/// </summary>
		[JsonIgnore]
		public Character[] RewardCharacters
		{
			get
			{
				Character[] characters = Character.Table.Values.Where(c => (int)c.Class >= 1 && (int)c.Class <= 6).ToArray();
				return characters;
			}
		}
		
		public int PickCharacterCharacterId(int grade, System.Random random)
		{
			var characters = RewardCharacters.Where(c => c.Grade == grade).ToArray();
			// Random.Next() is never negative, so the modulo stays within 0..Length-1 whenever at
			// least one character has the grade.
			int index = random.Next() % characters.Length;
			return characters[index].Id;
		}
		
		public int GetCharacterRaiseCost(Character targetDesc, int targetLevel)
		{
			// Grade cost scaled by CharacterRaiseLevelCost per level above 1, then truncated.
			// Example: base 1000, rate 0.05, target level 11 gives 1000 * 1.5 = 1500.
			return (int)(CharacterRaiseCosts[targetDesc.Grade - 1]
				* (1.0f + CharacterRaiseLevelCost * (targetLevel - 1)));
		}

		public int GetCharacterRaiseGainExp(Character characterDescriptor, Character materialDescriptor, int materialAccumExp)
		{
			// Two characters with element None never count as a match.
			var isElementMatched = characterDescriptor.Element != CharacterElement.None
				&& characterDescriptor.Element == materialDescriptor.Element;
			// Example: RaiseBaseExp 100, accumulated exp 50, CharacterRaiseExpFactor 0.5, element
			// bonus 1.5 gives (100 + 25) * 1.5 = 187.5, truncated to 187.
			int gainedExp = (int)((materialDescriptor.RaiseBaseExp + materialAccumExp * CharacterRaiseExpFactor)
			                      * (isElementMatched ? CharacterRaiseElementBonusFactor : 1.0f));
			return gainedExp;
		}
		
		#endregion // CHARACTER RAISE
		#region CHARACTER RAISE LEVEL UP INFO
		public float GetAttackDamageBaseFactor(CharacterClass c)
		{
			float factor;
			// Dictionary indexing throws KeyNotFoundException if the None fallback key is also
			// missing.
			return AttackDamageBaseFactors.TryGetValue(c, out factor)
				? factor
				: AttackDamageBaseFactors[CharacterClass.None];
		}

		public float GetAttackSpeedBaseFactor(CharacterClass c)
		{
			float factor;
			return AttackSpeedBaseFactors.TryGetValue(c, out factor)
				? factor
				: AttackSpeedBaseFactors[CharacterClass.None];
		}
		#endregion // CHARACTER RAISE LEVEL UP INFO

		#region CHARACTER LEVEL
		public int GetCharacterLevelExp(int expTableId, int level)
		{
			// Table ids are 1-based. Ids of 0 or less, or past the table count, give 0.
			if(expTableId <= 0
				|| expTableId > CharacterLevelExpTables.Length)
				return 0;
			
			var expTable = CharacterLevelExpTables[expTableId - 1];
			// Level n reads element n-1. Levels of 0 or less, and levels equal to or above the
			// table length, give 0.
			if(level <= 0
				|| level >= expTable.Length)
				return 0;
			
			return expTable[level - 1];
		}

		public int GetCharacterLevelAccumExp(int expTableId, int level)
		{
			if (expTableId <= 0
				|| expTableId > CharacterLevelExpTables.Length)
				return 0;
			
			var expTable = CharacterLevelExpTables[expTableId - 1];
			var sum = 0;
			// Sums the first level-1 entries. Example: table {10, 20, 30} and level 3 give 30, and
			// level 1 or less gives 0 because the loop does not run.
			for(int i = 0; i < level - 1; ++i)
				sum += expTable[i];

			return sum;
		}
		#endregion // CHARACTER LEVEL
		
		#region CHARACTER TRANSCENDENCE
		/// <summary>
		/// 재료카드 초월가격 = 초월 가격 + 강화수치 * CharacterRaisePowerLevelCost(징표강화1당 가격)
		/// </summary>
		/// <returns>골드 가격.</returns>
		public int GetTranscendencePrice(UserItem target)
		{
			// Reads the price row for the base character's grade at the target's current
			// transcendence count. The power-level part from the summary is added only by the
			// two-argument overload.
			return TranscendencePrice[target.Character.BaseCharacter.Grade - 1][target.Transcendence];
		}
		
		public int GetTranscendencePrice(UserItem target, UserItem material)
		{
			// Example: base price 5000, material power level 3 and CharacterRaisePowerLevelCost
			// 100 give 5300.
			return GetTranscendencePrice(target) + material.PowerLevel * CharacterRaisePowerLevelCost;
		}

		public Goods GetMaxTranscendenceReward(int baseCharacterGrade, bool isFirst)
		{
			int gradeIdx = baseCharacterGrade - 1;
			// Grades outside 1..table length give Goods.Empty. isFirst switches to the
			// first-achievement table at the same index.
			if(gradeIdx < 0 || gradeIdx >= MaxTranscendenceAchievedRewards.Length)
				return Goods.Empty;
			else if(isFirst)
				return MaxTranscendenceFirstAchievedRewards[gradeIdx];
			else
				return MaxTranscendenceAchievedRewards[gradeIdx];
		}

        public bool AreSameBaseCharacters(int xCharacterId, int yCharacterId)
        {
            // Two ids count as the same character when EidHelper maps them to the same base
            // character id.
            return EidHelper.GetBaseCharacterId(xCharacterId) == EidHelper.GetBaseCharacterId(yCharacterId);
        }
		
		
		public bool CanBeTranscendenceSuperSuccess(UserItem target, UserItem material)
		{
			// A missing target or material never qualifies.
			if(target == null || material == null)
				return false;
			
			// 같은 종류의 카드이거나 재료카드가 초월전용(Role_Transcend)
			return AreSameBaseCharacters(target.CharacterId, material.CharacterId)
				|| material.Character.Class == CharacterClass.Transcend;
		}
		
		/// <summary>
		/// A material qualifies when it gives super success or shares the target's active skill,
		/// and only while its own transcendence is still below Data.TranscendenceMax.
		/// </summary>
		public bool CanBeTranscendenceMaterial(UserItem target, UserItem material)
		{
            // 스킬이 같은 카드의 재료로만 사용 가능
            return (CanBeTranscendenceSuperSuccess(target, material)
                || target.Character.ActiveSkillId == material.Character.ActiveSkillId)
				&& material.Transcendence < Data.TranscendenceMax;
		}
		#endregion // CHARACTER TRANSCENDENCE
		
		#region TEAM
		public bool IsNormalTeam(byte teamId)
		{
			// Ids 10 and below are normal teams; see EndlessTeamBaseIndex.
			return teamId <= EndlessTeamBaseIndex;
		}
		
		public bool IsEndlessTeam(byte teamId)
		{
			return teamId > EndlessTeamBaseIndex;
		}
		
		public byte GetTeamNumber(byte teamId)
		{
			// Strips the endless offset. Example: 13 % 10 = 3.
			return (byte)(teamId % EndlessTeamBaseIndex);
		}
		
		/// <summary>
		/// Normal teams use the index unchanged and endless teams add 10, so endless index 2
		/// becomes 12. Any other team type gives 0.
		/// </summary>
		public byte GetTeamId(UserTeamType teamType, byte teamIndex)
		{
			switch (teamType)
			{
			case UserTeamType.Normal:
				return teamIndex;
			case UserTeamType.Endless:
				return (byte)(teamIndex + EndlessTeamBaseIndex);
			}
			
			return 0;
		}
		
		public byte GetFirstTeamId(UserTeamType teamType)
		{
			// Team indices start at 1 for both team types.
			return GetTeamId(teamType, 1);
		}
		
		/// <summary>
		/// The last index is the team count for the user's rank. Both branches pass the same index,
		/// and GetTeamId alone applies the endless offset.
		/// </summary>
		public byte GetLastTeamId(UserTeamType teamType, int rank)
		{
			switch (teamType)
			{
			case UserTeamType.Normal:
				return GetTeamId(teamType, (byte)GetTeamBaseCount(rank));
			case UserTeamType.Endless:
				return GetTeamId(teamType, (byte)GetTeamBaseCount(rank));
			}
			
			return 0;
		}
		
		public int GetTeamBaseCount(int rank)
		{
			// Clamps rank - 1 into the table. Example: table {2, 3, 4} and rank 5 give index 2 and
			// count 4; rank 0 or below reads the first entry.
			return TeamBaseCounts[Core.Utility.MathExtensions.Clamp(rank - 1, 0, TeamBaseCounts.Length - 1)];
		}
		#endregion // TEAM
		
        #region FRIEND
		public int GetInventoryBaseSize(int rank)
		{
			return InventoryBaseSizes[Core.Utility.MathExtensions.Clamp(rank - 1, 0, InventoryBaseSizes.Length - 1)];
		}

		public int GetGroupBaseSize(int vipLevel)
		{
			// VIP level is used directly as the index and clamped into 0..Length-1, so VIP 0 reads
			// the first entry and high levels reuse the last.
			int index = Math.Min(Math.Max(0, vipLevel), GroupBaseSizes.Length - 1);
			return GroupBaseSizes[index];
		}

		public int GetGroupPostBoxBaseSize(int vipLevel)
		{
			int index = Math.Min(Math.Max(0, vipLevel), GroupPostBoxBaseSizes.Length - 1);
			return GroupPostBoxBaseSizes[index];
		}

		public short GetInventoryExtraSizeMax(int vipLevel)
		{
			int index = Math.Min(Math.Max(0, vipLevel), InventoryExtraSizeMaxes.Length - 1);
			return InventoryExtraSizeMaxes[index];
		}
		#endregion // TABLE SIZE LIMIT
		
		public int GetDailyIncreaseQuickPlayTicketCount(int vipLevel)
		{
			int index = Math.Min(Math.Max(0, vipLevel), DailyIncreaseQuickPlayTicketCounts.Length - 1);
			return DailyIncreaseQuickPlayTicketCounts[index];
		}

		#region FRIEND COPLAY
		public TimeSpan GetFriendCoplayCoolTime(int rankDelta)
		{
			// Returns the first entry whose limit covers rankDelta. Example: entries (5, 1h) and
			// (10, 2h) give 2h for a delta of 7, and 2h again for 12 through the fallback below.
			foreach(var kv in FriendCoplayCoolTimes)
				if(kv.Item1 >= rankDelta)
					return kv.Item2;
			return FriendCoplayCoolTimes[FriendCoplayCoolTimes.Length - 1].Item2;
		}
		#endregion FRIEND COPLAY
		
		#region FRIEND REWARD
		FriendRewardInfo GetFriendRewardInfoByRank(int myRank, int friendRank)
		{
			// FirstOrDefault gives null when no entry covers both ranks.
			var info = FriendRewardByRank.FirstOrDefault(i => myRank <= i.SenderRankMax && friendRank <= i.FriendRankMax);
			return info;
		}
		
		public List<int> GetFriendRewardBagIds(int myRank, int friendRank)
		{
			FriendRewardInfo info = GetFriendRewardInfoByRank(myRank, friendRank);
			// A missing bag id list becomes an empty list.
			return info.RewardBagIds ?? new List<int>();
		}
		
		public FriendRewardSenderBonusInfo GetFriendRewardSenderBonus(int myRank, int friendRank)
		{
			// SenderBonusIndex is 1-based; 0 selects a new default bonus.
			int senderBonusIndex = GetFriendRewardInfoByRank(myRank, friendRank).SenderBonusIndex;
			if (senderBonusIndex == 0)
				return new FriendRewardSenderBonusInfo();
			return FriendRewardSenderBonus[senderBonusIndex - 1];
		}
		
		public short GetDesiredFriendRewardCount(int setting)
		{
			short count = 0;
			for(int j = 0; j < FriendRewardTable.Length; ++j)
			{
				// Shift binds tighter than &, so this tests bit j. Example: table length 4 and
				// setting 0b1011 give 3.
				if((1 << j & setting) != 0)
					++count;
			}
			return count;
		}
		
		public int SaturateFriendRewardSetting(int setting)
		{
			// Settings with too few desired rewards fall back to the default mask, which is
			// returned without being counted itself.
			if(GetDesiredFriendRewardCount(setting) < DesiredFriendRewardMinCount)
				return DesiredFriendRewardDefaultSetting;
			return setting;
		}
        
		public List<int> GetDesiredFriendRewardIndices(int setting)
		{
			var indices = new List<int>();
			
			// Saturating first means the indices always come from a setting that meets the minimum
			// or from the default. Example: setting 0b0101 with a minimum of 2 gives [0, 2].
			setting = SaturateFriendRewardSetting(setting);
			for(int j = 0; j < Data.FriendRewardTable.Length; ++j)
			{
				if((setting & 1 << j) != 0)
					indices.Add(j);
			}
			
			return indices;
		}
		#endregion // FRIEND REWARD
		
		#region FUNCTION UNLOCK
		public bool CheckRaiseStatMax(UserItem item)
		{
			// True while the level or the power level can still rise; false only when both are at
			// their caps.
			return item.Level < item.MaxLevel || item.PowerLevel < Data.CharacterPowerLevelMax;
		}

		public bool CanAutoPlay(TrackableUserData user)
		{
			// Each unlock check compares the user's highest cleared stage id with the required
			// stage id inclusively, so reaching exactly that stage unlocks the feature.
			return user.MaxStage >= AutoPlayRequiredStageId;
		}
		
		public bool CanUserEvolve(TrackableUserData user)
		{
			return user.MaxStage >= EvolveRequiredStageId;
		}
		
		public bool CanUserTeamRemove(TrackableUserData user)
		{
			return user.MaxStage >= TeamRemoveRequiredStageId;
		}
		
		public bool CanUserGetMission(TrackableUserData user)
		{
			return user.MaxStage >= MissionRequiredStageId;
		}
		
		public bool CanUserSell(TrackableUserData user)
		{
			return user.MaxStage >= SellRequiredStageId;
		}
		
		public bool CanUserRaise(TrackableUserData user)
		{
			return user.MaxStage >= RaiseRequiredStageId;
		}
		
		public bool CanUserTranscend(TrackableUserData user)
		{
			return user.MaxStage >= TranscendRequiredStageId;
		}
		
		public bool CanUserAwaken(TrackableUserData user)
		{
			return user.MaxStage >= AwakenRequiredStageId;
		}
		
		public bool CanUserRaiseTank(TrackableUserData user)
		{
			return user.MaxStage >= TankRaiseRequiredStageId;
		}
		
		public bool CanUserTankManage(TrackableUserData user)
		{
			return user.MaxStage >= TankManageRequiredStageId;
		}
		
        public bool CanUserPlayHorde(TrackableUserData user)
        {
			return user.MaxStage >= HordeRequiredStageId;
		}

        public bool CanUserPlaySpecialStage(TrackableUserData user)
        {
            return user.MaxStage >= SpecialStageRequiredStageId;
        }

		public bool CanUserPlayGuerrillaStage(TrackableUserData user)
		{
			return user.MaxStage >= GuerrillaRequiredStageId;
		}

        public bool CanUserPlayFriendRaid(TrackableUserData user)
        {
            return user.MaxStage >= FriendRaidRequiredStageId;
        }

		public bool CanUserPlayEndless(TrackableUserData user)
		{
			// The Endless tutorial flag unlocks endless play even before the required stage is
			// cleared.
			return (user.Tutorial.HasFlag(UserTutorial.Endless)
				|| user.MaxStage >= EndlessRequiredStageId);
		}

		public bool ShowPlazaButton(TrackableUserData user)
		{
			return user.MaxStage >= PlazaButtonRequiredStageId;
		}

		public bool ShowCommunityButton(TrackableUserData user)
		{
			return user.MaxStage >= CommunityButtonRequiredStageId;
		}

		public bool ShowHallOfFameButton(TrackableUserData user)
		{
			return user.MaxStage >= HallOfFameButtonRequiredStageId;
		}
		
		#endregion // FUNCTION UNLOCK

		public TimeSpan GetCoplayCoolTimeReduceAmount(TrackableUserData user)
		{
			var amount = TimeSpan.Zero;
			// Keeps the reduction of the last entry whose level the user meets and stops at the
			// first one not met. Example: (1, 5m) and (3, 10m) give 5m at VIP 2, and TimeSpan.Zero
			// below VIP 1.
			foreach(var kv in VipCoplayCoolTimeReduceAmounts)
			{
				if(user.VipLevel >= kv.Item1)
					amount = kv.Item2;
				else
					break;
			}
			return amount;
		}

        public byte GetDailyMaxPlayCount(TrackableUserContext uc, int regionId)
        {
            Region region = Region.Table[regionId];
            byte count = region.MaxDailyPlayCount;

            // Guerrilla regions double their daily count at VIP 2 or higher. Example: a base of 3
            // becomes 6 before the festival increment below.
            if (region.Type == RegionType.Guerrilla && uc.User.VipLevel >= 2)
                    count *= 2;

            // The festival increment is added last, after any doubling. Both steps are byte
            // compound assignments, which wrap above 255 in an unchecked context instead of
            // throwing.
            count += FestivalManager.Instance.IncreaseRegionPlayCountContext.GetRegionPlayCountIncrement(uc, Region.Table[regionId].Type);
            return count;
        }

        #region GODDESS REGION
        public DayOfWeek[] GetGoddessRegionOpenDays(CharacterElement element)
        {
            List<DayOfWeek> open = new List<DayOfWeek>();
			// The element's position in this list selects the table row: Wood 0, Fire 1, Earth 2.
			// Any other element gives -1 and so no open days.
			List<int> elementsForDayOfWeek = new List<int>() { (int)CharacterElement.Wood, (int)CharacterElement.Fire, (int)CharacterElement.Earth };
            int index = elementsForDayOfWeek.IndexOf((int)element);

            // A missing table, a missing row or an empty row gives an empty array instead of an
            // exception.
            if (GoddessRegionElementTable != null
                && index >= 0
                && GoddessRegionElementTable.Length > index
                && GoddessRegionElementTable[index] != null
                && GoddessRegionElementTable[index].Length != 0)
            {
                for (int i = 0; i < GoddessRegionElementTable[index].Length; ++i)
                    open.Add((DayOfWeek)GoddessRegionElementTable[index][i]);
            }

            return open.ToArray();
        }

        public bool IsGoddessRegionOpen(DayOfWeek dayOfWeek, CharacterElement element)
        {
			// Maps the element to a row the same way as GetGoddessRegionOpenDays; the region is
			// open when that row lists the day's integer value.
			List<int> elementsForDayOfWeek = new List<int>() { (int)CharacterElement.Wood, (int)CharacterElement.Fire, (int)CharacterElement.Earth };
            int index = elementsForDayOfWeek.IndexOf((int)element);

            if (GoddessRegionElementTable != null
                && index >= 0
                && GoddessRegionElementTable.Length > index
                && GoddessRegionElementTable[index] != null
                && GoddessRegionElementTable[index].Length != 0)
            {

                for (int i = 0; i < GoddessRegionElementTable[index].Length; ++i)
                {
                    if (GoddessRegionElementTable[index][i] == (int)dayOfWeek)
                        return true;
                }
            }

            return false;
        }
        #endregion // GODDESS REGION
        
        #region LEADER SKILL
        public static LeaderSkillItem[] ConcatenateLeaderSkillItems(
			LeaderSkillItem[] leaderSkillItems,
			LeaderSkillItem[] friendLeaderSkillItems)
		{
			// When both lists exist the own skills come first, so they take the lower bonus slot
			// indices.
			if (leaderSkillItems != null && friendLeaderSkillItems != null)
				leaderSkillItems = leaderSkillItems.Concat(friendLeaderSkillItems).ToArray();
			// When only one list is non-null it is returned as is; two nulls give null.
			return leaderSkillItems ?? friendLeaderSkillItems;
		}

		private static LeaderSkillItem[] GetLeaderSkillItems(UserItem[] userItems)
		{
			var items = new List<LeaderSkillItem>();

			// Only positions 0 and 4 contribute leader skills, in that order. Positions with no
			// Character are skipped even if they hold an item.
			if (userItems.Length > 0
				&& userItems[0] != null
				&& userItems[0].Character != null)
			{
				var leaderItems = userItems[0].LeaderSkillItems;
				if(leaderItems != null)
					items.AddRange(leaderItems);
			}

			if (userItems.Length > 4
				&& userItems[4] != null
				&& userItems[4].Character != null)
			{
				var friendItems = userItems[4].LeaderSkillItems;
				if(friendItems != null)
					items.AddRange(friendItems);
			}

			return items.ToArray();
		}

		public int GetCoreHp(LeaderSkillItem[] leaderSkillItems, int userLevel, int tankId, short tankLevel, bool isIntro = false)
		{
			// Intro play returns a fixed HP and ignores every bonus.
			if(isIntro)
				return 6500;
			
			float hpMultiplierBonus = 0;

			if (leaderSkillItems != null)
			{
				foreach (var skill in leaderSkillItems)
				{
					if (skill == null)
					{
						continue;
					}
					LeaderBuffItem hpPlus = skill.LeaderSkill.GetBuffItem(LeaderBuffType.HpPlus);
					if (hpPlus != null)
						hpMultiplierBonus += hpPlus.Value + skill.AwakeningFactor;
				}
			}
			
			var userLevelId = EidHelper.MakeUserLevelId(userLevel);
			// A user level of 0 or less skips the table lookup, and a tank id of 0 skips the tank
			// bonus.
			int userHpBonus = userLevel > 0 ? UserLevel.Table[userLevelId].HpBonus : 0;
			float tankHpMultiplierBonus = tankId != 0 ? Tank.Table[tankId].GetStatValue(tankLevel, TankStatType.HpBonus) : 0f;
			
			// Example: base 1000, user bonus 200, summed skill bonus 0.15, tank bonus 0.2 give
			// 1200 * 1.15 * 1.2 = 1656.
			float coreHp = (BaseTankHp + userHpBonus) * (1 + hpMultiplierBonus) * (1 + tankHpMultiplierBonus);
			
            return (int)coreHp;
		}

        /// <summary>
        /// Only the base HP plus the user level bonus, with no skill or tank multipliers.
        /// </summary>
        public int GetCoreHpWithoutMutiplierBonus(int userLevel)
        {
            var userLevelId = EidHelper.MakeUserLevelId(userLevel);
            int userHpBonus = userLevel > 0 ? UserLevel.Table[userLevelId].HpBonus : 0;

            int coreHp = BaseTankHp + userHpBonus;

            return coreHp;
        }

		public float CalcTeamAttackDamage(
			int stageId,
			LeaderSkillItem[] leaderSkillItems,
			UserItem[] items,
			int userLevel,
			int tankId,
			short tankLevel)
		{
			var staticData = Stage.Table[stageId];
			// The same leader-skill-applied attack items as GetTeamAttackPower, indexed by
			// position like items.
			var attackPowerItems = GetAttackPowerItems(leaderSkillItems, items);
			float totalDamage = 0;

			for (int i = 0; i < items.Length; i++)
			{
				var item = items[i];

				if (item == null || item.Character == null)
				{
					continue;
				}

				float damage = attackPowerItems[i].AttackPower;
				switch (item.Character.Element)
				{
				case CharacterElement.None:
				case CharacterElement.Neutral:
					break;
				default:
					// None and Neutral never gain advantage. Other elements gain
					// ElementAdvantageDamage when their controlling element equals the stage
					// element.
					if (item.Character.Element.GetControllingElement() == staticData.Element)
					{
						damage *= ElementAdvantageDamage; 
					}
					break;
				}
				// Each awakening type scales damage by 1 + value * weight. Example: an
				// AttackPowerMultiplyUp sum of 0.2 gives 1.15, and a SkillUp sum of 2 gives 1.06.
				damage *= 1.0f + item.GetAwakeningValue(AwakeningSkillType.AttackPowerMultiplyUp) * 0.75f;
				damage *= 1.0f + item.GetAwakeningValue(AwakeningSkillType.SkillUp) * 0.03f;

				totalDamage += damage;
			}

			float tankHp = GetCoreHp(leaderSkillItems, userLevel, tankId, tankLevel);
			float tankTakenDamageMultiplier = staticData.GetTankDamageTakenMultiplier();
            // ((hp / 1000) / taken multiplier + 1) / 2. Example: 2000 HP and a multiplier of 1
            // give (2 + 1) * 0.5 = 1.5.
            float tankDamageMultiplier = ((tankHp / 1000.0f) / tankTakenDamageMultiplier + 1.0f) * 0.5f;

            // Starts at 1 and adds each member's active-skill ContributionFactor. Example: two
            // members at 0.1 give 1.2.
            float skillPower = 1f;
            foreach (var item in items)
            {
				if (item == null || item.Character == null || item.Character.ActiveSkill == null)
				{
                    continue;
				}
                skillPower += (float)item.Character.ActiveSkill.ContributionFactor;
            }
            
			return totalDamage * tankDamageMultiplier * skillPower;
		}
		
		public float CalcFriendRaidDamage(
			int stageId,
			LeaderSkillItem[] leaderSkillItems,
			UserItem[] items,
			int userLevel,
			int tankId,
            short tankLevel)
		{
			// The team damage result is multiplied by the configured integer factor.
			return CalcTeamAttackDamage(stageId, leaderSkillItems, items, userLevel, tankId, tankLevel)
				*  QuickPlayFriendRaidAttackTimeFactor;
		}
		
		public float CalcWinRate(
			int stageId,
			LeaderSkillItem[] leaderSkillItems,
			UserItem[] items,
			int userLevel,
			int tankId,
			short tankLevel)
		{
			var staticData = Stage.Table[stageId];
			float teamPower = CalcTeamAttackDamage(stageId, leaderSkillItems, items, userLevel, tankId, tankLevel);
			// Example: team power 1200, recommended 1000, deviation 1.0 and standard 0.2 give 1.0.
			float winRate = teamPower / staticData.RecommendedAttackPower * WinRateDeviationFactor - WinRateStandardFactor;

			// high win rate curve
			if (winRate > 0.95f)
			{
				// Values above 0.95 keep one fifteenth of the excess and are capped at 0.99. For
				// example, 1.0 becomes about 0.9533.
				winRate = 0.95f + (winRate - 0.95f) / 15.0f;
				winRate = Math.Min(winRate, 0.99f);
			}

			// low win rate curve
			if (winRate < 0.30f)
			{
				// Values below 0.30 keep one fifth of the shortfall and are floored at 0.20. For
				// example, 0.1 becomes 0.26 and -1 becomes 0.20, so the final rate stays within
				// 0.20..0.99.
				winRate = 0.30f - (0.30f - winRate) / 5.0f;
				winRate = Math.Max(winRate, 0.20f);
			}
			
			return winRate;
		}

		public float GetFriendRaidAttackDamage(float attackPower, int maxHp)
		{
			// The hit is capped at a fraction of the boss max HP. Example: max HP 10000 and 0.1
			// cap an attack of 1500 at 1000.
			return Math.Min(attackPower, maxHp * QuickPlayFriendRaidAttackMaxPercent);
		}

		public byte GetMissionReplaceMaxCount(short vipLevel)
		{
			return (byte)(vipLevel + 1);
		}

        public int CalcHordePlayScore(int stageId, int waveProgress, List<float> wavePlayTimes)
        {
            Stage staticData = Stage.Table[stageId];
            if (wavePlayTimes == null)
                return 0;
            float totalScore = 0;

            for (int i = 0; i < wavePlayTimes.Count; ++i)
            {
                if (i >= HordeMaxWave)
                    break;

                // Play time is capped at HordeWaveMaxClearTime before scaling. Cleared waves score
                // the base minus this value, so faster clears score higher.
                float waveScore = HordeWaveScoreFactor * Math.Min(HordeWaveMaxClearTime, wavePlayTimes[i]);

                // Waves before waveProgress count as cleared, the wave at waveProgress earns its
                // time score, and later entries are ignored. Example: base 1000, factor 10, times
                // [20, 30, 15], progress 2 give 800 + 700 + 150 = 1650 before the stage and total
                // factors.
                if (i < waveProgress)
                    totalScore += (HordeWaveBaseScore - waveScore);
                else if (i == waveProgress)
                    totalScore += waveScore;
                else
                    break;
            }
            
			return (int)Math.Floor(staticData.ScoreFactor * HordeTotalScoreFactor * totalScore);
        }

        public int CalcEventRegionPlayScore(int stageId, int waveProgress, List<float> wavePlayTimes, int continueCount)
        {
            // Any continue used during the run makes the event score 0.
            if (continueCount > 0)
                return 0;

            if (wavePlayTimes == null)
                return 0;

            Stage staticData = Stage.Table[stageId];
            float totalScore = 0;

            for (int i = 0; i < wavePlayTimes.Count; ++i)
            {
                if (i >= EventRegionMaxWave)
                    break;

                // Uses the same per-wave scoring as CalcHordePlayScore but with the event-region
                // parameters.
                float waveScore = EventRegionWaveScoreFactor * Math.Min(EventRegionWaveMaxClearTime, wavePlayTimes[i]);

                if (i < waveProgress)
                    totalScore += (EventRegionWaveBaseScore - waveScore);
                else if (i == waveProgress)
                    totalScore += waveScore;
                else
                    break;
            }

            return (int)Math.Floor(staticData.ScoreFactor * EventRegionTotalScoreFactor * totalScore);
        }

        public short CalcVipLevel(int totalVipPoint)
        {
            short viplevel = 0;
            // Example: thresholds {100, 500, 2000} and total 600 give VIP level 2.
            for (int i = 0; i < VipLevelPoints.Length; i++)
            {
                if (totalVipPoint < VipLevelPoints[i])
                {
                    break;
                }
                viplevel++;
            }
            return viplevel;
        }

        #endregion
        #region HORDE
        public Goods GetHordeRankingReward(int ranking, int total)
        {
            // Absolute rank brackets are checked first. Example: limits {1, 3, 10} and rank 2 give
            // HordeTopRankRewards[1].
            if (ranking <= HordeTopRankRewardsGrade.LastOrDefault())
            {
                for (int i = 0; i < HordeTopRankRewardsGrade.Length; i++)
                {
                    if (ranking <= HordeTopRankRewardsGrade[i])
                        return HordeTopRankRewards[i];
                }
            }
            
            // Otherwise the rank share decides. Example: rank 50 of 1000 gives 0.05, which falls
            // in the 0.1 bracket of {0.01, 0.1}.
            float rankPercentage = (float)ranking / (float)total;
            if (rankPercentage <= HordeRankRewardsGradePercent.LastOrDefault())
            {
                for (int i = 0; i < HordeRankRewardsGradePercent.Length; i++)
                {
                    if (rankPercentage <= HordeRankRewardsGradePercent[i])
                        return HordeRankRewards[i];
                }
            }

            return Goods.Empty;
        }

        public Goods[] GetHordeWeeklyRankingReward(int score, int weekIdx)
        {
            List<Goods> result = new List<Goods>();
            
            if (score >= HordeWeeklyRankRewardsScore.LastOrDefault())
            {
                for (int i = 0; i < HordeWeeklyRankRewardsScore.Length; i++)
                {
                    if (score >= HordeWeeklyRankRewardsScore[i])
                    {
						// Adds the matched tier's reward and every later tier's. Each row is
						// rotated by weekIdx modulo its length, so a 3-entry row in week 4 gives
						// element 1.
						for (int j = i; j < HordeWeeklyRankRewardTable.Length; j++)
						{
							var reward = HordeWeeklyRankRewardTable[j][weekIdx % HordeWeeklyRankRewardTable[j].Length];
							result.Add(reward);
						}
                        break;
                    }
                }
            }
            
            // Returns null, not an empty array, when nothing qualifies.
            return result.Count > 0 ? result.ToArray() : null;
        }

        public Goods[] GetHordeWeeklyTopRankingReward(int ranking, int weekIdx)
        {
            List<Goods> result = new List<Goods>();

            if (ranking <= HordeWeeklyTopRankRewardsGrade.LastOrDefault())
            {
                for (int i = 0; i < HordeWeeklyTopRankRewardsGrade.Length; i++)
                {
                    if (ranking <= HordeWeeklyTopRankRewardsGrade[i])
                    {
                        // Like the score version: the matched tier and every later row are
                        // included, each rotated by weekIdx.
                        for (int j = i; j < HordeWeeklyTopRankRewardTable.Length; j++)
                        {
                            var reward = HordeWeeklyTopRankRewardTable[j][weekIdx % HordeWeeklyTopRankRewardTable[j].Length];
                            result.Add(reward);
                        }
                        break;
                    }
                }
            }

            return result.Count > 0 ? result.ToArray() : null;
        }

        public Goods[] GetEndlessDailyRewards(int accumDistance)
        {
            List<Goods> result = new List<Goods>();

            // Rewards accumulate. Example: distances {100, 500, 1000} and accumDistance 600 give
            // the first two rewards; nothing reached gives an empty array, not null.
            for(int i = 0; i < EndlessDailyRewardsAccumDistances.Length; ++i)
            {
                if (accumDistance < EndlessDailyRewardsAccumDistances[i])
                {
                    break;
                }
                result.Add(EndlessDailyRewards[i]);
            }
            
            return result.ToArray(); 
        }
		#endregion // HORDE

		public Goods[] GetEndlessWeeklyRewards(int leagueId, int rank)
		{
			// Rank 0 or less, or a rank past every tier limit, gives null.
			if (rank <= 0)
				return null;
			
			for(int i = 0; i < EndlessTopRankRewardGrades.Length; ++i)
			{
				if(rank <= EndlessTopRankRewardGrades[i])
				{
					// leagueId is 1-based; the tier is the first limit the rank fits under.
					return EndlessLeagueRewardTable[leagueId - 1][i];
				}
			}
			return null;
		}

        #region CHARACTER EVOLVE
		public int GetAwakeningCount(int awakeningData)
		{
			int count = 0;
			// Counts slots that hold a nonzero 5-bit value.
			for(int i = 0; i < CharacterAwakeningSlotMaxCount; ++i)
			{
				if(GetAwakeningId(awakeningData, i + 1) > 0)
					++count;
			}
			return count;
		}

		public bool SetAwakeningId(ref int awakeningData, int slotId, int awakeningId)
		{
			// An out-of-range slot returns false and leaves awakeningData untouched.
			if(slotId <= 0 || slotId > CharacterAwakeningSlotMaxCount)
				return false;
			
			int index = slotId-1;
			int shift = index * AwakeningBitCount;
			// The value from EidHelper.GetData is shifted without masking, so it has to fit in 5
			// bits (0..31) to stay inside its slot.
			int awakeningBits = EidHelper.GetData(awakeningId) << shift;
			int bitsMask = AwakeningBitMask << shift;
			// Clears the slot and then ORs in the new bits. Example: slot 2 uses shift 5 and mask
			// 31 << 5 = 992.
			awakeningData = (awakeningData & ~bitsMask) | awakeningBits;
			return true;
		}

		public int GetAwakeningId(int awakeningData, int slotId)
		{
			if(slotId <= 0 || slotId > CharacterAwakeningSlotMaxCount)
				return 0;
			
			int index = slotId-1;
			int shift = index * AwakeningBitCount;
			// A zero slot value means empty and gives 0. A nonzero value is turned back into a
			// full awakening id by EidHelper.MakeId in the Awakening category.
			int data = (awakeningData >> shift) & AwakeningBitMask;
			if(data == 0)
				return 0;
			
			int awakeningId = EidHelper.MakeId(EidHelper.Category.Awakening, data);
			return awakeningId;
		}
		
		public float GetAwakeningValue(int awakeningData, AwakeningSkillType skillType)
		{
			// Returns early when no slot is filled.
			if(awakeningData == 0)
				return 0;
			
			float sum = 0;
			for(int i = 0; i < CharacterAwakeningSlotMaxCount; ++i)
			{
				var awakeningId = GetAwakeningId(awakeningData, i + 1);
				if(awakeningId == 0)
					continue;
				
				var awakening = Awakening.Table[awakeningId];
				// Adds the SkillValue of every filled slot whose awakening matches skillType.
				if(awakening.SkillType == skillType)
					sum += awakening.SkillValue;
			}
			return sum;
		}

		public int GetCharacterAwakeningCost(int characterId)
		{
			var staticData = Character.Table[characterId].BaseCharacter;
			// Clamps the grade to the table. Example: grade 7 with 5 costs reads index 4.
			var c = Math.Min(staticData.Grade, CharacterAwakeningCosts.Length) - 1;
			return CharacterAwakeningCosts[c];
		}
		
		public bool CanBeAwakened(int characterId)
		{
			// Looks up the base character. An unknown id or a material character cannot be
			// awakened.
			var c = Character.Table.TryGet(EidHelper.GetBaseCharacterId(characterId));
			if (c == null)
				return false;
			else
				return !c.IsMaterial;
		}
		
		/// <summary>
		/// 각성에 필요한 재료카드가 존재하는지 등급에 따라 검사한다.
		/// </summary>
		/// <param name="characterId">각성 대상 Character id.</param>
		/// <param name="materialCharacterIds">각성 재료 Character id list.</param>
		public bool CheckAwakeningMaterials(int characterId, List<int> materialCharacterIds)
		{
			// A null list is rejected. Unknown material ids are dropped before counting, so they
			// make the count fall short.
			if (materialCharacterIds == null)
				return false;
			Character character = Character.Table[characterId];
			var materials = materialCharacterIds
				.Select(m => Character.Table.TryGet(m))
				.Where(c => c != null)
				.ToList();
			var baseCharacter = character.BaseCharacter;
			// Exactly min(base grade, AwakeningMaterialMaxGrade) materials are required. For base
			// grade 4 and a cap of 3, that means three materials.
			var maxGrade = Math.Min(baseCharacter.Grade, AwakeningMaterialMaxGrade);
			if (maxGrade != materials.Count())
				return false;

			// With the count already equal to maxGrade, finding each grade from 1 up means one
			// material per grade.
			for(int i = 0; i < maxGrade; ++i)
			{
				var mc = materials.Find(m => m.Grade == i + 1);
				if (mc == null)
					return false;
				// Material-only cards pass only if their class is Awaken.
				if(mc.IsMaterial && mc.Class != CharacterClass.Awaken)
					return false;
                // The element has to match the target unless the target is Neutral or the material
                // is Awaken class.
                if (character.Element != CharacterElement.Neutral
                    && mc.Element != character.Element
					&& mc.Class != CharacterClass.Awaken)
                    return false;
			}
				
			return true;
		}

		public int GetAwakeningLevel(int awakeningData)
		{
			int numberOfAwakeningCards = 0;
			bool allOne = true;
			bool allTwo = true;
			// Each awakening below grade Two clears allTwo, and each below grade Three clears
			// allOne.
			for(int i = 0; i < CharacterAwakeningSlotMaxCount; ++i)
			{
				var awakeningId = GetAwakeningId(awakeningData, i + 1);
				if(awakeningId == 0)
					continue;
				else
                    numberOfAwakeningCards += 1;

				var awakening = Awakening.Table[awakeningId];
				if (awakening.Grade < AwakeningGrade.Two)
					allTwo = false;
				if (awakening.Grade < AwakeningGrade.Three)
                    allOne = false;
			}
			// Five or more filled slots give 5 when all are grade Three or higher, 4 when all are
			// grade Two or higher, and 3 otherwise. Three or four slots give 2, one or two give 1,
			// and none gives 0.
			if (numberOfAwakeningCards >= 5)
			{
				if (allOne)
					return 5;
				else if (allTwo)
					return 4;
				else
					return 3;
			} else if (numberOfAwakeningCards >= 3)
				return 2;
			else if (numberOfAwakeningCards >= 1)
				return 1;
			else
				return 0;
		}
        #endregion // CHARACTER EVOLVE
		#region GUILD
		public float GetGuildEffectRaiseLuckProbability(int guildLevel)
		{
			// The effect applies only from its required guild level up; below that the value is 0.
			return guildLevel >= GuildEffectRequiredLevelRaiseLuckProbability ? GuildEffectRaiseLuckProbability : 0;
		}
		
		public TimeSpan GetGuildEffectCoplayCoolTimeReduce(int guildLevel)
		{
			return guildLevel >= GuildEffectRequiredLevelCoplayCoolTimeReduce
				? GuildEffectCoplayCoolTimeReduce : TimeSpan.Zero;
		}
		
		public AwakeningGrade GetGuildEffectMinimumAwakening(int guildLevel)
		{
			// Below the required level this returns AwakeningGrade value 0.
			return guildLevel >= GuildEffectRequiredLevelMinimumAwakening ? (AwakeningGrade)GuildEffectMinimumAwakening : 0;
		}

        public int GetGuildMemberMaxCount(int guildLevel)
        {
            if (guildLevel < 0)
                return 0;

            // Negative levels give 0 members. Levels 0 and 1 both read the first entry, and levels
            // past the table reuse the last.
            int index = Math.Max(guildLevel - 1, 0);
            return GuildMemberCounts[Math.Min(index, GuildMemberCounts.Length - 1)];
        }
		#endregion // GUILD

		#region PULL TO RETENTION
		public bool IsNightPushTime(DateTime time)
		{
			// Uses the hour exactly as stored in time, with no time-zone conversion.
			return IsNightPushTime(time.Hour);
		}

		public bool IsNightPushTime(int hour)
		{
			// Example: {9, 21} makes hours 8 and 21 night and hour 12 day.
			return hour < Data.PushToleranceHours[0]
				|| hour >= Data.PushToleranceHours[1];
		}
		#endregion
	}
}
#pragma warning restore 162
