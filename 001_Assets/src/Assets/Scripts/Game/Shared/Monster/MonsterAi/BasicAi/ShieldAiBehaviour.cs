/*
 * Gives a monster a shield from spawn that drops after a cooldown followed by a counted-down
 * duration. OnSpawned applies the defense condition and starts the cooldown. When it expires,
 * UpdateAction starts the duration timer, shows a countdown label and launches the coroutine that
 * ends the shield, plays the off animation and clears both timers. Example: CoolDown 5 and
 * Duration 3 give 8 seconds of defense, with the label shown from second 5.
 */
using System.Collections;
using UnityEngine;

public class ShieldAiBehaviour : MonsterAiBehaviour
{
    readonly GameCommon.Data.ShieldBehaviour _desc;

    ActiveTimer _coolDownTimer;
    ActiveTimer _durationTimer;

    public ShieldAiBehaviour(GameMonster monster, GameCommon.Data.ShieldBehaviour desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnSpawned()
    {
        Animator.SetSkin("ShieldOn");
        Monster.SetDefense("Monster_Defence", _desc.CoolDown + _desc.Duration);

        _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.CoolDown);
    }

    private void EndAction()
    {
        Monster.Controller.OnHideCountLabel(Monster.transform);
        _durationTimer = null;
        _coolDownTimer = null;
    }

    protected override void UpdateAction()
    {
        if (_coolDownTimer != null && _coolDownTimer.Active == false)
        {
            // Nulling the cooldown makes this branch run once per spawn, since EndAction also
            // leaves both timers null.
            _coolDownTimer = null;
            _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Duration);
            Monster.StartCoroutine(ProcessShieldOff());

            Monster.Controller.OnShowCountLabel(Monster.transform, _durationTimer, Vector2.one, _desc.CountLabelOffset.ToVector2());
        }
    }

    IEnumerator ProcessShieldOff()
    {
        while (_durationTimer != null && _durationTimer.Active)
        {
            if (Monster.IsDead)
            {
                EndAction();
                yield break;
            }

            if (!Monster.GetCondition(MonsterCondition.Defense).Active)
                // 보호막이 외부 요인에 의해 사라진 경우 해제 액션으로 진행됨
                _durationTimer.Stop();

            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        var shieldOffAnimation = Animator.GetAnimationData("ShieldOff");
        var animationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, shieldOffAnimation.Duration);
        // The off animation repeats until a timer of its own length runs out, and then the default
        // skin is restored.
        yield return Monster.Animator.PlayAnimationOnRepeat("ShieldOff", () => animationTimer.Active);
        Animator.SetSkin("default");

        EndAction();
    }
}
