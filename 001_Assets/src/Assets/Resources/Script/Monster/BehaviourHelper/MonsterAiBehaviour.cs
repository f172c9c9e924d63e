/*
 * Base for monster actions. FixedUpdate runs UpdateAction at most once per UpdateInterval, 0.1
 * seconds by default, using a fixed-update timer. Derived classes override the range check,
 * readiness, the action coroutine and the cooldown multiplier hook. By default a monster is never
 * in range or ready, and its action does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using TemplateTable;
using TemplateTable.Json;
using TrackableData;
using UnityEngine;

public class MonsterAiBehaviour : MonsterMonoBehaviour
{
	private readonly ActiveTimer _updateTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	public MonsterAiBehaviour(GameMonster monster)
		: base(monster)
	{
	}

	public override void FixedUpdate()
	{
		if (_updateTimer.Active)
			return;

		UpdateAction();
		// The timer starts only after an update, so the first FixedUpdate call runs UpdateAction
		// immediately.
		_updateTimer.Start(UpdateInterval());
	}

	protected virtual float UpdateInterval()
	{
		return 0.1f;
	}

	protected virtual void UpdateAction()
	{
	}

	public virtual bool IsActionRange()
	{
		return false;
	}

	public virtual bool ReadyToAction()
	{
		return false;
	}

	public virtual IEnumerator ProcessAction()
	{
		yield break;
	}

	public virtual void OnCoolDownMultiplierChanged(float prev, float current)
	{
	}
}
