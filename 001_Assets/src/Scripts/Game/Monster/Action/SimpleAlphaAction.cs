/*
 * Steps the monster's alpha through the configured patterns in order. Each pattern is one linear
 * transition lasting its Duration, and the next starts when the duration timer ends. After the
 * last pattern, updates do nothing further.
 */
using UnityEngine;
using Holoville.HOTween.Core;
using Easing = Holoville.HOTween.Core.Easing;

using GameCommon.Data;

public class SimpleAlphaActionBehaviour : MonsterActionBehaviour
{
    readonly SimpleAlphaAction _desc;
    int _idx;
    readonly ActiveTimer _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    

    public SimpleAlphaActionBehaviour(GameMonster monster, SimpleAlphaAction desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnExecute()
    {
        _idx = 0;
        CalcTargetAlpha();
    }

    public override void OnUpdate()
    {
        if (_idx >= _desc.Patterns.Length)
            return;

        if (_durationTimer.Active == false)
            CalcTargetAlpha();
    }

    public override void OnStop()
    {
        // Only when cancelled while the monster cannot act does this snap alpha back to fully
        // opaque, using a zero-length transition.
        if (_desc.RollBackWhenCanceled && Monster.CanAction() == false)
            Animator.SetAlphaTransition(1f, 0f);
    }

    /// <summary>
    /// Patterns must be non-empty, because OnExecute calls this without checking.
    /// </summary>
    void CalcTargetAlpha()
    {
        var current = _desc.Patterns[_idx];
        _durationTimer.Start(current.Duration);

        Animator.SetAlphaTransition(current.Alpha, current.Duration, 0f, Easing.Linear.EaseNone);

        _idx++;
    }
}
