/*
 * Heals the core once by a share of its max HP taken from the first skill parameter, after
 * spawning the use effect at every listed position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/CoreHealSkill")]
public class CoreHealSkill : SkillBase
{
    public Vector3[] EffectPositions;

    /// <summary>
    /// Stays 0 when no parameters are given, so the heal then passes an amount of 0.
    /// </summary>
    private float _healAmountInstant;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = EffectPositions.Length,
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
            _healAmountInstant = Parameters[0];
    }

    protected override void Executed()
    {
        // Effects spawn on the "Near" layer before the heal is applied.
        foreach (var pos in EffectPositions)
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, pos, Quaternion.identity, "Near", true);

        HealInstant();
    }

    protected void HealInstant()
    {
        Controller.Core.HealByMaxHpPercent(_healAmountInstant);
    }
}
