/*
 * Turns the controller's warning display on after the configured delay and off after the
 * configured duration. OnUpdate polls the two timers in sequence and nulls each one once it fires.
 * OnStop always calls the disable, so an interrupted action clears the warning even if it was
 * never enabled.
 */
using UnityEngine;

using GameCommon.Data;

public class WarningSplashActionBehaviour : MonsterActionBehaviour
{
    readonly WarningSplashAction _desc;
    ActiveTimer _delayTimer;
    ActiveTimer _durationTimer;

    public WarningSplashActionBehaviour(GameMonster monster, WarningSplashAction desc)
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
            _delayTimer = null;
            _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Duration);

            Monster.Controller.OnWarningEnable();
        }

        if (_durationTimer != null && _durationTimer.Active == false)
        {
            _durationTimer = null;
            
            Monster.Controller.OnWarningDisable();
        }
    }

    public override void OnStop()
    {
        Monster.Controller.OnWarningDisable();
    }
}
