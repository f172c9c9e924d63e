/*
 * Holds monster template rows: stats, immunities, offsets, sounds, behaviours, actions, a pattern
 * and death-animation tuning. Many visual values are nullable so that an omitted value can be told
 * apart from zero and replaced by a fallback where it is read. MonsterTable stores the rows by id.
 */
using System;
using Core;
using Core.Utility;
using Newtonsoft.Json;
using TemplateTable;

using TemplateTable.Json;

namespace GameCommon.Data
{
	public class MonsterDeathAnimation
	{
		public bool Roll;
		public float? RollAngle;
		public Vector2f? RateRange;
		public float? Duration;
		public bool OverrideDuration;
		public Vector3f? Distance;
		public bool? RandomXDirection;
		public bool? RandomZDirection;
		public Vector3f? NormalScale;
		public Vector3f? CriticalScale;
		public Vector3f? ResistScale;
	}

	public class Monster
	{
		[EidCategory(EidHelper.Category.Monster)]
		public int Id;
		public string Name1;
		public string Name2;
		public int CharacterId;
		public Vector2f CollisionSize;
		public float? Scale;
		public int Hp;
		public float? HpRegenRatePerSec;
		public float MoveSpeed;
		public float? ReturnMoveSpeed;
		public bool Flying;
		public bool FlyingRespawn;
		public float Armor;
		public float SpawnInvincibleTime;
		public int EvasionCount;
		public int ReviveCount;
		public float ReviveTime;
		public float GrowFactor;
		public int MaxActionCanceledCount;
		public bool ImmuneCc;
		public bool ImmuneKnockBack;
		public bool ImmuneSkill;
		public bool ImmunePercentDamage;
		public float? FreezeDuration;
		public bool KnockBackOnHit;
		public float? KnockBackDuration;
		public float? KnockBackDistance;
		public int HealDropPointMultiplier;
		public Vector3f CenterOffset;
		public Vector3f TopOffset;
		public float? ShadowScale;
		public float? ShadowAlpha;
		public float? EffectScale;
		public Vector2f? HpBarScale;
		public Vector2f BalloonOffset;
		public float BossCutScenePosDelta;
		public float BossCutSceneScale;
		public string DieComment;
		public MonsterBalloonType DieBalloonType;
		public string AttackSound;
		public string DieSound;
		public string SpawnSound;
		public string WeaponSoundType;
		public int AiEngagePriority;
		
		public string BehaviourTree;
		public IMonsterBehaviour[] Behaviours;
		public MonsterAction[] Actions;
		public MonsterPattern Pattern;
		/// <summary>
		/// Created eagerly so a monster whose JSON omits the death animation still has an object
		/// whose flags are false and whose nullable values are null.
		/// </summary>
		public MonsterDeathAnimation DeathAnimation = new MonsterDeathAnimation();
		public TranslationTable TranslationTexts;
		public static MonsterTable Table;

		public string Name
		{
			get
			{
				// With Name1 "Iron" and Name2 "Golem" the result is "Iron Golem"; with Name1 null
				// or empty it is just "Golem", with no leading space.
				return String.IsNullOrEmpty(Name1) ? Name2 : Name1 + " " + Name2;
			}
		}

		public float GetEffectScale()
		{
			// Falls back to a scale of 1 when EffectScale was not set.
			return this.EffectScale ?? 1f;
		}
	}

	public class MonsterTable : TemplateTable<int, Monster>
	{

	}
}
