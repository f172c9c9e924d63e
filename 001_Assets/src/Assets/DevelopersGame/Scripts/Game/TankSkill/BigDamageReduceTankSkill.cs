/*
 * A tank skill that shrinks one large hit, then waits out a cooldown before it can do so again.
 * For example, a RequireDamageRate of 0.2 with MaxHp 1000 means hits of 200 or more qualify. A hit
 * of 300 with ReduceRate 0.4 becomes 180 and starts the cooldown for the current level.
 */
using GameCommon.Data;
using UnityEngine;

public class BigDamageReduceTankSkill : TankSkillBase
{
    private readonly BigDamageReduceTankSkillDesc _desc;

    private readonly float _requireDamage;

    private readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    private float CoolDown
    {
        get
        {
            return _desc.CoolDown[Level];
        }
    }

    public BigDamageReduceTankSkill(GameCore core, BigDamageReduceTankSkillDesc desc, short level) : base(core, desc, level)
    {
        _desc = desc;
        // The threshold is fixed from MaxHp at construction and does not follow later MaxHp
        // changes.
        _requireDamage = _desc.RequireDamageRate * (int)base.Core.MaxHp;
    }

    public override int? OnDamaged(HitInfo info, int damage)
    {
        if (_coolDownTimer.Active || damage < _requireDamage)
        {
            return null;
        }
        damage = Mathf.FloorToInt(damage * (1f - _desc.ReduceRate));
        _coolDownTimer.Start(CoolDown);
        base.Core.Controller.OnTankStatUsed(TankStatType.REDUCE_BIG_DAMAGE);
        return damage;
    }
}
