/*
 * Heals the core IterationCount times, Interval seconds apart, each time by a share of max HP from
 * the first skill parameter. The use effect replays at every EffectPositions entry with each heal.
 * Separately, DurationEffect cycles at each DurationEffectPositions entry for the span between the
 * first and last heal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/DotHealSkill")]
public class DotHealSkill : SkillBase
{
    public int IterationCount;
    /// <summary>
    /// An int, so the gap between heals is a whole number of seconds.
    /// </summary>
    public int Interval;
    public Vector3[] EffectPositions;
    public ParticleSystem DurationEffect;
    public Vector3[] DurationEffectPositions;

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

        if (DurationEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = DurationEffect.name,
                Prefab = DurationEffect.transform,
                Count = DurationEffectPositions.Length,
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
        StartCoroutine(ProcessHeal());

        if (DurationEffect != null)
        {
            foreach (var pos in DurationEffectPositions)
                SpawnDurationEffect(pos);
        }
    }

    protected IEnumerator ProcessHeal()
    {
        // The first heal is immediate and a wait follows every heal, the last one included. The
        // coroutine ends IterationCount × Interval after it starts.
        for (int i = 0; i < IterationCount; ++i)
        {
            if (UseEffect != null)
            {
                foreach (var effectPosition in EffectPositions)
                    ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, effectPosition, Quaternion.identity, "Near", true);
            }

            // Applied after that iteration's effects have spawned.
            Controller.Core.HealByMaxHpPercent(_healAmountInstant);
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(Interval));
        }
    }

    private void SpawnDurationEffect(Vector3 pos)
    {
        // Example: IterationCount 5 and Interval 2 give 8 s, the time from the first heal to the
        // last. IterationCount 1 gives 0.
        var duration = (IterationCount - 1) * Interval;
        StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(
            DurationEffect,
            duration,
            () => ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect, pos, Quaternion.identity, "Near", true)));
    }
}
