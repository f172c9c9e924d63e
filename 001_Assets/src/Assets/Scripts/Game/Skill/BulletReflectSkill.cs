/*
 * Catches enemy bullets in a series of rectangular areas and sends each one back as a particle at
 * a random spawned monster, which takes damage when the particle lands. Executed starts
 * ProcessSkill, which scans the areas in turn, picks a monster for each bullet and calls
 * ReflectBullet to queue a Tweener and despawn the bullet. FixedUpdate moves each particle toward
 * its monster. It applies Damage on arrival, as long as the monster object still has the
 * InstanceId recorded when the flight began.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon.Data;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Game/Skill/BulletReflectSkill")]
public class BulletReflectSkill : SkillBase
{
    public float MoveDelay;
    public Vector2 MoveDurationRange;
    public Vector2[] Targets;
    public Vector2 TargetAreaSize;
    public float TargetInterval;
    public Vector3 UseEffectPosition;
    public ParticleSystem BulletEffect;
    private List<Tweener> _tweeners;

    #region Properties
    /// <summary>
    /// Damage per reflected bullet: Parameters[0] times GetAttackPower(), e.g. 1.5 × 200 = 300; it
    /// is 0 when no parameter is set. It is read at arrival, so the attack power at impact is used.
    /// </summary>
    private float Damage
    {
        get
        {
            if (Parameters.Length > 0)
                return Parameters[0] * GetAttackPower();
            return 0.0f;
        }
    }
    #endregion
    #region Preload
    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry()
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1
            };
        }

        if (BulletEffect != null)
        {
            yield return new GameResourceEntry()
            {
                PoolName = "Particle",
                ResourceName = BulletEffect.name,
                Prefab = BulletEffect.transform,
                Count = 10
            };
        }
    }
    #endregion
    #region Methods
    protected override void OnInit()
    {
        _tweeners = new List<Tweener>();
    }
    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());

        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, UseEffectPosition, Quaternion.identity, "Mid", true);
        }
    }

    void FixedUpdate()
    {
        if (_tweeners == null || !_tweeners.Any())
            return;

        bool _over = true;
        foreach (Tweener tweener in _tweeners)
        {
            // Finished flights stay in the list but are skipped; the list is cleared only once all
            // of them have finished.
            if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
                continue;

            _over = false;

            // Flights still waiting for MoveStartTime count as running.
            if (tweener.MoveStartTime > Time.fixedTime)
                continue;

            float _ratio = 0;
            if (tweener.TweenVar.elapsed < tweener.TweenVar.duration)
            {
                _ratio = tweener.TweenVar.Update(Time.fixedDeltaTime, true);
            }

            // TargetPos tracks the monster only while its InstanceId matches the recorded one;
            // otherwise the particle finishes its flight toward the last recorded position.
            if (tweener.Target.InstanceId == tweener.TargetId)
            {
                tweener.TargetPos = tweener.Target.Position;
            }
            tweener.Effect.transform.position = tweener.InitPos + (tweener.TargetPos - tweener.InitPos) * _ratio;

            if (tweener.TweenVar.elapsed >= tweener.TweenVar.duration)
            {
                ParticleUtil.Despawn(tweener.Effect);

                // Damage needs the same InstanceId and an active game object; otherwise the
                // particle just disappears.
                if (tweener.Target.InstanceId == tweener.TargetId && tweener.Target.gameObject.activeSelf)
                {
                    GameMonster _monster = tweener.Target;
                    // No attacker object is passed; CheckSkillImmune lets the monster's skill
                    // immunity apply to this hit.
                    _monster.OnDamaged(null, new HitInfo()
                    {
                        CheckSkillImmune = true,
                        Damage = Damage,
                        Element = CharacterElement.Physical,
                    });
                }
            }
        }

        if (_over)
        {
            _tweeners.Clear();
        }
    }

    IEnumerator ProcessSkill()
    {
        foreach (Vector2 target in Targets)
        {
            Vector2 _min = target - TargetAreaSize;
            Vector2 _max = target + TargetAreaSize;

            BulletBase[] _bullets = Controller.WaveManager.GetSpawnedBullets()
                                            .Where(b => b.Collision.Layer == CollisionLayer.Enemy
                                                    && b.transform.position.x >= _min.x
                                                    && b.transform.position.x <= _max.x
                                                    && b.transform.position.z >= _min.y
                                                    && b.transform.position.z <= _max.y)
                                            .ToArray();
            // The monster list is taken per area, so monsters spawned since the previous area can
            // be targets.
            GameMonster[] _monsters = Controller.WaveManager.GetSpawnedMonsters().ToArray();

            foreach (var bullet in _bullets)
            {
                // With no monsters spawned, null is passed and the bullet is only removed.
                ReflectBullet(bullet, _monsters.Any() ? _monsters[Random.Range(0, _monsters.Length)] : null);
            }

            // Waits TargetInterval on fixed steps before the next area.
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(TargetInterval));
        }
    }

    private void ReflectBullet(BulletBase bullet, GameMonster target)
    {
        if (target != null)
        {
            ParticleSystem _particle = ParticleUtil.Spawn(ParticleCategory.Skill, BulletEffect, bullet.transform, "Mid", false, false);

            // Flight time is drawn from MoveDurationRange for each bullet.
            float _time = Random.Range(MoveDurationRange.x, MoveDurationRange.y);
            _tweeners.Add(new Tweener()
            {
                Effect = _particle,
                TweenVar = new TweenVar(0, 1, _time, EaseType.EaseInBack),
                InitPos = _particle.transform.position,
                TargetPos = target.Position,
                TargetId = target.InstanceId,
                Target = target,
                MoveStartTime = Time.fixedTime + MoveDelay,
            });
        }

        // Runs in both cases, so every bullet found in an area is removed.
        bullet.Despawn(false);
    }

    #endregion
    #region Internal Types
    /// <summary>
    /// Per-particle flight state; TargetId pins the monster instance the flight was aimed at.
    /// </summary>
    class Tweener
    {
        public ParticleSystem Effect;
        public TweenVar TweenVar;
        public Vector3 InitPos;
        public Vector3 TargetPos;
        public long TargetId;
        public GameMonster Target;
        public float MoveStartTime;
    }
    #endregion
}
