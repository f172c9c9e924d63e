/*
 * Defines the data for monster AI behaviours. Each concrete class holds the tuning values for one
 * behaviour and returns a fixed component name from GetComponentName. Three resource methods
 * report the monster ids, prefab names and particle names that the behaviour needs, and each
 * returns an empty sequence unless a subclass overrides it. Some behaviours contain other
 * behaviours: ChargeRushBehaviour wraps one and PatternBehaviour holds an array. These forward the
 * resource queries to their children, so a caller can collect every resource of a nested setup by
 * querying only the outermost behaviour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.Utility;
using Core;

namespace GameCommon.Data
{
	/// <summary>
	/// Implements both interfaces and supplies empty defaults, so a subclass overrides only the
	/// resource kinds it actually uses.
	/// </summary>
	public abstract class MonsterBehaviour : IMonsterBehaviour, IMonsterResource
	{
		/// <summary>
		/// Each subclass returns a hard-coded string, so renaming a class leaves its component name
		/// unchanged.
		/// </summary>
		public abstract string GetComponentName();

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

	public class MeleeBehaviour : MonsterBehaviour
	{
		public Vector2f[] Range;
		public string[] Targets;
		public float AttackDamage;
		public float AttackCoolDown;
		public float AttackBackSwingTime;
		public float? AngleRange = null;

		public override string GetComponentName()
		{
			return "MeleeAiBehaviour";
		}
		/// <summary>
		/// DefaultValue does not set the field. The initializer does, and the attribute only
		/// records that default in metadata, so the two must be changed together.
		/// </summary>
		[DefaultValue(true)]
		public bool HoldOnTargeting = true;
	}

	public class ShooterBehaviour : MonsterBehaviour
	{
		public string BulletResource;
		public Vector3f[][] BulletSpawns;
		public string[] Targets;
		public string[] DamageTargets;
		public Vector2f[] Range;
		public float AttackCoolDown;
		public float AttackBackSwingTime;
		public float SpawnAttackDelay;
		public int AttackDirection;
		/// <summary>
		/// This default is false, while MeleeBehaviour defaults the same-named field to true.
		/// </summary>
		public bool HoldOnTargeting = false;

		[DefaultValue(1f)]
		public float BulletDamageMultiplier = 1f;

		public override string GetComponentName()
		{
			return "ShooterAiBehaviour";
		}

		/// <summary>
		/// Always a one-element sequence, so a null BulletResource is reported as a null entry
		/// rather than an empty result.
		/// </summary>
		public override IEnumerable<string> GetPrefabResources()
		{
			return new[] { BulletResource };
		}
	}

	public class SummonerBehaviour : MonsterBehaviour
	{
		public int MonsterId;
		public string MonsterMovePattern;
		public Vector3f[][] MonsterSpawns;
		public float CastTime;
		public float CoolDown;
		public int MaxSummonCount;

		public override string GetComponentName()
		{
			return "SummonerAiBehaviour";
		}

		/// <summary>
		/// Reports one id no matter how many spawn points or MaxSummonCount are configured, and the
		/// same id can appear again when several behaviours summon it.
		/// </summary>
		public override IEnumerable<int> GetMonsterResources()
		{
			return new[] { MonsterId };
		}
	}

	public class BombBehaviour : MonsterBehaviour
	{
		public float Range;
		public string[] Targets;
		public float AttackBackSwingTime;

		public override string GetComponentName()
		{
			return "BombAiBehaviour";
		}
	}

	public class RushBehaviour : MonsterBehaviour
	{
		public Vector2f Range;
		public Vector2f Offset;
		public string[] Targets;
		public float AttackDamage;
		public float AttackCoolDown;
		public float AttackSpeed;

		public override string GetComponentName()
		{
			return "RushAiBehaviour";
		}
	}

	public class ShieldBehaviour : MonsterBehaviour
	{
		public float Duration;
		public float CoolDown;
		public Vector2f CountLabelOffset;

		public override string GetComponentName()
		{
			return "ShieldAiBehaviour";
		}
	}

	public class DefenseBehaviour : MonsterBehaviour
	{
		public float Duration;
		public float CoolDown;
		public float ArmorPlus;

		public override string GetComponentName()
		{
			return "DefenseAiBehaviour";
		}
	}

	public class ChargeRushBehaviour : MonsterBehaviour
	{
		public Vector2f[] Range;
		public string[] Targets;
		public float CoolDown;
		public float ChargeDuration;
		public bool RushMove;
		public float RushOffset;
		public float RushInDuration;
		public float RushOutDuration;
		public int ActionCount;
		public float ActionDelay;
		/// <summary>
		/// An optional inner behaviour. When it is null, all three resource queries below return
		/// empty sequences.
		/// </summary>
		public IMonsterBehaviour Behaviour;

		public override string GetComponentName()
		{
			return "ChargeRushAiBehaviour";
		}

		public override IEnumerable<int> GetMonsterResources()
		{
			// Forwards to the inner behaviour, which may itself be a composite, so resources are
			// gathered recursively.
			return Behaviour != null ? Behaviour.GetMonsterResources() : Enumerable.Empty<int>();
		}

		public override IEnumerable<string> GetPrefabResources()
		{
			return Behaviour != null ? Behaviour.GetPrefabResources() : Enumerable.Empty<string>();
		}

		public override IEnumerable<string> GetParticleResources()
		{
			return Behaviour != null ? Behaviour.GetParticleResources() : Enumerable.Empty<string>();
		}
	}

	public class SkillImmuneCasterBehaviour : MonsterBehaviour
	{
		public float CastRadius;
		public float CastTime;
		public float CastCoolDown;
		public float ImmuneTime;

		[DefaultValue(1f)]
		public float EffectScale = 1f;

		public override string GetComponentName()
		{
			return "SkillImmuneCasterAiBehaviour";
		}
	}

	public class HealCasterBehaviour : MonsterBehaviour
	{
		public float CastRadius;
		public float CastTime;
		public float CastCoolDown;
		public float CastCoolDownIncrease;
		public bool ForceCast;
		public float HealPercent;

		[DefaultValue(1f)]
		public float EffectScale = 1f;

		public override string GetComponentName()
		{
			return "HealCasterAiBehaviour";
		}
	}

	public class InvincibleCasterBehaviour : MonsterBehaviour
	{
		public float CastRadius;
		public float CastTime;
		public float CastCoolDown;
		public float Duration;

		[DefaultValue(1f)]
		public float EffectScale = 1f;

		public override string GetComponentName()
		{
			return "InvincibleCasterAiBehaviour";
		}
	}

	public class PatternAction
	{
		public int BehaviourIndex;
		public float CoolDown;
	}

	public class PaternPhase
	{
		public PatternAction[] Sequence;
		public float NextHpPercent;
		public float NextTime;
		public string NextMovePattern;
		public string NextPhaseEffect;
	}

	public class PatternBehaviour : MonsterBehaviour
	{
		/// <summary>
		/// The resource methods below require a non-null array; LINQ's SelectMany throws
		/// ArgumentNullException on a null source.
		/// </summary>
		public IMonsterBehaviour[] Behaviours;
		public PaternPhase[] Phases;

		public override string GetComponentName()
		{
			return "PatternAiBehaviour";
		}

		public override IEnumerable<int> GetMonsterResources()
		{
			// Flattens each child's ids in array order and keeps duplicates. For example, two
			// summoners with id 7 yield 7, 7.
			return Behaviours.SelectMany(b => b.GetMonsterResources());
		}

		public override IEnumerable<string> GetPrefabResources()
		{
			return Behaviours.SelectMany(b => b.GetPrefabResources());
		}

		/// <summary>
		/// Builds a list instead of a lazy query, so the two sources are read once here, in order:
		/// child particles first, then one entry per phase.
		/// </summary>
		public override IEnumerable<string> GetParticleResources()
		{
			var list = new List<string>();

			list.AddRange(Behaviours.SelectMany(b => b.GetParticleResources()));
			// Adds NextPhaseEffect for every phase, including phases whose effect is null. Two
			// children with one effect each plus three phases give five entries. Phases must be
			// non-null.
			list.AddRange(Phases.Select(phase => phase.NextPhaseEffect));

			return list;
		}
	}

	public class DeadExplosionBehaviour : MonsterBehaviour
	{
		public float Radius;
		public string[] Targets;
		public string[] MultiplyDamageTargets;
		public float Damage;
		public string ExplosionEffect;

		public override string GetComponentName()
		{
			return "DeadExplosionAiBehaviour";
		}

		public override IEnumerable<string> GetParticleResources()
		{
			// The single explosion effect is listed as a particle resource, and a null value is
			// passed through as a null entry.
			return new[] { ExplosionEffect };
		}
	}

	public class DeadSpawnBehaviour : MonsterBehaviour
	{
		public int MonsterId;
		public string MonsterMovePattern;
		public Vector3f[] MonsterSpawns;

		public override string GetComponentName()
		{
			return "DeadSpawnAiBehaviour";
		}

		public override IEnumerable<int> GetMonsterResources()
		{
			// Unlike SummonerBehaviour, MonsterSpawns here is a flat array, but the resource
			// result is still a single id regardless of its length.
			return new[] { MonsterId };
		}
	}

	public class TreasureBehaviour : MonsterBehaviour
	{
		public float DropHpPercent;
		public float[] MoveSpeed;
		public Vector2f MoveAreaSize;
		public Vector3f MoveAreaCenter;
		public float Duration;
		public float WaitDuration;
		public float StunDuration;
		public float RunAwaySpeed;

		public override string GetComponentName()
		{
			return "TreasureAiBehaviour";
		}
	}

	public class StealthBehaviour : MonsterBehaviour
	{
		public float CastHpPercent;
		public float CastTime;
		public float Duration;

		public override string GetComponentName()
		{
			return "StealthAiBehaviour";
		}
	}

	public class PenetrationResistBehaviour : MonsterBehaviour
	{
		public float TakenDamageRate;

		public override string GetComponentName()
		{
			return "PenetrationResistAiBehaviour";
		}
	}
}
