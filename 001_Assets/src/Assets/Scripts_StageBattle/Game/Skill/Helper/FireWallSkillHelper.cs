/*
 * Runs a fire-wall attack as a chain of coroutines hosted on a GameController.
 * ExecuteFireWallSkill starts ProcessSkill and spawns the use effects at once. ProcessSkill then
 * starts one ProcessFire per wall segment, each placed further along world +Z. Each ProcessFire
 * burns enemies in its box once, then HitCount more times spread over Duration. All damage goes
 * through BurnTargets, which queries the Enemy layer with an XZ box centred on the segment. Every
 * coroutine shares the same Desc object and keeps reading it, so changing it after the call
 * changes later hits.
 */
using UnityEngine;
using System.Collections;
using GameCommon.Data;

public static class FireWallSkillHelper
{
    /// <summary>
    /// Bundles the attack settings. Size.x is the box width along X and Size.y its depth along Z.
    /// </summary>
    public class Desc
    {
        public GameObject Source;

        public float InitialDamage;
        public float DpsRate;

        public Vector2 Size;

        public float Duration;
        public int HitCount;

        public Vector3 StartPosition;
        public float Distance;
        public float Interval;
        public int FireCount;

        public float KnockbackDistance;
        public float KnockbackDuration;
        public bool CheckKnockBackImmune;

        public Vector3[] EffectPositions;
        public ParticleSystem UseEffect;

        /// <summary>
        /// Sent with every tick's OnSkillHit call; callers that don't set it get label type 1.
        /// </summary>
        public int SkillDamageLabelType = 1;
    }

    public static void ExecuteFireWallSkill(this GameController controller, Desc desc)
    {
        // The coroutines run on the controller rather than on the calling component, so their
        // lifetime follows the controller.
        controller.StartCoroutine(ProcessSkill(controller, desc));

        // Every use effect spawns immediately, whatever FireCount is. EffectPositions must not be
        // null.
        foreach (var pos in desc.EffectPositions)
            ParticleUtil.Spawn(ParticleCategory.Skill, desc.UseEffect, pos, Quaternion.identity, "Mid", true);
    }

    private static IEnumerator ProcessSkill(GameController controller, Desc desc)
    {
        var pos = desc.StartPosition;
        // Example: StartPosition z=0, Distance 2 and FireCount 3 give segments at z 0, 2 and 4,
        // started at times 0, Interval and 2×Interval. A wait also follows the last segment.
        for (int i = 0; i < desc.FireCount; ++i)
        {
            // Not yielded, so segments overlap in time instead of running one after another.
            controller.StartCoroutine(ProcessFire(controller, desc, pos));
            pos += Vector3.forward * desc.Distance;

            yield return controller.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(desc.Interval));
        }
    }

    private static IEnumerator ProcessFire(GameController controller, Desc desc, Vector3 pos)
    {
        BurnTargets(
            controller,
            desc,
            pos,
            new HitInfo
            {
                Damage = desc.InitialDamage,
                Element = CharacterElement.Fire,
                IsKnockBack = true,
                KnockBackDistance = desc.KnockbackDistance,
                KnockBackDuration = desc.KnockbackDuration,
                CheckKnockBackImmune = desc.CheckKnockBackImmune,
                CheckSkillImmune = true,
            });

        float dpsRate = desc.DpsRate;
        // Example: Duration 3 and HitCount 6 give a tick every 0.5 s. With HitCount 0 the loop
        // below never runs, and only the initial burn happens.
        float interval = desc.Duration / desc.HitCount;

        // The wait comes before each tick, so the last tick lands Duration after the initial burn.
        // Each segment deals 1 + HitCount hits in total.
        for (int i = 0; i < desc.HitCount; ++i)
        {
            yield return controller.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(interval));

            BurnTargets(
                controller,
                desc,
                pos,
                new HitInfo
                {
                    Damage = dpsRate,
                    Element = CharacterElement.Fire,
                    IsKnockBack = true,
                    KnockBackDistance = desc.KnockbackDistance,
                    KnockBackDuration = desc.KnockbackDuration,
                    CheckKnockBackImmune = desc.CheckKnockBackImmune,
                    CheckSkillImmune = true,
                });

            // Shows dpsRate truncated to int at the segment position on every tick, whether or not
            // any enemy was inside the box.
            controller.OnSkillHit(pos, (int)dpsRate, desc.SkillDamageLabelType);
        }
    }

    private static void BurnTargets(GameController controller, Desc desc, Vector3 pos, HitInfo hitInfo)
    {
        CollisionInfo[] results;
        int count;
        // The box is axis-aligned on the XZ plane and ignores pos.y.
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            pos.x - desc.Size.x * 0.5f, pos.z - desc.Size.y * 0.5f,
            pos.x + desc.Size.x * 0.5f, pos.z + desc.Size.y * 0.5f,
            -1,
            CollisionPredicate.TargetablePredicate,
            out results,
            out count);

        for (int i = 0; i < count; ++i)
        {
            var targetable = results[i].Targetable;
            targetable.OnHit(desc.Source, hitInfo);
        }
    }
}
