/*
 * Applies the monster's damage-up buff once, Delay seconds after the action executes.
 */
using GameCommon.Data;

public class DamageBuffActionBehaviour : MonsterActionBehaviour
{
    private readonly DamageBuffAction _desc;
    private ActiveTimer _delayTimer;

    public DamageBuffActionBehaviour(GameMonster monster, DamageBuffAction desc) : base(monster)
    {
        _desc = desc;
    }

    public override void OnExecute()
    {
        _delayTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Delay);
    }

    public override void OnUpdate()
    {
        if (_delayTimer == null || _delayTimer.Active) {
            return;
        }

        // Clearing the timer keeps the buff from applying again, and the null check also skips
        // updates that come before OnExecute.
        _delayTimer = null;
        Monster.SetDamageUp(_desc.Effect, _desc.Duration, _desc.Power);
    }
}
