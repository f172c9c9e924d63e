/*
 * Buff pickup that, for party characters whose Element matches, sets the attack speed and attack
 * power conditions to the given multipliers for Duration and plays the buff animation. UseEffect
 * and DurationEffect are spawned on every party character, not only the matching ones.
 * DurationEffect is repeated over Duration by a coroutine run on the controller, which is then
 * told a power-up of Duration began.
 */
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class ElementPowerUpItemDrop : BuffItemDrop
{
    public float FireSpeedMultiplier = 1f;
    public float AttackPowerMultiplier = 1f;
    public CharacterElement Element;
    public float Duration;
    public ParticleSystem UseEffect;
    public ParticleSystem DurationEffect;

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);
        foreach (var gc in Controller.Party.GetCharacters())
        {
            if (gc.Element != Element)
                continue;

            var fireSpeedItem = gc.GetCondition(CharacterCondition.AttackSpeed);
            fireSpeedItem.Set(FireSpeedMultiplier, Duration);
            var attackPowerItem = gc.GetCondition(CharacterCondition.AttackPower);
            attackPowerItem.Set(AttackPowerMultiplier, Duration);

            gc.Animator.PlayBuff(Duration);
        }

        if (UseEffect != null)
        {
            foreach (var gameCharacter in Controller.Party.GetCharacters())
            {
                ParticleUtil.Spawn(ParticleCategory.Skill,UseEffect, gameCharacter.transform, "Near", true, true);
            }
        }
        if (DurationEffect != null)
        {
            // Select is lazy, so the party list is read only when targets is enumerated.
            var targets = Controller.Party.GetCharacters().Select(c => c.transform);
            Controller.StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(DurationEffect, Duration, targets, t => ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect, t, "Near", true, true)));
        }

        Controller.OnPowerUpBuffActivated(Duration);
    }
}
