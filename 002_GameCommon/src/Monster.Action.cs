/*
 * Holds the data-only monster action definitions. Each one is a MonsterAction subclass carrying
 * the timing, pattern and effect settings for one kind of behaviour. Through three virtual
 * methods, each action reports the monster ids, prefab names and particle names it needs. The base
 * class returns empty sequences, so a subclass overrides only the kinds of resource it uses.
 * Shooting, summoning and attacks are built from arrays of pattern objects and sequence items.
 * Several float fields default to 1 so that an omitted scale or multiplier leaves values
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.Utility;
using Newtonsoft.Json;

namespace GameCommon.Data
{
	/// <summary>
	/// The converter is attached to the base type, so every field typed as MonsterAction is read
	/// and written through KindJsonConverter.
	/// </summary>
	[JsonConverter(typeof(KindJsonConverter), "Action", "Action")]
	public class MonsterAction : IMonsterResource
	{
		public string Name;

		/// <summary>
		/// Returning empty rather than null lets a caller concatenate the results of all actions
		/// without null checks.
		/// </summary>
		public virtual IEnumerable<int> GetMonsterResources()
		{
			return Enumerable.Empty<int>();
		}

		public virtual IEnumerable<string> GetPrefabResources()
		{
			return Enumerable.Empty<string>();
		}

		public virtual IEnumerable<string> GetParticleResources()
		{
			return Enumerable.Empty<string>();
		}
	}

	public class BalloonTextPattern
	{
		public string Text;
		public float Delay;
		public float Duration;
		public MonsterBalloonType Type;
	}

	public class BalloonTextAction : MonsterAction
	{
		public BalloonTextPattern[] Patterns;
	}

	public class WarningSplashAction : MonsterAction
	{
		public float Delay;
		public float Duration;
	}

	public class NonTargetableAction : MonsterAction
	{
		public float Delay;
		public float Duration;
	}

	public class SimpleScalePattern
	{
		public float Duration;
		public float Scale;
	}

	public class SimpleScaleAction : MonsterAction
	{
		public SimpleScalePattern[] Patterns;
		public bool RollBackWhenCanceled;
	}

	public class SimpleMovePattern
	{
		public Vector3f[] PositionRange;
		public bool Relative;
		public bool AlignRandomPlayer;
		public float Duration;
	}

	public class SimpleMoveAction : MonsterAction
	{
		public SimpleMovePattern[] Patterns;
	}

	public class SimpleAlphaPattern
	{
		public float Duration;
		public float Alpha;
	}

	public class SimpleAlphaAction : MonsterAction
	{
		public SimpleAlphaPattern[] Patterns;
		public bool RollBackWhenCanceled;
	}

	public class BulletMoveSequenceItem
	{
		public float Delay;
		public float Speed;
		public float Rotation;
		public float Duration;
		public bool IsRelativeRotation;
	}

	public class BulletFragment
	{
		public string Resource;
		/// <summary>
		/// The speed is nullable, so an omitted value stays distinct from an explicit 0.
		/// </summary>
		public float? Speed;
		public int Count;
		public float Angle;

		/// <summary>
		/// The initializer keeps 1 when the JSON omits the field, and the attribute tells Json.NET
		/// that 1 is the default for its default-value handling settings; the same pairing recurs
		/// below.
		/// </summary>
		[DefaultValue(1f)]
		public float Scale = 1f;
	}

	public class ShootPattern
	{
		public string[] Targets;
		public string[] DamageTargets;
		public string BulletResource;
		public float? BulletLifeTime;
		public int BulletCount;
		public float BulletXRange;
		public Vector3f BulletOffset;
		public float BulletAngleRange;
		public BulletMoveSequenceItem[] BulletMoveSequence;
		public BulletFragment BulletFragment;

		[DefaultValue(1f)]
		public float BulletDamageMultiplier = 1f;

		[DefaultValue(1f)]
		public float BulletScale = 1f;

		public int ShootType;
		public int ShootCount;
		public float ShootInterval;
		public float[] ShootXRange;
		public Vector3f ShootOffset;
		public float[] ShootAngleRange;
	}

	public class ActionSequenceItem
	{
		public int Pattern;
		public float Delay;
	}

	public class PatternShootAction : MonsterAction
	{
		public ShootPattern[] Patterns;
		public ActionSequenceItem[] Sequence;

		public override IEnumerable<string> GetPrefabResources()
		{
			var list = new List<string>();

			// Fragment resources are added first, only for patterns with a fragment, and then one
			// bullet resource per pattern. For example, patterns A (with fragment F) and B give
			// [F, A's bullet, B's bullet].
			list.AddRange(Patterns.Where(p => p.BulletFragment != null).Select(p => p.BulletFragment.Resource));
			// BulletResource is added as-is, so a pattern without one contributes a null entry.
			list.AddRange(Patterns.Select(p => p.BulletResource));

			return list;
		}
	}

	public class DirectAttackSequenceItem
	{
		public float Delay;
		public float Damage;
		public float FaintDuration;
		public Vector2f Range;
		public Vector2f Offset;
		public SnaredHit Snared;
	}

	public class DirectAttackAction : MonsterAction
	{
		public string[] Targets;
		public string Animation;
		public float AnimationDelay;
		public string Effect;
		public float EffectDelay;
		public Vector3f EffectOffset;

		[DefaultValue(1f)]
		public float EffectScale = 1f;

		public bool ClearEffectWhenPhaseChanged;
		public string AreaEffect;
		public float AreaEffectDelay;
		public Vector3f AreaEffectOffset;

		[DefaultValue(1f)]
		public float AreaEffectScale = 1f;

		public string AreaEffectSound;
		public string TargetEffect;
		public Vector3f TargetEffectOffset;

		[DefaultValue(1f)]
		public float TargetEffectScale = 1f;

		public bool SequenceLoop;
		public DirectAttackSequenceItem[] Sequence;

		public override IEnumerable<string> GetParticleResources()
		{
			// All three effect names are listed even when some are null or empty, so callers
			// receive entries for unused slots too.
			var effectResources = new List<string>()
            {
                Effect,
                AreaEffect,
                TargetEffect
            };

			// Sequence may be absent; when present, each item with a Snared hit adds that hit's
			// effect, in sequence order.
			if (Sequence != null)
			{
				effectResources.AddRange(Sequence
					.Where(sequenceItem => sequenceItem.Snared != null)
					.Select(sequenceItem => sequenceItem.Snared.HitEffect));
			}

			return effectResources;
		}
	}

	public class SpawnAppearDescriptor
	{
		public Vector3f PositionBase;
		public float Duration;
	}

	public class CircularMoveDescriptor
	{
		public Vector3f Direction;
		public float Duration;
		public bool CounterClockwise;
	}

	public class SummonSequenceItem
	{
		public int Pattern;
		public int[] RandomPattern;
		public float Delay;
	}

	public class SummonPattern
	{
		public int MonsterId;
		public bool IsFollow;
		public string MovePattern;
		public CircularMoveDescriptor CircularMove;
		public float FollowingMoveSpeed;
		public float SpawnDelay;

		[DefaultValue(1f)]
		public float SpawnDelayEffectScale = 1f;

		public float ActionDelay;
		public bool Relative;
		public Vector3f[][] Spawns;
		public SpawnAppearDescriptor SpawnAppear;
	}

	public class SummonAction : MonsterAction
	{
		public SummonPattern[] Patterns;
		public SummonSequenceItem[] Sequence;
		public bool Invincible;
		public string InvincibleEffect;
		public string InvincibleSound;
		public bool MonsterClear;
		public bool SequenceLoop;
		public bool FillBlanks;
		public bool ChangePattern;

		public override IEnumerable<int> GetMonsterResources()
		{
			// Yields one monster id per summon pattern, duplicates included. Select is deferred,
			// so the result reads Patterns when it is enumerated, not when this method is called.
			return Patterns.Select(p => p.MonsterId);
		}

		public override IEnumerable<string> GetParticleResources()
		{
			// Always a one-element array, even when Invincible is false.
			return new[] { InvincibleEffect };
		}
	}

	public class SnaredHit
	{
		public string[] Targets;
		public float Damage;
		public string HitEffect;

		[DefaultValue(1f)]
		public float HitEffectScale = 1f;

		public string HitSound;
	}

	public class AoeAction : MonsterAction
	{
		public string[] Targets;
		public float Damage;
		public float Width;
		public float HitDelay;
		public bool IsCancelable;
		public string AreaEffect;

		[DefaultValue(1f)]
		public float AreaEffectScale = 1f;

		public string AreaSound;
		public string HitEffect;

		[DefaultValue(1f)]
		public float HitEffectScale = 1f;

		public string HitSound;
		public SnaredHit Snared;
		public float[][] Sequence;

		/// <summary>
		/// A plain AoE runs its sequence once unless Loops is given.
		/// </summary>
		[DefaultValue(1)]
		public int Loops = 1;

		public override IEnumerable<string> GetParticleResources()
		{
			// Returns two particle names, or three when a Snared hit is configured.
			return Snared == null
				? new[] { AreaEffect, HitEffect }
				: new[] { AreaEffect, HitEffect, Snared.HitEffect };
		}
	}

	public class SelfHealAction : MonsterAction
	{
		public float HealPercent;
		public float HealDelay;
		public string Effect;
		public string ImageEffect;
		public float EffectDelay;

		public override IEnumerable<string> GetParticleResources()
		{
			// Only Effect is reported; ImageEffect is not listed as a particle resource.
			return new[] { Effect };
		}
	}

	public class DefenseBuffAction : MonsterAction
	{
		public float Delay;
		public float Duration;
		public string Effect;

		public override IEnumerable<string> GetParticleResources()
		{
			return new[] { Effect };
		}
	}

	public class DamageBuffAction : MonsterAction
	{
		public float Delay;
		public float Duration;
		public float Power;
		public string Effect;

		public override IEnumerable<string> GetParticleResources()
		{
			return new[] { Effect };
		}
	}

	public class ScrollScaleAction : MonsterAction
	{
		public float Delay;
		public float Scale;
	}
}
