/*
 * Heals the monster by a percentage and plays its visual effects. The heal and the effects each
 * have their own delay, and both timers start together in OnExecute. OnUpdate polls both timers
 * and nulls each one once it fires, so each happens once per execution. Their order depends only
 * on the two delays.
 */
using UnityEngine;
using PathologicalGames;

using GameCommon.Data;

public class SelfHealActionBehaviour : MonsterActionBehaviour
{
    readonly SelfHealAction _desc;

    ActiveTimer _healTimer;
    ActiveTimer _effectTimer;

    public SelfHealActionBehaviour(GameMonster monster, SelfHealAction desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnExecute()
    {
        _healTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.HealDelay);
        _effectTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.EffectDelay);
    }

    public override void OnUpdate()
    {
        if (_healTimer != null && _healTimer.Active == false)
        {
            _healTimer = null;

            Monster.HealByPercent(_desc.HealPercent);
        }

        if (_effectTimer != null && _effectTimer.Active == false)
        {
            _effectTimer = null;

            // The particle effect is attached to the monster and resized by the descriptor's
            // effect scale.
            if (!string.IsNullOrEmpty(_desc.Effect))
            {
                var ps = ParticleUtil.Spawn(ParticleCategory.Monster, _desc.Effect, Transform);
                ParticleUtil.SetSizeScale(ps, _desc.Effect, Monster.Descriptor.GetEffectScale());
            }

            if (!string.IsNullOrEmpty(_desc.ImageEffect))
            {
                // The offset from the base position to the top places the image effect at the
                // monster's top, at half the effect scale.
                var effectOffset = Monster.TopPosition - Monster.Position;

                Monster.Controller.OnShowImageEffect(_desc.ImageEffect, Monster.transform, effectOffset, Monster.Descriptor.GetEffectScale() * 0.5f);
            }
        }
    }
}
