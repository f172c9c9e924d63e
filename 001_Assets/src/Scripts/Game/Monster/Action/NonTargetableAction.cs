/*
 * Makes the monster temporarily untargetable by turning its collision off and later back on.
 * OnExecute starts a delay timer, and OnUpdate polls it each tick. When the delay ends, OnUpdate
 * disables collision and starts a duration timer; when that ends, it re-enables collision. OnStop
 * re-enables collision unless the monster is dead, so an interrupted action does not leave it
 * untouchable.
 */
using UnityEngine;

using GameCommon.Data;

public class NonTargetableActionBehaviour : MonsterActionBehaviour
{
    readonly NonTargetableAction _desc;

    ActiveTimer _delayTimer;
    ActiveTimer _durationTimer;
    
    public NonTargetableActionBehaviour(GameMonster monster, NonTargetableAction desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnExecute()
    {
        _delayTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Delay);
    }

    public override void OnUpdate()
    {
        if (_delayTimer != null && _delayTimer.Active == false)
        {
            // Nulling the timer makes this branch run once per execution.
            _delayTimer = null;
            _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Duration);

            Monster.Collision.SetEnable(false);
        }

        if (_durationTimer != null && _durationTimer.Active == false)
        {
            _durationTimer = null;
            Monster.Collision.SetEnable(true);
        }
    }

    public override void OnStop()
    {
        if (Monster.BasicState != GameMonster.BasicStateType.Dead)
        {
            Monster.Collision.SetEnable(true);
        }
    }
}
