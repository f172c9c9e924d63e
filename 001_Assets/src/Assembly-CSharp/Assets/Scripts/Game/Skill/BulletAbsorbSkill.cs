/*
 * Removes enemy bullets from a series of target areas and turns each one into a particle that
 * flies to a random point and heals Controller.Core when it arrives. ProcessSkill scans Targets
 * one by one, TargetInterval apart. AbsorbBullet swaps each bullet for an effect and queues a
 * Tweener. FixedUpdate advances every queued Tweener by the fixed time step and heals on each
 * arrival, up to AbsorbCountMax per execution.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;using Core;
using Core.Utility;
using Holoville.HOTween;
using System;
using GameCommon;
using GameCommon.Data;


[AddComponentMenu("Scripts/Game/Skill/BulletAbsorbSkill")]
public class BulletAbsorbSkill : SkillBase
{
    /// <summary>
    /// x and y are the shortest and longest flight time; y is also passed as the second argument of
    /// the heal call.
    /// </summary>
    public Vector2 MoveDurationRange;
    public Vector2[] Targets;
    public Vector2 TargetAreaSize;
    public float TargetInterval;
    public Vector3 UseEffectPosition;
    public ParticleSystem BulletEffect;
    public int AbsorbCountMax;

    private int _absorbedCount;
    private float _healHpPercent;
    private List<Tweener> _tweeners; 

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

        if (BulletEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = BulletEffect.name,
                Prefab = BulletEffect.transform,
                Count = 10
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            _healHpPercent = Parameters[0];
        }

        _tweeners = new List<Tweener>();
    }

    protected override void Executed()
    {
        // The heal cap counts from zero again on each execution.
        _absorbedCount = 0;
        StartCoroutine(ProcessSkill());
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, UseEffectPosition, Quaternion.identity, "Mid");
        }
    }

    private void FixedUpdate()
    {
        if (_tweeners == null || !_tweeners.Any())
        {
            return;
        }

        var allFinished = true;

        foreach (var tweener in _tweeners)
        {
            // Finished tweeners stay in the list and are skipped until every one has finished;
            // then the whole list is cleared at once.
            if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
            {
                continue;
            }

            var ratio = tweener.TweenVar.Update(Time.fixedDeltaTime);
            // Position is interpolated linearly from the start point to the target by the eased
            // ratio.
            tweener.Effect.transform.position = tweener.InitPos + (tweener.TargetPos - tweener.InitPos) * ratio;
            allFinished = false;

            if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
            {
                _absorbedCount++;
                ParticleUtil.Despawn(tweener.Effect);

                // Only arrivals up to AbsorbCountMax heal: with a cap of 5 and 8 absorbed bullets,
                // the last 3 effects arrive without healing.
                if (_absorbedCount <= AbsorbCountMax)
                {
                    Controller.Core.HealByMaxHpPercent(_healHpPercent, MoveDurationRange.y);
                }
            }
        }

        if (allFinished)
        {
            _tweeners.Clear();
        }
    }

    private IEnumerator ProcessSkill()
    {
        foreach (var target in Targets)
        {
            // TargetAreaSize is a half-extent, and the Vector2's y is compared with world z, so
            // each area is a box on the ground plane around its target.
            var min = target - TargetAreaSize;
            var max = target + TargetAreaSize;

            var bullets =
                Controller.WaveManager.GetSpawnedBullets()
                    .Where(b => b.Collision.Layer == CollisionLayer.Enemy &&
                    b.transform.position.x >= min.x &&
                    b.transform.position.x <= max.x &&
                    b.transform.position.z >= min.y &&
                    b.transform.position.z <= max.y).ToArray();


            foreach (var bullet in bullets)
            {
                AbsorbBullet(bullet);
            }

            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(TargetInterval));
        }
    }

    private void AbsorbBullet(BulletBase bullet)
    {
        var effect = ParticleUtil.Spawn(ParticleCategory.Skill, BulletEffect, bullet.transform, "Mid", false, false);
        var duration = UnityEngine.Random.Range(MoveDurationRange.x, MoveDurationRange.y);

        _tweeners.Add(
            new Tweener
            {
                Effect = effect,
                TweenVar = new TweenVar(0, 1, duration, EaseType.EaseInBack),
                InitPos = effect.transform.position,
                TargetPos = new Vector3(UnityEngine.Random.Range(-45, 45), 0, 25)
            });

        bullet.Despawn();
    }

    private class Tweener
    {
        public ParticleSystem Effect;
        public TweenVar TweenVar;
        public Vector3 InitPos;
        public Vector3 TargetPos;
    }
}
