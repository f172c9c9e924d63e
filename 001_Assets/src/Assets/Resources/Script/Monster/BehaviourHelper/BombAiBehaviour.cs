/*
 * Drives a self-destructing monster. A sphere TargetTracker on the monster's GameObject watches
 * the layers listed in Targets within Range. UpdateAction, run on the base class interval, caches
 * whether any target is inside. ProcessAction rechecks, winds up for AttackBackSwingTime and then
 * destroys the monster itself. It skips the destruction if the monster can no longer act after the
 * wind-up.
 */
using System.Collections;
using GameCommon.Data;
using UnityEngine;

public class BombAiBehaviour : MonsterAiBehaviour
{
	private readonly BombBehaviour _desc;
	private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	private readonly TargetTracker _detectTargetTracker;
	private bool _isActionRange;

	public BombAiBehaviour(GameMonster monster, BombBehaviour desc)
		: base(monster)
	{
		_desc = desc;

		var targerLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

		_detectTargetTracker = Go.AddComponent<TargetTracker>();
		_detectTargetTracker.NumberOfTargets = -1;
		_detectTargetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Sphere;
		_detectTargetTracker.TargetLayers = targerLayers;
		_detectTargetTracker.Range = new Vector3(_desc.Range, _desc.Range, 0);
	}

	public override void OnSpawned()
	{
		_isActionRange = false;
		_coolDownTimer.Stop();
	}

	protected override void UpdateAction()
	{
		_isActionRange = _detectTargetTracker.AnyTargets();
	}

	public override bool IsActionRange()
	{
		return _isActionRange;
	}

	public override bool ReadyToAction()
	{
		return IsActionRange() && !_coolDownTimer.Active;
	}

	public override IEnumerator ProcessAction()
	{
		// Refreshes the cached flag at once, since it may be up to one update interval old when
		// the action begins.
		UpdateAction();

		if (!IsActionRange())
			yield break;

		// The cooldown equals the wind-up, so a wind-up that gets interrupted can be retried right
		// after it.
		_coolDownTimer.Start(_desc.AttackBackSwingTime);

		Monster.OnAttackEvent();

		yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.AttackBackSwingTime, Monster.CanAction));

		if (!Monster.CanAction())
			yield break;

		Monster.OnAttackedEvent();
		// Destruction follows OnAttackedEvent, so attack listeners run before the monster is
		// removed.
		Monster.TryDestroy(false, true);
	}
}
