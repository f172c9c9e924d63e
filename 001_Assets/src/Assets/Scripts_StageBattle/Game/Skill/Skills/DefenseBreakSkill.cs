/*
 * Acts on every monster in an XZ box around TargetPosition. Skill-immune monsters only show their
 * immune effect. Monsters whose descriptor id is in KillMonsterIds are destroyed outright. The
 * rest lose an active Defense condition and get a size-scaled target effect. The first skill
 * parameter shortens the cooldown that GetCoolDown reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/DefenseBreakSkill")]
public class DefenseBreakSkill : SkillBase
{
    public Vector3 TargetPosition;
    public Vector2 Size;
    /// <summary>
    /// Checked with LINQ Contains against each hit monster's descriptor id.
    /// </summary>
    public int[] KillMonsterIds;
    public ParticleSystem TargetEffect;

    private float _coolDownReduceTime;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1,
            };
        }

        if (TargetEffect != null)
        {
            // Ten target effects are pooled ahead of time, and one is spawned per monster whose
            // defense gets cleared.
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = TargetEffect.name,
                Prefab = TargetEffect.transform,
                Count = 10,
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
            _coolDownReduceTime = Parameters[0];
    }

    protected override void Executed()
    {
        // The use effect plays even when the box turns out to be empty.
        if (UseEffect != null)
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, TargetPosition, Quaternion.identity, "Mid", true);

        CollisionInfo[] results;
        int count;
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            TargetPosition.x - Size.x * 0.5f, TargetPosition.z - Size.y * 0.5f,
            TargetPosition.x + Size.x * 0.5f, TargetPosition.z + Size.y * 0.5f,
            -1,
            CollisionPredicate.MonsterPredicate,
            out results,
            out count);

        if (count <= 0)
            return;

        for (int i = 0; i < count; ++i)
        {
            var monster = results[i].Go.GetComponent<GameMonster>();
            // Immunity is checked before the kill list, so an immune monster whose id is listed is
            // not destroyed.
            if (monster.IsImmuneSkill())
            {
                monster.SpawnImmuneEffect();
                continue;
            }

            // A destroyed monster skips the defense clearing and the target effect.
            if (KillMonsterIds.Contains(monster.Descriptor.Id))
            {
                monster.TryDestroy();
                continue;
            }

            var condition = monster.GetCondition(MonsterCondition.Defense);
            // Monsters without an active Defense condition get no change and no effect.
            if (!condition.Active)
                continue;

            condition.Clear();

            if (TargetEffect != null)
            {
                var particle = ParticleUtil.Spawn(ParticleCategory.Skill, TargetEffect, monster.CenterPosition, Quaternion.identity, "Mid", true);
                // Scaled by the monster's descriptor effect scale, so the effect matches the
                // monster's size.
                ParticleUtil.SetSizeScale(particle, TargetEffect, monster.Descriptor.GetEffectScale());
            }
        }
    }

    public override float GetCoolDown()
    {
        // Example: CoolDown 30 with a reduction of 5 gives 25. A reduction of 40 is clamped to 0.
        return Mathf.Max(CoolDown - _coolDownReduceTime, 0f);
    }
}
