/*
 * Holds the game's tuning values as public fields, with no constructor or checks, so every value
 * is whatever the code that fills it puts there. HitAnimation groups the color, scale and shake
 * parameters of one hit effect, and GameSettings keeps five of them for the different monster hit
 * kinds. Only a few methods exist: three build push-notification texts through
 * Core.Utility.Nls.Str, and one picks a store review URL by platform. No state is shared beyond
 * the fields, and no call order is required.
 */
using UnityEngine;
using System;

namespace Data {
	/// <summary>
	/// Describes one hit reaction as three effects (a color flash, a scale pulse and a shake), each
	/// with its own duration; scale and shake also carry an amplitude and a period.
	/// </summary>
	public class HitAnimation {
		/// <summary>
		/// Stored as an array of shorts; this class does not fix its length or what each element
		/// means.
		/// </summary>
		public short[] Color;
		public float ColorDuration;
		public Vector3 Scale;
		public float ScaleDuration;
		public float ScaleAmplitude;
		public float ScalePeriod;
		/// <summary>
		/// A per-axis vector, kept apart from ShakeAmplitude, which is a separate single value.
		/// </summary>
		public Vector3 Shake;
		public float ShakeDuration;
		public float ShakeAmplitude;
		public float ShakePeriod;
	}

	public class GameSettings {
		public float[] CollisionWorldCoordinate;
		public float CollisionWorldScale;
		public int CollisionWorldShift;
		public Vector2 TankCollisionSize;
		public float FarMidLayerBorder;
		public float MidNearLayerBorder;
		public int LobbyAdventureButtonCharacterId;
		public float LobbyAdventureButtonCharacterXPosDelta;
		public float LobbyAdventureButtonCharacterYPosDelta;
		public float LobbyAdventureButtonCharacterScale;
		public int LobbyChallengingButtonCharacterId;
		public float LobbyChallengingButtonCharacterXPosDelta;
		public float LobbyChallengingButtonCharacterYPosDelta;
		public float LobbyChallengingButtonCharacterScale;
		public float PlayerAiMoveSpeed;
		public float PlayerAiEngageSpeed;
		public float PlayerAiEvasionSpeed;
		public float PlayerGatherStartMoveSpeed;
		public float PlayerGatheringMoveSpeed;
		public float PlayerGatherStopTime;
		public float PlayerMoveLimit;
		public float PlayerFaintTime;
		public float PlayerDamageFreeTime;
		public float PlayerBuffItemRange;
		public Vector2 PlayerBuffItemRangeOffset;
		public float PlayerRadius;
		public float PlayerPowerUpBulletScale;
		public float PlayerAiAttackUpdateInterval;
		public float PlayerShootingSkillUpdateInterval;
		public Vector2 PlayerTargetDetectionRange;
		public float ArcherClassTargetDetectionRange;
		public int MageClassTargetDetectionCount;
		public float ShamanClassTargetHitRange;
		public int ShamanClassTargetDetectionCount;
		public float WarriorClassTargetDetectionRange;

		public float SkillGlobalCoolDown;
		public float SkillCoolDownReductionOnWaveStart;
		public int HealDropPointMax;
		/// <summary>
		/// Each of these five fields is a separate HitAnimation instance that can be null if never
		/// filled, and nothing here falls back from one hit kind to another.
		/// </summary>
		public HitAnimation MonsterNormalHit;
		public HitAnimation MonsterCriticalHit;
		public HitAnimation MonsterResistHit;
		public HitAnimation MonsterArmorHit;
		public HitAnimation MonsterInvincibleHit;
		public float MonsterRegenHpTickTime;
		public float MonsterHpShowDuration;
		public float MonsterKnockBackDuration;
		public float MonsterKnockBackDistance;
		public float MonsterFreezeDuration;

		public float MonsterEvasionHpPercent;
		public float MonsterEvasionTime;
		public float MonsterEvasionDistance;

		public float MonsterCollisionGap;
		public float MonsterRespawnMaxZ;
		public float MonsterGrowInterval;
		/// <summary>
		/// A jagged array, so each row can have a different length; nothing in this class enforces
		/// a row size or ordering.
		/// </summary>
		public float[][] MonsterDistanceMoveSpeedMultiplier;
		public float MonsterMeleeAttackDistance;

		public float MonsterDeathTime;
		/// <summary>
		/// The Vector2 is used as a pair of numbers rather than a position, in the same way as the
		/// other Range and Duration Vector2 fields below.
		/// </summary>
		public Vector2 MonsterDeathAnimationRateRange;
		public Vector3 MonsterDeathAnimationDistance;
		public float MonsterDeathAnimationTime;
		public Vector3 MonsterDeathScaleNormal;
		public Vector3 MonsterDeathScaleCritical;
		public Vector3 MonsterDeathScaleResist;

		public float BossLootingTime;
		public int BossDropCount;
		public Vector3 BossDropOffset;
		/// <summary>
		/// An array of offsets whose length this class does not tie to BossDropCount.
		/// </summary>
		public Vector3[] BossDropOffsetRange;

		public string MeteorPrefab;
		public int MeteorMonsterId;
		public int EndlessWaveCount;
		public float EndlessWaveMeteorSpawnTime;
		public float EndlessBulletClearDuration;
		public float[] EndlessBulletClearDistances;

		public float EndlessNoticeDelay;
		public float EndlessNoticeDuration;
		public float EndlessNoticeDisatanceRange;

		public float EndlessTagGatherItemsDelay;
		public float EndlessTagGatherItemsSpeed;

		public float EndlessCloudsDuration;
		public float EndlessCloudsEachDelay;
		public float EndlessCloudsAlphaStartDelay;
		public float EndlessCloudsAlphaStartDuration;
		public float EndlessCloudsAlphaEndDelay;
		public float EndlessCloudsAlphaEndDuration;
		public float EndlessCloudsDelay;
		public float EndlessCloudsSkipFactor;

		/// <summary>
		/// Two parallel arrays of positions; nothing here requires them to have the same length.
		/// </summary>
		public Vector3[] EndlessTagCenterPositions;
		public Vector3[] EndlessTagRushStartPositions;
		public float EndlessTagMoveCenterDuration;
		public float EndlessTagRushDuration;
		public float EndlessTagJumpHeight;
		public float EndlessTagRushScale;
		public float EndlessTagRushInvincibleDuration;

		public float EndlessMonsterDeathTime;

		public int EndlessBossPowerItemCount;
		public float EndlessBossPowerItemProbability;
		public float EndlessBossPowerItemSpreadRangeX;
		public float EndlessBossPowerItemDelay;

		public int EndlessWaveWarningSecond;
		public float EndlessWaveStartScrollDuration;
		public float EndlessWaveStartScrollScale;

		public float EndlessTagCoolTime;
		public float EndlessTagGlobalCoolTime;
		public float EndlessTagMoveBackDuration;
		public float EndlessTagMoveFrontDuration;
		public float EndlessTagSkillDelay;
		/// <summary>
		/// Skill ids kept as plain ints, with no check against any skill table in this class.
		/// </summary>
		public int[] EndlessTagSkillIds;
		public float EndlessTagLeaderTextDuration;

		public float WaveSkipInterval;
		public float WaveSkipScrollScale;
		public float WaveSkipScrollDuration;
		public float WaveSkipSplashDelay;
		public float WaveSkipEffectDuration;

		public Vector2 CoinBossDropBounceZRange;
		public Vector2 CoinBossDropBounceDuration;
		public Vector2 CoinBossDropFallSpeedRange;
		public float CoinBossDropSpreadX;

		public Vector2 CoinNormalDropBounceZRange;
		public Vector2 CoinNormalDropBounceDuration;
		public float CoinNormalDropFallPosZ;
		public float CoinNormalDropFallBaseSpeed;
		public Vector2 CoinNormalDropFallSpeedRange;
		public float CoinNormalDropSpreadX;

		public Vector2 BuffDropBounceZRange;
		public Vector2 BuffDropBounceDuration;
		public float BuffDropFallPosZ;
		public float BuffDropFallBaseSpeed;
		public Vector2 BuffDropFallSpeedRange;
		public float BuffDropSpreadX;

		public Vector2 OnHitItemDropBounceZRange;
		public Vector2 OnHitItemDropBounceDuration;
		public float OnHitItemSpreadRangeX;
		public int TreasureMonsterDropCount;

		public SpineMovieSubtitleStyle DefaultSpineMovieSubtitleStyle;

		public float MinAudioDistance;
		public float MaxAudioDistance;

		public float BackgroundScrollDuration;

		public string OfficialCommunityUrl;
		public string FacebookPageId;
		public string Twitter;

		/// <summary>
		/// Int32 is the same type as int; the different spelling does not change storage or range.
		/// </summary>
		public Int32 LoadingScreenCharacterBackgroundCount;
		public Vector2 LoadingScreenCharacterPortraitPosition;

		public float LoadingTipShowBonusProbability;
		public float LoadingTipRefreshSeconds;
		public string[] LoginLoadingMessages;
		public int LoadingCartoonImageCount;

		public int ChatHistoryMaxCount;
		public int ChatAcquiredCharacterShowBufferSize;
		/// <summary>
		/// These are stored as TimeSpan values, unlike the float-second durations used elsewhere in
		/// this class.
		/// </summary>
		public TimeSpan ChatAcquiredCharacterShowDelays;
		public TimeSpan SingleLineChatNoticeShowDuration;
		public TimeSpan ChatTipShowPeriods;

		/// <summary>
		/// Alarm times are kept as strings, and their parsing format is not defined in this class.
		/// </summary>
		public string LocalPushTakeRubySubscriptionAlarmTime;
		public string LocalPushHordeRankingEndAlarmTime;
		/// <summary>
		/// These texts are looked up through Nls.Str on each call instead of being stored in
		/// fields, so they are never filled in from data like the alarm times above.
		/// </summary>
		public string GetLocalPushTitleTakeRubySubscription() { return Core.Utility.Nls.Str("매일 루비 수령"); }
		public string GetLocalPushMessageTakeRubySubscription() { return Core.Utility.Nls.Str("오늘의 루비가 도착했습니다. 지금 받아 가세요!"); }
		public string GetLocalPushMessageHordeRankingEnd() { return Core.Utility.Nls.Str("도전의 땅 랭킹이 곧 종료됩니다. 순위를 확인해 보세요!"); }

		public string AdPopcornPromotionAdName;
		public string GoogleAppReviewUrl;
		public string IOSAppReviewUrl;
		/// <summary>
		/// Only RuntimePlatform.IPhonePlayer gets IOSAppReviewUrl; every other platform, including
		/// the editor and desktop players, gets GoogleAppReviewUrl. The field is returned as is, so
		/// an unset URL comes back null.
		/// </summary>
		public string GetAppReviewUrl() { return Application.platform == RuntimePlatform.IPhonePlayer ? IOSAppReviewUrl : GoogleAppReviewUrl; }

		public string WithdrawalTermsUrl;
		public string WithdrawalTermsUrlGlobal;
		public string GoogleLeaderBoardId_AttakPower;
		public string AppleLeaderBoardId_AttackPower;

		/// <summary>
		/// Two plain ratios with no range check here.
		/// </summary>
		public float BigDamageRatio;
		public float SmallDamageRatio;
	}

}
