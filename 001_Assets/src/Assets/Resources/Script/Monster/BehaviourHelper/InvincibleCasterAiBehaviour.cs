/*
 * Shields nearby monsters. It is ready when any monster matching MonsterPredicate is within
 * CastRadius and the cooldown is idle. After CastTime, ProcessAction gives the caster the Defense
 * condition for Duration and starts the duration timer. While that timer runs and the caster's own
 * Defense holds, FixedUpdate extends Defense on every matching monster in range and tints it.
 * Shield particles are respawned for the whole duration.
 */
using System.Collections;
using System.Linq;
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

public class InvincibleCasterAiBehaviour : MonsterAiBehaviour
{
	private readonly InvincibleCasterBehaviour _desc;
	private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	private readonly ActiveTimer _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	public InvincibleCasterAiBehaviour(GameMonster monster, InvincibleCasterBehaviour desc)
		: base(monster)
	{
		_desc = desc;
	}

	public override void OnSpawned()
	{
		_coolDownTimer.Stop();
		_durationTimer.Stop();
	}

	private bool IsDetectTargets()
	{
		CollisionInfo[] results;
		int resultCount;

		CollisionManager.QueryByCircle(CollisionLayer.Enemy, Transform.position.x, Transform.position.z, _desc.CastRadius, 1, CollisionPredicate.MonsterPredicate, out results, out resultCount);

		return resultCount > 0;
	}

	public override bool ReadyToAction()
	{
		return IsDetectTargets() && !_coolDownTimer.Active;
	}

	/// <summary>
	/// Replaces the base FixedUpdate, so the throttled UpdateAction cycle does not run for this
	/// behaviour.
	/// </summary>
	public override void FixedUpdate()
	{
		if (!_durationTimer.Active)
			return;

		// If the caster's own Defense ends early, the aura stops for others even while the
		// duration timer still runs.
		if (!Monster.GetCondition(MonsterCondition.Defense).Active)
			return;

		CollisionInfo[] results;
		int resultCount;

		CollisionManager.QueryByCircle(CollisionLayer.Enemy, Transform.position.x, Transform.position.z, _desc.CastRadius, -1, CollisionPredicate.MonsterPredicate, out results, out resultCount);

		if (resultCount <= 0)
			return;

		foreach (var monster in results.Take(resultCount).Select(t => t.Go.GetComponent<GameMonster>()))
		{
			// Extends Defense by just one fixed step each tick, so other monsters keep it only
			// while the aura keeps renewing it.
			monster.GetCondition(MonsterCondition.Defense).SetIfLongerThan(Time.fixedDeltaTime);

			// A blue tint at 0.4 alpha, then a transition toward clear, marks each shielded
			// monster on every tick it is renewed.
			monster.Animator.SetColor(new Color(0, 0, 1, 0.4f));
			monster.Animator.SetColorTransition(Color.clear, 0.5f, 0.1f);
		}
	}

	public override IEnumerator ProcessAction()
	{
		// Started at cast begin, so an interrupted cast still spends the cooldown.
		_coolDownTimer.Start(_desc.CastCoolDown);

		Monster.OnAttackEvent();

		// 캐스팅 
		yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.CastTime, Monster.CanAction));

		if (!Monster.CanAction())
			yield break;

		// The caster's Defense is set before the timer starts, so FixedUpdate sees both active on
		// its next step.
		Monster.GetCondition(MonsterCondition.Defense).SetIfLongerThan(_desc.Duration);
		_durationTimer.Start(_desc.Duration);

		var particlePool = PoolManager.Pools["Particle"];
		var particlePrefab = particlePool.prefabs["Monster_SkillImmuneShield"].GetComponent<ParticleSystem>();

		Monster.StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(particlePrefab, _desc.Duration, () =>
		{
			var particle = ParticleUtil.Spawn(ParticleCategory.Monster, particlePrefab, Transform, "Mid", true);
			ParticleUtil.SetSizeScale(particle, "Monster_SkillImmuneShield", _desc.EffectScale);

			return particle;
		}));

		Monster.OnAttackedEvent();
	}
}
