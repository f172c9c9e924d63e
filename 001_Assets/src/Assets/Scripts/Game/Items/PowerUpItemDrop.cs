/*
 * Buff pickup that powers up the whole party with no element filter. It packs the multipliers,
 * Duration, both effects and an array of the current party characters into a descriptor, passes it
 * to PowerUpSkillHelper, then reports Duration to the controller.
 */
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class PowerUpItemDrop : BuffItemDrop
{
    public float FireSpeedMultiplier = 1f;
    public float AttackPowerMultiplier = 1f;
    public float Duration;
    public ParticleSystem UseEffect;
    public ParticleSystem DurationEffect;

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        var power = new PowerUpSkillHelper.Desc()
        {
            Characters = Controller.Party.GetCharacters().ToArray(),
            AttackPowerMultiplier = AttackPowerMultiplier,
            Duration = Duration,
            DurationEffect = DurationEffect,
            FireSpeedMultiplier = FireSpeedMultiplier,
            UseEffect = UseEffect
        };

        PowerUpSkillHelper.ExecutePowerUpSkill(Controller, power);


        Controller.OnPowerUpBuffActivated(Duration);
    }
}
