/*
 * Once the action's delay timer runs out, sets the wave manager's scroll scale to the configured
 * value. Nulling the timer makes this happen only once per execution.
 */
using UnityEngine;

using GameCommon.Data;


public class ScrollScaleActionBehaviour : MonsterActionBehaviour
{
    readonly ScrollScaleAction _desc;
    
    ActiveTimer _delayTimer;

    public ScrollScaleActionBehaviour(GameMonster monster, ScrollScaleAction desc)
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

            Monster.Controller.WaveManager.SetScrollScale(_desc.Scale);
        }
    }
}
