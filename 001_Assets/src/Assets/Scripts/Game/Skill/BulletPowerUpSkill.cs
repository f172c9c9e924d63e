/*
 * Pulls enemy bullets out of rectangular areas into particles that fly to random party members,
 * and uses their arrivals to grant and lengthen an attack-speed and attack-power buff for the
 * whole party. Executed resets _absorbedCount and starts ProcessSkill, which scans each area in
 * turn and passes its bullets to AbsorbBullet to queue a Tweener. FixedUpdate moves the particles
 * toward their characters. On each arrival it either starts the buff for DurationMin through
 * _activeTimer, or extends it by _durationPerBullet until the earned total reaches DurationMax.
 * The tweener list is cleared only when all flights are done.
 */
using Core.Utility;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Game/Skill/BulletPowerUpSkill")]
public class BulletPowerUpSkill : SkillBase
{
	public float MoveDelay;
	public Vector2 MoveDurationRange;
	public Vector2[] Targets;
	public Vector2 TargetAreaSize;
	public float TargetInterval;
	public Vector3 AbsorbEffectPosition;
	public ParticleSystem BulletEffect;
	public float FireSpeedMultiplier;
	public float AttackPowerMultiplier;
	public ParticleSystem DurationEffect;
	public float DurationMin;
	public float DurationMax;
	/// <summary>
	/// Buff time earned per absorbed bullet, read from Parameters[0]; it stays 0 without a
	/// parameter.
	/// </summary>
	float _durationPerBullet;
	public ParticleSystem AbsorbEffect;

	/// <summary>
	/// Tracks how long the party buff still runs; it ticks on FixedUpdate, and its Active flag
	/// decides between starting and extending the buff.
	/// </summary>
	readonly ActiveTimer _activeTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	#region Preload
	public override IEnumerable<GameResourceEntry> GetPreloadEntries()
	{
		if (AbsorbEffect != null)
		{
			yield return new GameResourceEntry()
			{
				PoolName = "Particle",
				ResourceName = AbsorbEffect.name,
				Prefab = AbsorbEffect.transform,
				Count = 1
			};
		}

		if (BulletEffect != null)
		{
			yield return new GameResourceEntry()
			{
				PoolName = "Particle",
				ResourceName = BulletEffect.name,
				Prefab = BulletEffect.transform,
				Count = 10
			};
		}

		if (UseEffect != null)
		{
			yield return new GameResourceEntry()
			{
				PoolName = "Particle",
				ResourceName = UseEffect.name,
				Prefab = UseEffect.transform,
				Count = 10
			};
		}

		if (DurationEffect != null)
		{
			// Five pooled copies of the duration effect, which is re-emitted on party members
			// while the buff lasts.
			yield return new GameResourceEntry()
			{
				PoolName = "Particle",
				ResourceName = DurationEffect.name,
				Prefab = DurationEffect.transform,
				Count = 5
			};
		}
	}
	#endregion

	#region Methods
	protected override void OnInit()
	{
		if (Parameters.Length > 0)
		{
			_durationPerBullet = Parameters[0];
		}
		_tweeners = new List<Tweener>();
	}
	protected override void Executed()
	{
		// Reset per cast so duration totals count only this cast's bullets.
		_absorbedCount = 0;
		StartCoroutine(ProcessSkill());

		if (AbsorbEffect != null)
		{
			ParticleUtil.Spawn(ParticleCategory.Skill, AbsorbEffect, AbsorbEffectPosition, Quaternion.identity, "Mid", true);
		}
	}

	void FixedUpdate()
	{
		if (_tweeners == null || !_tweeners.Any())
			return;

		bool _over = true;
		foreach (Tweener tweener in _tweeners)
		{
			if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
				continue;

			_over = false;

			if (tweener.MoveStartTime > Time.fixedTime)
				continue;

			float _ratio = 0;
			if (tweener.TweenVar.elapsed < tweener.TweenVar.duration)
			{
				_ratio = tweener.TweenVar.Update(Time.fixedDeltaTime, true);
			}
			// The end point is re-read each step so the particle follows its moving character.
			tweener.Effect.transform.position = tweener.InitPos + (tweener.Target.transform.position - tweener.InitPos) * _ratio;

			if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
			{
				ParticleUtil.Despawn(tweener.Effect);

				_absorbedCount++;
				// Total buff time earned by the bullets that have arrived so far in this cast.
				float _lastDuration = _absorbedCount * _durationPerBullet;

				// First arrival, or any arrival after the buff has run out: the buff starts at
				// DurationMin regardless of the bullet count.
				if (!_activeTimer.Active)
				{
					_activeTimer.Start(DurationMin);

					foreach (GameCharacter character in Controller.Party.GetCharacters())
					{
						ConditionItem<CharacterCondition> _fireSpeedItem = character.GetCondition(CharacterCondition.AttackSpeed);
						ConditionItem<CharacterCondition> _attackPowerItem = character.GetCondition(CharacterCondition.AttackPower);
						// Both conditions get DurationMin, so they end together with the timer.
						_fireSpeedItem.Set(FireSpeedMultiplier, DurationMin);
						_attackPowerItem.Set(AttackPowerMultiplier, DurationMin);

						character.Animator.PlayBuff(DurationMin);
					}

					if (UseEffect != null)
					{
						foreach (GameCharacter character in Controller.Party.GetCharacters())
						{
							ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, character.transform, "Near", true, true);
						}
					}

					if (DurationEffect != null)
					{
						// The duration effect is re-emitted on every party member for as long as
						// _activeTimer runs.
						StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(DurationEffect, _activeTimer, Controller.Party.GetCharacters()
											.Select(c => c.transform), t => ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect, t, "Near", true, true)));
					}
				}
				else if (_lastDuration > DurationMin && _lastDuration - _durationPerBullet < DurationMax)
				{
					float _durationAdd = _durationPerBullet;
					// Partial last step: with 2.5 per bullet, DurationMin 3 and DurationMax 6, the
					// third bullet brings the total to 7.5 and adds only 6 − 5 = 1.
					if (_lastDuration - _durationPerBullet < DurationMax && _lastDuration > DurationMax)
					{
						_durationAdd = DurationMax - (_lastDuration - _durationPerBullet);
					}

					// Restarts the timer from its remaining time plus the addition, so the
					// extension stacks on what is left.
					_activeTimer.Start(_activeTimer.RemainTime + _durationAdd);

					foreach (GameCharacter character in Controller.Party.GetCharacters())
					{
						ConditionItem<CharacterCondition> _fireSpeedItem = character.GetCondition(CharacterCondition.AttackSpeed);
						ConditionItem<CharacterCondition> _attackPowerItem = character.GetCondition(CharacterCondition.AttackPower);
						// Each condition is extended from its own remaining time by the same
						// amount.
						_fireSpeedItem.Set(FireSpeedMultiplier, _fireSpeedItem.RemainTime + _durationAdd);
						_attackPowerItem.Set(AttackPowerMultiplier, _attackPowerItem.RemainTime + _durationAdd);

						character.Animator.PlayBuff(_activeTimer.RemainTime);
					}
				}
			}
		}

		if (_over)
		{
			_tweeners.Clear();
		}
	}

	IEnumerator ProcessSkill()
	{
		foreach (Vector2 target in Targets)
		{
			Vector2 _min = target - TargetAreaSize;
			Vector2 _max = target + TargetAreaSize;

			BulletBase[] _bullets = Controller.WaveManager.GetSpawnedBullets()
											.Where(b => b.Collision.Layer == CollisionLayer.Enemy
													&& b.transform.position.x >= _min.x
													&& b.transform.position.x <= _max.x
													&& b.transform.position.z >= _min.y
													&& b.transform.position.z <= _max.y)
											.ToArray();
			// The party snapshot is taken per area, so characters are chosen from the party as it
			// is when that area is scanned.
			GameCharacter[] _characters = Controller.Party.GetCharacters().ToArray();

			foreach (var bullet in _bullets)
			{
				AbsorbBullet(bullet, _characters[Random.Range(0, _characters.Length)]);
			}
			// Waits TargetInterval on fixed steps before the next area.
			yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(TargetInterval));
		}
	}

	private void AbsorbBullet(BulletBase bullet, GameCharacter target)
	{
		ParticleSystem _particle = ParticleUtil.Spawn(ParticleCategory.Skill, BulletEffect, bullet.transform, "Mid", false, false);

		float _time = Random.Range(MoveDurationRange.x, MoveDurationRange.y);
		_tweeners.Add(new Tweener()
		{
			Effect = _particle,
			TweenVar = new TweenVar(0, 1, _time, EaseType.EaseInBack),
			InitPos = _particle.transform.position,
			Target = target,
			MoveStartTime = Time.fixedTime + MoveDelay,
		});

		// The bullet leaves play as soon as its particle has been spawned.
		bullet.Despawn(false);
	}

	#endregion
	#region Internal Types
	/// <summary>
	/// Per-particle flight state; the particle starts moving at MoveStartTime and lerps from
	/// InitPos to Target's current position.
	/// </summary>
	class Tweener
	{
		public ParticleSystem Effect;
		public TweenVar TweenVar;
		public Vector3 InitPos;
		public GameCharacter Target;
		public float MoveStartTime;
	}

	/// <summary>
	/// Number of bullets that have arrived during the current cast.
	/// </summary>
	int _absorbedCount;
	List<Tweener> _tweeners;
	#endregion
}
