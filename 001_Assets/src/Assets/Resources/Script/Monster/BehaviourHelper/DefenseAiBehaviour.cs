/*
 * Periodically puts the monster into a defense condition for Duration. OnSpawned starts the
 * cooldown, so a new monster waits CoolDown before first defending. ProcessAction watches the
 * condition every fixed step while the monster is alive and the duration lasts. The cooldown
 * restarts only after the action ends, so one cycle takes about Duration plus CoolDown.
 */
using System.Collections;
using GameCommon.Data;
using UnityEngine;

public class DefenseAiBehaviour : MonsterAiBehaviour
{
	private readonly DefenseBehaviour _desc;
	private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	public DefenseAiBehaviour(GameMonster monster, DefenseBehaviour desc)
		: base(monster)
	{
		_desc = desc;
	}

	public override void OnSpawned()
	{
		_coolDownTimer.Start(_desc.CoolDown);
	}

	public override bool ReadyToAction()
	{
		return !_coolDownTimer.Active;
	}

	public override IEnumerator ProcessAction()
	{
		GameMonster tempMon = Monster;
		tempMon.SetDefense("Monster_Defence", _desc.Duration);

		var condition = tempMon.GetCondition(MonsterCondition.Defense);
		var durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Duration);

		while (Monster.BasicState != GameMonster.BasicStateType.Dead && durationTimer.Active)
		{
			// If the condition ends before the duration, the "Defeat" animation repeats for the
			// rest of the duration and the loop exits.
			if (!condition.Active)
			{
				yield return CoroutineUtil.WaitForFixedUpdate;

				yield return tempMon.Animator.PlayAnimationOnRepeat("Defeat", () => durationTimer.Active);

				break;
			}

			yield return CoroutineUtil.WaitForFixedUpdate;
		}

		// Restarted here as well as on spawn, so cooldown counts from the end of each defense.
		_coolDownTimer.Start(_desc.CoolDown);
	}
}
