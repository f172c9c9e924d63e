/*
 * Puts monsters in a box to sleep. Executed plays the use effect, then queries the Enemy layer for
 * monsters in a Size-wide box centred on TargetPosition in the XZ plane. Each hit monster first
 * has TryCancelingAction called. A monster that is skill-immune or immune to cancelling gets the
 * immune effect; every other monster gets its Sleep condition set from the first parameter and a
 * one-shot target effect. When DurationEffect is set, a coroutine per slept monster keeps
 * re-spawning that effect on it.
 */
using System.Collections;
using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/SleepSkill")]
public class SleepSkill : SkillBase
{
    public Vector3 TargetPosition;

    public Vector2 Size;

    public ParticleSystem TargetEffect;

    public ParticleSystem DurationEffect;

    /// <summary>
    /// The sleep length read from Parameters[0], 0 when absent. ProcessParticle also uses it to
    /// work out how many times the duration effect is spawned.
    /// </summary>
    private float _duration;

    public override System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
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
        
        if (TargetEffect != null)
        {
            // Ten target and duration effects are preloaded, against one use effect.
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = TargetEffect.name,
                Prefab = TargetEffect.transform,
                Count = 10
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
            _duration = Parameters[0];
        }
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, TargetPosition, Quaternion.identity, "Mid", true);
        }
        
        // 범위 내 몬스터들 대상 처리
        CollisionInfo[] collisionInfoResult;
        int collisionCountResult;
        // Size.y spans z. Example: TargetPosition (0,0,10) and Size (4,6) query x from -2 to 2 and
        // z from 7 to 13.
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            TargetPosition.x - Size.x * 0.5f, TargetPosition.z - Size.y * 0.5f,
            TargetPosition.x + Size.x * 0.5f, TargetPosition.z + Size.y * 0.5f,
            -1, CollisionPredicate.MonsterPredicate, out collisionInfoResult, out collisionCountResult);

        if (collisionCountResult <= 0)
        {
            return;
        }
        
        // 몬스터 관련 수면상태 처리
        for (var i = 0; i < collisionCountResult; i++)
        {
            var m = collisionInfoResult[i];
            var monster = m.Go.GetComponent<GameMonster>();
            // Cancelling is attempted before the immunity check, so immune monsters still receive
            // the call.
            monster.TryCancelingAction();
            
            if (MonsterConditionExtension.IsImmuneSkill(monster) || monster.ImmuneCancelingAction)
            {
                MonsterConditionExtension.SpawnImmuneEffect(monster);
                continue;
            }
            
            // The sleep is applied through SetIfLongerThan with _duration, so a sleep already
            // active on the monster affects the result.
            monster.GetCondition(MonsterCondition.Sleep).SetIfLongerThan(_duration);

            var t = monster.transform;
            
            if (TargetEffect != null)
            {
                ParticleUtil.Spawn(ParticleCategory.Skill, TargetEffect, t, "Mid", true, true);
            }
            
            if (DurationEffect != null)
            {
                // Each coroutine is hosted on this skill component and tracks one monster.
                StartCoroutine(ProcessParticle(monster));
            }
        }
    }

    /// <summary>
    /// The spawn count covers the sleep length. Example: _duration 5 with an emit duration of 2
    /// gives CeilToInt(2.5) = 3 spawns; an emit duration of 0 or less gives no spawns.
    /// </summary>
    public IEnumerator ProcessParticle(GameMonster target)
    {
        var emitDuration = ParticleUtil.GetMaxEmitDuration(DurationEffect);
        var count = 0;
        
        if (emitDuration > 0)
        {
            count = Mathf.CeilToInt(_duration / emitDuration);
        }

        for (var i = 0; i < count; ++i)
        {
            var eff = ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect, target.transform, "Mid", true, false);
            
            // The Sleep-active check is passed to WaitForSeconds as a predicate alongside
            // emitDuration.
            yield return StartCoroutine(CoroutineUtil.WaitForSeconds(emitDuration, () => target.GetCondition(MonsterCondition.Sleep).Active));

            // An effect is despawned here only when the monster's sleep has ended; otherwise it is
            // left in place.
            if (eff != null && target.GetCondition(MonsterCondition.Sleep).Active == false)
            {
                ParticleUtil.Despawn(eff);
            }
            
            // A second emitDuration wait follows each check, and the loop runs its full count
            // whether or not the monster is still asleep.
            yield return new WaitForSeconds(emitDuration);
        }
    }
}
