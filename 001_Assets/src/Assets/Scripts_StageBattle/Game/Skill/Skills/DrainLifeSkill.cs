/*
 * Turns on the party's DrainLife condition for Duration seconds, using the first skill parameter
 * as its value. The use effect keeps cycling at each EffectPositions entry for the same Duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/DrainLifeSkill")]
public class DrainLifeSkill : SkillBase
{
    public float Duration;
    public Vector3[] EffectPositions;

    /// <summary>
    /// Stays 0 when no parameters are given, and that 0 is what the condition receives.
    /// </summary>
    private float _healHpPercent;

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
            _healHpPercent = Parameters[0];
    }

    protected override void Executed()
    {
        Controller.Party.GetCondition(PartyCondition.DrainLife).Set(_healHpPercent, Duration);

        if (UseEffect != null)
        {
            foreach (var pos in EffectPositions)
                SpawnEffect(pos);
        }
    }

    private void SpawnEffect(Vector3 pos)
    {
        // Each position gets its own coroutine on this component, with pos captured per call.
        StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(
            UseEffect,
            Duration,
            () => ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, pos, Quaternion.identity, "Mid", true)));
    }
}
