/*
 * A monster AI behaviour that charges up and then rushes at a target found in a box in front of
 * it. The constructor builds a nested behaviour by reflection and sets up the target tracker.
 * UpdateAction refreshes the action-range flag. ProcessAction then runs the charge: a red tint,
 * the Charge animation and forced Rage, an optional rush in along -z, the nested behaviour's
 * actions, and an optional rush back. The cooldown timer gates the next attempt.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class ChargeRushAiBehaviour : MonsterAiBehaviour
{
	private readonly ChargeRushBehaviour _desc;
	private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	private readonly MonsterAiBehaviour _aiBehaviour;
	private readonly TargetTracker _targetTracker;
	private readonly Targetable _target;
	private readonly ActiveTimer _chargeTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	private bool _isActionRange;

	public ChargeRushAiBehaviour(GameMonster monster, ChargeRushBehaviour desc)
		: base(monster)
	{
		_desc = desc;

		var assem = Assembly.GetExecutingAssembly();
		var classType = assem.GetType(_desc.Behaviour.GetComponentName());
		
		// Builds the type named by the descriptor, passing (monster, descriptor). If the result is
		// not a MonsterAiBehaviour, the error is logged and _aiBehaviour stays null, so the action
		// phase is skipped.
		var behaviour = Activator.CreateInstance(classType, monster, _desc.Behaviour) as MonsterAiBehaviour;
		if (behaviour == null)
			G.Logger.Error("Behaviour Class 생성에 실패했습니다, " + _desc.Behaviour.GetComponentName());

		_aiBehaviour = behaviour;



		var targerLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

		_targetTracker = Go.AddComponent<TargetTracker>();
		_targetTracker.NumberOfTargets = -1;
		_targetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Box;
		_targetTracker.TargetLayers = targerLayers;

		// With two entries, x and z are each picked at random between the entries, e.g. (2,4) and
		// (2,8) gives x=2 and z in 4..8. Otherwise Range[0] is used as is.
		var range = _desc.Range.Length > 1 ? new Vector3(UnityEngine.Random.Range(_desc.Range[0].X, _desc.Range[1].X), 0, UnityEngine.Random.Range(_desc.Range[0].Y, _desc.Range[1].Y)) : new Vector3(_desc.Range[0].X, 0, _desc.Range[0].Y);

		_targetTracker.Range = range * 0.5f;
		// Moves the box centre forward by half the chosen depth.
		_targetTracker.PerimeterPositionOffset = new Vector3(0, 0, range.z * 0.5f);

		_target = monster.GetComponent<Targetable>();
	}

	public override void OnSpawned()
	{
		// Clears state so a respawned monster starts with no cooldown or pending charge.
		_isActionRange = false;
		_coolDownTimer.Stop();
		_chargeTimer.Stop();
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if (_aiBehaviour != null && _aiBehaviour.Enabled)
			_aiBehaviour.FixedUpdate();
	}

	protected override void UpdateAction()
	{
		CheckAttackRange();
	}

	private void CheckAttackRange()
	{
		// True only when the tracker holds a target and no cooldown is running.
		_isActionRange = _targetTracker.AnyTargets() && !_coolDownTimer.Active;
	}
	
	public override bool IsActionRange()
	{
		return _isActionRange;
	}

	public override bool ReadyToAction()
	{
		return _isActionRange;
	}

	public override IEnumerator ProcessAction()
	{
		// Takes a snapshot so the tracker's target set can change without affecting this run.
		var targets = _targetTracker.Targets.ToArray();
		if(!targets.Any() || _coolDownTimer.Active)
		{
			_isActionRange = false;
			yield break;
		}

		yield return Monster.StartCoroutine(ProcessChargeAction(targets.First()));

		// Runs whether the charge finished or was cut short by CanAction failing. Because an
		// interrupted charge skips its own cleanup, Rage and the tint are reset here as well.
		_coolDownTimer.Start(_desc.CoolDown);
		Monster.GetCondition(MonsterCondition.Rage).SetForceActive(false);

		if (Monster.BasicState != GameMonster.BasicStateType.Dead)
			Animator.SetColor(Color.clear);
			
	}

	private IEnumerator ProcessChargeAction(Targetable target)
	{
		// This is the gap from the monster's near edge to the target's far edge plus RushOffset.
		// For example, monster z=10 and target z=3, both with size.y=2, and offset 1: 9-(4+1)=4,
		// so the monster rushes 4 in and 4 back. A gap of zero or less means no movement.
		var diff = Transform.position.z - _target.CollisionSize.y * 0.5f - (target.transform.position.z + target.CollisionSize.y * 0.5f + _desc.RushOffset);
		var targetDist = diff <= 0 ? 0 : Mathf.Abs(diff);

		Animator.PlayAnimation("Charge", true);
		Monster.GetCondition(MonsterCondition.Rage).SetForceActive(true);

		Animator.SetColor(new Color(1, 0, 0, 0));
		Animator.SetColorTransition(new Color(1,0,0,0.5f), _desc.ChargeDuration);

		yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.ChargeDuration, Monster.CanAction));

		Animator.StopAnimation();

		if (!Monster.CanAction())
			yield break;

		if (_desc.RushMove)
		{
			yield return Monster.StartCoroutine(ProcessRush(-targetDist, _desc.RushInDuration, EaseType.Linear));

			if (!Monster.CanAction())
				yield break;
		}
		
		if (_aiBehaviour != null)
		{
			for (var i = 0; i < _desc.ActionCount; ++i)
			{
				yield return Monster.StartCoroutine(_aiBehaviour.ProcessAction());

				if (!Monster.CanAction())
					yield break;

				yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.ActionDelay));

				if (!Monster.CanAction())
					yield break;
			}
		}

		Monster.GetCondition(MonsterCondition.Rage).SetForceActive(false);
		Animator.SetColor(Color.clear);

		if(_desc.RushMove)
			yield return Monster.StartCoroutine(ProcessRush(targetDist, _desc.RushOutDuration, EaseType.Linear));
	}

	private IEnumerator ProcessRush(float velocity, float duration, EaseType ease)
	{
		// The velocity argument is the total distance. Each fixed step adds the tween's change
		// since the last step, so the steps sum to it.
		var tweenvar = new TweenVar(0, velocity, duration, ease);

		var prevVar = tweenvar.value;

		while (tweenvar.elapsed < tweenvar.duration)
		{
			var value = tweenvar.Update(Time.fixedDeltaTime, true);
			var direction = Vector3.forward;

			Monster.Position += direction * (value - prevVar);

			prevVar = value;

			yield return CoroutineUtil.WaitForFixedUpdate;

			if (!Monster.CanAction())
				yield break;
		}
	}
}
