/*
 * Pulls enemy bullets out of set areas and turns each one into a cooldown cut for the party's
 * active skills. Executed starts ProcessSkill, which visits each target area in turn,
 * TargetInterval apart. Each enemy bullet found there is despawned and replaced by a particle
 * aimed at a random party member. FixedUpdate moves these particles along their own Tweener
 * records in the shared _tweeners list. Each arrival lowers every active skill's cooldown, within
 * a running total capped at ReduceMax.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Game/Skill/BulletCoolDownReduceSkill")]
public class BulletCoolDownReduceSkill : SkillBase
{
	public float MoveDelay;
	public Vector2 MoveDurationRange;
	public Vector2[] Targets;
	public Vector2 TargetAreaSize;
	public float TargetInterval;
	public Vector3 AbsorbEffectPosition;
	public ParticleSystem BulletEffect;
	public float ReduceMin;
	public float ReduceMax;
	float _reducePerBullet;
	private bool _isFirstReduce;
	private float _reduceResult;
	public ParticleSystem AbsorbEffect;
	private List<Tweener> _tweeners;

	#region Preload
	/// <summary>
	/// Reserves one absorb effect, plus ten each of the bullet and use effects, since many bullets
	/// can be in flight at once.
	/// </summary>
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
	}
	#endregion
	#region Methods
	protected override void OnInit()
	{
		if (Parameters.Length > 0)
		{
			// Without a parameter the per-bullet amount stays 0, so only the first arrival cuts
			// any cooldown.
			_reducePerBullet = Parameters[0];
		}
		_tweeners = new List<Tweener>();
	}
	protected override void Executed()
	{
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
			// Finished entries are skipped, so an arrival grants its reduction and despawns its
			// effect only once.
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

			Vector3 _currTargetPos = tweener.InitPos;
			float _setPosX = tweener.Effect.transform.position.x;

			Vector3 _targetPos = tweener.Target.transform.position;

			// Rescales the start x in proportion to how far the target moved since the last step,
			// so the path keeps following a moving character; InitX then stores the target's new
			// x.
			tweener.InitPos = new Vector3(_setPosX - (_setPosX - _targetPos.x) * (_setPosX - _currTargetPos.x) / (_setPosX - tweener.InitX)
												, _currTargetPos.y, _currTargetPos.z);
			tweener.InitX = _targetPos.x;
			tweener.Effect.transform.position = tweener.InitPos + (_targetPos - tweener.InitPos) * _ratio;

			if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
			{
				ParticleUtil.Despawn(tweener.Effect);

				// The first arrival grants ReduceMin and later ones add _reducePerBullet up to
				// ReduceMax. With min 2, per bullet 1 and max 3.5, arrivals give 2, 1, 0.5 and
				// then nothing.
				if (_isFirstReduce)
				{
					ReduceCoolDown(ReduceMin);
					_reduceResult = ReduceMin;
					_isFirstReduce = false;
				}
				else
				{
					if (_reduceResult < ReduceMax)
					{
						if (_reduceResult + _reducePerBullet > ReduceMax)
						{
							ReduceCoolDown(ReduceMax - _reduceResult);
							_reduceResult = ReduceMax;
						}
						else
						{
							ReduceCoolDown(_reducePerBullet);
							_reduceResult += _reducePerBullet;
						}
					}
				}

				if (UseEffect != null)
				{
					ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, tweener.Target.transform, "Near", true, true);
				}
			}
		}

		// Entries that finish this step had already set _over to false, so the list is cleared on
		// a later step.
		if (_over)
		{
			_tweeners.Clear();
		}
	}

	IEnumerator ProcessSkill()
	{
		GameCharacter[] _characters = Controller.Party.GetCharacters().ToArray();
		// Resets the reduction total for each cast.
		_isFirstReduce = true;
		_reduceResult = 0;
		foreach (Vector2 target in Targets)
		{
			// Bullets are matched in an axis-aligned box of half-size TargetAreaSize, with the
			// Vector2's y compared against world z.
			Vector2 _min = target - TargetAreaSize;
			Vector2 _max = target + TargetAreaSize;

			BulletBase[] _bullets = Controller.WaveManager.GetSpawnedBullets()
											.Where(b => b.Collision.Layer == CollisionLayer.Enemy
													&& b.transform.position.x >= _min.x
													&& b.transform.position.x <= _max.x
													&& b.transform.position.z >= _min.y
													&& b.transform.position.z <= _max.y)
											.ToArray();

			foreach (var bullet in _bullets)
			{
				AbsorbBullet(bullet, _characters[Random.Range(0, _characters.Length)]);
			}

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
			InitX = target.transform.position.x,
			Target = target,
			MoveStartTime = Time.fixedTime + MoveDelay,
		});

		bullet.Despawn(false);
	}

	private void ReduceCoolDown(float reduceTime)
	{
		foreach (GameCharacter character in Controller.Party.GetCharacters().Where(p => p.ActiveSkill != null))
		{
			character.ActiveSkill.SetCoolDownReduce(reduceTime);
		}
	}
	#endregion
	#region Internal Types
	class Tweener
	{
		public ParticleSystem Effect;
		public TweenVar TweenVar;
		public Vector3 InitPos;
		public float InitX;
		public GameCharacter Target;
		public float MoveStartTime;
	}
	#endregion
}
