/*
 * Applies a timed fire-speed and attack-power boost through PowerUpSkillHelper. The boost goes to
 * every party character when IsParty is set, or otherwise to the skill's own character. Its
 * duration comes from the first skill parameter, read in OnInit.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;using Core;
using Core.Utility;
using Holoville.HOTween;
using GameCommon;
using GameCommon.Data;


[AddComponentMenu("Scripts/Game/Skill/BuffFireSpeedRateSkill")]
public class BuffFireSpeedRateSkill : SkillBase
{
    public float FireSpeedMultiplier;
    public float AttackPowerMultiplier;
    public bool IsParty;
    public ParticleSystem DurationEffect;
    private float _duration;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        // Five instances of the use effect are preloaded, and only when one is assigned.
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 5
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            // Without parameters, _duration stays 0.
            _duration = Parameters[0];
        }
    }

    protected override void Executed()
    {
        PowerUpSkillHelper.ExecutePowerUpSkill(Controller, new PowerUpSkillHelper.Desc
        {
            Characters = IsParty ? Controller.Party.GetCharacters().ToArray() : Character.Yield().ToArray(),
            AttackPowerMultiplier = AttackPowerMultiplier,
            Duration = _duration,
            DurationEffect = DurationEffect, 
            FireSpeedMultiplier = FireSpeedMultiplier,
            UseEffect = UseEffect
        });
    }
}
