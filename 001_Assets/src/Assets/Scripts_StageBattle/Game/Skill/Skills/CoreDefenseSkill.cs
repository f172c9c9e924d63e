/*
 * Gives the core a timed defense buff and keeps the use effect replaying at each listed position
 * for the same time. The duration comes from the first skill parameter in OnInit, while ArmorRate
 * is set on the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/CoreDefenseSkill")]
public class CoreDefenseSkill : SkillBase
{
    public Vector3[] EffectPositions;
    public float ArmorRate;
        
    /// <summary>
    /// Stays 0 when no parameters are given, so SetDefense then receives a zero duration.
    /// </summary>
    private float _duration;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            // One pooled instance per position, because every position plays the effect at the
            // same time.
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
            _duration = Parameters[0];
    }

    protected override void Executed()
    {
        Controller.Core.SetDefense(_duration, ArmorRate);

        if (UseEffect != null)
        {
            foreach (var pos in EffectPositions)
                SpawnEffect(pos);
        }
    }

    private void SpawnEffect(Vector3 pos)
    {
        // Each call starts its own coroutine with its own captured pos. It hands the spawn lambda
        // and _duration to ParticleUtil.ProcessEveryEmitDuration.
        StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(
            UseEffect,
            _duration,
            () => ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, pos, Quaternion.identity, "Mid", true)));
    }
}
