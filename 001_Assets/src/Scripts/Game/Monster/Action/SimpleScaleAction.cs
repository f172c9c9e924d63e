/*
 * Changes the monster's scale linearly toward each pattern's target over that pattern's duration,
 * going through the patterns once in order. When the last timer ends, the scale stops changing.
 * OnStop resets the scale to 1 when the action is cancelled while the monster cannot act.
 */
using System.Linq;

using UnityEngine;

using GameCommon.Data;

public class SimpleScaleActionBehaviour : MonsterActionBehaviour
{
    readonly SimpleScaleAction _desc;
    int _idx;
    readonly ActiveTimer _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    float _targetScale;

    public SimpleScaleActionBehaviour(GameMonster monster, SimpleScaleAction desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnExecute()
    {
        _idx = 0;
        CalcTargetScale();
    }

    public override void OnUpdate()
    {
        if (_durationTimer.Active == false)
        {
            // Once every pattern has been used and the last timer has ended, the scale stays where
            // it is.
            if (_idx >= _desc.Patterns.Length)
                return;

            CalcTargetScale();
        }

        var distance = _targetScale - Monster.Scale;
        // The rate is the remaining difference over the remaining time. For example, going from 1
        // to 2 with 1 s left gives 1 per second, which adds 0.02 in a 0.02 s step.
        var speedF = distance / _durationTimer.RemainTime;

        var moveDuration = Mathf.Min(_durationTimer.RemainTime, Time.fixedDeltaTime);
        // newMaxHp holds this step's scale increment.
        var newMaxHp = speedF * moveDuration;

        Monster.Scale += newMaxHp;
    }

    public override void OnStop()
    {
        if (_desc.RollBackWhenCanceled && Monster.CanAction() == false)
            Monster.Scale = 1f;
    }

    void CalcTargetScale()
    {
        var current = _desc.Patterns[_idx];
        _durationTimer.Start(current.Duration);
        _targetScale = current.Scale;

        _idx++;
    }
}
