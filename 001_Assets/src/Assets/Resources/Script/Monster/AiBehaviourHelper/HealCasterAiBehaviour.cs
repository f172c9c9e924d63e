/*
 * Heals wounded monsters in the Enemy collision layer around the caster. A monster counts as
 * wounded when it is active and its Hp is below MaxHp. ReadyToAction needs such a monster within
 * CastRadius, or ForceCast set, and an idle cooldown timer. ProcessAction starts a cooldown that
 * grows after every cast, plays the cast effects and waits CastTime. It then heals each wounded
 * monster found by a fresh query. OnSpawned clears both the timer and the growth.
 */
using System.Collections;
using System.Linq;
using GameCommon.Data;

public class HealCasterAiBehaviour : MonsterAiBehaviour
{
	private readonly HealCasterBehaviour _desc;
	private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	/// <summary>
	/// Extra cooldown added on top of CastCoolDown; it grows by CastCoolDownIncrease with every
	/// cast until OnSpawned resets it.
	/// </summary>
	private float _coolDownIncrease;

	public HealCasterAiBehaviour(GameMonster monster, HealCasterBehaviour desc)
		: base(monster)
	{
		_desc = desc;
			
	}

	/// <summary>
	/// Kept in a static field so each query passes the same delegate instance instead of converting
	/// the method group on every call.
	/// </summary>
	private static readonly System.Func<CollisionInfo, bool> Predicate = PredicateFunc;

	public override void OnSpawned()
	{
		_coolDownTimer.Stop();
		_coolDownIncrease = 0.0f;
	}

	/// <summary>
	/// Rejects missing, inactive or non-GameMonster objects, so only monsters that can actually
	/// take healing are detected or healed.
	/// </summary>
	private static bool PredicateFunc(CollisionInfo info)
	{
		if (info.Go == null)
			return false;

		if (!info.Go.activeSelf)
			return false;

		var enemy = info.Go.GetComponent<GameMonster>();

		if (enemy == null)
			return false;

		return enemy.Hp < enemy.MaxHp;
	}

	private bool IsDetectTargets()
	{
		CollisionInfo[] results;
		int resultCount;

		CollisionManager.QueryByCircle(CollisionLayer.Enemy, Transform.position.x, Transform.position.z, _desc.CastRadius, 1, Predicate, out results, out resultCount);

		// Only whether at least one match exists matters here; which monster it is does not.
		return resultCount > 0;
	}

	public override bool ReadyToAction()
	{
		// With ForceCast the target check is skipped, so the caster casts whenever the cooldown
		// ends, even with no one to heal.
		return (_desc.ForceCast || IsDetectTargets()) && !_coolDownTimer.Active;
	}

	public override IEnumerator ProcessAction()
	{
		// With CastCoolDown 10 and CastCoolDownIncrease 2, successive casts are followed by 10,
		// 12, 14 seconds of cooldown. The timer starts before the cast time, so a cancelled cast
		// still spends it.
		_coolDownTimer.Start(_desc.CastCoolDown + _coolDownIncrease);
		_coolDownIncrease += _desc.CastCoolDownIncrease;

		Monster.OnAttackEvent();
		ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Heal_Use", Transform, "Mid", false);

		var activeEff = ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Heal_Active", Transform, "Mid", true);
		ParticleUtil.SetSizeScale(activeEff, "Monster_Heal_Active", _desc.EffectScale);

		yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.CastTime, Monster.CanAction));


		// If the monster lost the ability to act during the cast, no one is healed, though the
		// cooldown and its growth already applied.
		if (!Monster.CanAction())
			yield break;

		CollisionInfo[] results;
		int resultCount;

		// The query is repeated after the cast time so healing goes to the monsters wounded and in
		// range now, not those seen at detection.
		CollisionManager.QueryByCircle(CollisionLayer.Enemy, Transform.position.x, Transform.position.z, _desc.CastRadius, -1, Predicate, out results, out resultCount);

		// Only the first resultCount entries of results are valid matches.
		foreach (var monster in results.Take(resultCount).Select(t => t.Go.GetComponent<GameMonster>()))
		{
			monster.HealByPercent(_desc.HealPercent);

			var eff = ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Heal_Target", monster.transform, "Near", false);
			ParticleUtil.SetSizeScale(eff, "Monster_Heal_Target", monster.Descriptor.GetEffectScale());
		}

		AudioController.Play("Monster_Healer");

		Monster.OnAttackedEvent();
	}
}
