/*
 * Gives a monster a melee attack. A box TargetTracker is sized from Range, optionally narrowed to
 * a cone by AngleRange, and polled on the base interval. ProcessAction rechecks range and starts a
 * cooldown scaled by CoolDownMultiplier. It winds up for AttackBackSwingTime, then hits every
 * target the tracker holds at that moment. Cooldown changes rescale any remaining cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class MeleeAiBehaviour : MonsterAiBehaviour
{
	private readonly MeleeBehaviour _desc;
	private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	private readonly TargetTracker _targetTracker;
	private Vector3 _range;
	private bool _isActionRange;

	public MeleeAiBehaviour(GameMonster monster, MeleeBehaviour desc)
		: base(monster)
	{
		_desc = desc;

		var targerLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

		_targetTracker = Go.AddComponent<TargetTracker>();
		_targetTracker.NumberOfTargets = -1;
		_targetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Box;
		_targetTracker.OnPostSortEvent += OnPostSort;
		_targetTracker.TargetLayers = targerLayers;
		
		// With two Range entries, width (x) and depth (z) are each drawn between them once per
		// instance; otherwise the first entry is used as is. For (2,4) and (4,8), one roll could
		// give width 3 and depth 6.
		_range = _desc.Range.Length > 1 ? new Vector3(UnityEngine.Random.Range(_desc.Range[0].X, _desc.Range[1].X), 0, UnityEngine.Random.Range(_desc.Range[0].Y, _desc.Range[1].Y)) : new Vector3(_desc.Range[0].X, 0, _desc.Range[0].Y);
		// Range is given as half extents; offsetting by half the depth on z makes the box span z
		// from 0 to the full depth. With depth 6 the box runs from 0 to 6.
		_targetTracker.Range = _range * 0.5f;
		_targetTracker.PerimeterPositionOffset = new Vector3(0, 0, _range.z * 0.5f);
	}

	public override void OnSpawned()
	{
		_isActionRange = false;
		_coolDownTimer.Stop();
	}

	private IEnumerable<Targetable> OnPostSort(IEnumerable<Targetable> targets)
	{
		// Keeps targets within half of AngleRange of the forward direction on either side;
		// AngleRange 90 allows 45 degrees each way. With no angle set, all tracked targets pass.
		if (_desc.AngleRange != null)
			return targets.Where(t => _desc.AngleRange.HasValue && Vector3.Angle(t.transform.position - Transform.position, Transform.forward) < _desc.AngleRange.Value * 0.5f);

		return targets;
	}

	protected override void UpdateAction()
	{
		CheckAttackRange();
	}

	private bool CheckAttackRange()
	{
		_isActionRange = _targetTracker.AnyTargets();
		return _isActionRange;
	}
	
	public override bool IsActionRange()
	{
		// Reports range only for monsters with HoldOnTargeting set, while ReadyToAction ignores
		// that flag.
		return _isActionRange && _desc.HoldOnTargeting;
	}

	public override bool ReadyToAction()
	{
		return _isActionRange && !_coolDownTimer.Active;
	}

	public override IEnumerator ProcessAction()
	{
		if (!CheckAttackRange())
			yield break;

		// AttackCoolDown 2 with CoolDownMultiplier 0.5 gives a 1 second cooldown.
		_coolDownTimer.Start(_desc.AttackCoolDown * Monster.CoolDownMultiplier);

		Monster.OnAttackEvent(_range.z, _desc.AttackBackSwingTime);

		yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.AttackBackSwingTime, Monster.CanAction));

		if (!Monster.CanAction())
			yield break;

		// Targets are read after the wind-up, so those that left the box meanwhile are not hit.
		foreach (var target in _targetTracker.Targets)
			target.OnHit(Go, new HitInfo { Monster = Monster, Damage = _desc.AttackDamage * Monster.DamageMultiplier, Element = Monster.Element, WeaponSoundType = Monster.Descriptor.WeaponSoundType });

		Monster.OnAttackedEvent();
	}

	public override void OnCoolDownMultiplierChanged(float prev, float current)
	{
		// Rescales the time left by the ratio of multipliers: 2 seconds left, going from 1 to 0.5,
		// restarts the timer at 1 second.
		if (_coolDownTimer.Active)
			_coolDownTimer.Start(_coolDownTimer.RemainTime * current / prev);
	}
}
