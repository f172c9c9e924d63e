/*
 * Applies an ArmorBreak condition to the monsters inside a box centred on TargetPosition, using
 * the duration and weaken rate from the first two skill parameters. Skill-immune monsters show
 * their immune effect and are skipped. When DurationEffect is set, a coroutine on this skill keeps
 * spawning that effect as a child of each affected monster for the duration.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;using Core;
using Holoville.HOTween;
using GameCommon;
using GameCommon.Data;

[AddComponentMenu("Scripts/Game/Skill/ArmorBreakSkill")]
public class ArmorBreakSkill : SkillBase
{
    public Vector3 TargetPosition;
    public Vector2 Size;
    public ParticleSystem DurationEffect;

    private float _duration;
    private float _weakenRate;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1
            };
        }

        if (DurationEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = DurationEffect.name,
                Prefab = DurationEffect.transform,
                Count = 10
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            // Missing parameters leave the duration and the weaken rate at 0.
            _duration = Parameters[0];
        }
        if (Parameters.Length > 1)
        {
            _weakenRate = Parameters[1];
        }

    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, TargetPosition, Quaternion.identity, "Mid");
        }

        CollisionInfo[] infos;
        int count;

        // Size is the full width and depth, so half is applied on each side: TargetPosition.x of 0
        // with Size.x of 10 queries x from -5 to 5, and Size.y applies to world z.
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            TargetPosition.x - (Size.x * 0.5f),
            TargetPosition.z - (Size.y * 0.5f),
            TargetPosition.x + (Size.x * 0.5f),
            TargetPosition.z + (Size.y * 0.5f), 
            -1,
            CollisionPredicate.MonsterPredicate,
            out infos,
            out count);
        
        if (count <= 0)
        {
            return;
        }

        for (var i = 0; i < count; i++)
        {
            var monster = infos[i].Go.GetComponent<GameMonster>();
            var tf = monster.transform;

            if (monster.IsImmuneSkill())
            {
                monster.SpawnImmuneEffect();
                continue;
            }

            monster.GetCondition(MonsterCondition.ArmorBreak).Set(_weakenRate, _duration);

            if (DurationEffect != null)
            {
                // tf is declared inside the loop body, so each lambda captures its own monster's
                // transform.
                StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(DurationEffect, _duration, () => ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect, tf, "Mid", isChild:true)));
            } 
        }
    }
}
