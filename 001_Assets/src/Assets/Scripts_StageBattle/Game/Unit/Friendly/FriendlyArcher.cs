/*
 * A temporary friendly unit. When spawned, it runs a fire loop for Duration seconds, shooting a
 * single-target bullet at the first tracked enemy whenever its cooldown allows, then returns
 * itself to the pool. Awake sets up a TargetTracker with a sphere range and a post-sort hook. The
 * hook keeps only targets in a forward cone and reorders them by sideways distance. AttackPower
 * and the element from Init are read at each shot, so they must be set before firing starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using System;
using System.Linq;
using PathologicalGames;

public class FriendlyArcher : GameControlObject
{
    public Transform Bullet;

    public float AttackCooldown;
    public float AttackRange;

    public float Duration;
    public float AngleRange;

    public ParticleSystem TargetEffect;

    private CharacterElement _element;

    /// <summary>
    /// Added once in Awake and reused across pool spawns.
    /// </summary>
    private TargetTracker _targetTracker;

    public float AttackPower { get; set; }

    protected void Awake()
    {
        CommonUtil.SetLayerInChildren(gameObject, LayerMask.NameToLayer("Near"));

        _targetTracker = gameObject.AddComponent<TargetTracker>();
        _targetTracker.NumberOfTargets = -1;
        _targetTracker.SortingStyle = TargetTracker.SortingStyles.Nearest;
        _targetTracker.TargetLayers = new CollisionLayer[] { CollisionLayer.Enemy };
        _targetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Sphere;
        // Uses AttackRange as it is when Awake runs, so a later change to AttackRange does not
        // reach the tracker.
        _targetTracker.Range = Vector3.one * AttackRange;

        _targetTracker.OnPostSortEvent += OnPostSort;
    }

    public void Init(CharacterElement element)
    {
        _element = element;
    }

    /// <summary>
    /// Example: AngleRange 90 keeps targets within 45° of forward. They are then ordered by |Δx|,
    /// so the target most in line with the archer's X comes first, replacing the tracker's
    /// nearest-first order.
    /// </summary>
    private IEnumerable<Targetable> OnPostSort(IEnumerable<Targetable> targets)
    {
        return targets
            .Where(t => Vector3.Angle(t.transform.position - transform.position, transform.forward) < AngleRange * 0.5f)
            .OrderBy(t => Mathf.Abs(t.transform.position.x - transform.position.x));
    }

    protected void OnSpawned()
    {
        StartCoroutine(ProcessFire());

        // Needs a "Monster_Spawn" prefab in the Particle pool.
        var prefab = PoolManager.Pools["Particle"].prefabs["Monster_Spawn"].GetComponent<ParticleSystem>();
        var particle = ParticleUtil.Spawn(ParticleCategory.Skill, prefab, transform, "Near", false, true);
        ParticleUtil.SetSizeScale(particle, prefab, 1);
    }
        
    private IEnumerator ProcessFire()
    {
        var durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, Duration);
        var attackCoolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

        while (durationTimer.Active)
        {
            // The cooldown timer starts inactive, so the first shot can happen on the first fixed
            // update that has a target.
            if (!attackCoolDownTimer.Active && _targetTracker.AnyTargets())
            {
                // After the post-sort, this is the target with the smallest sideways distance.
                var target = _targetTracker.Targets.First();
                // The bullet belongs to the Player layer, hits only Enemy, and is scaled by
                // AttackPower.
                var property = new BulletProperty(gameObject, CollisionLayer.Player, new[] { CollisionLayer.Enemy })
                {
                    DamageMultiplier = AttackPower,
                    Element = _element,
                    SingleTarget = target,
                    CheckSkillImmune = true
                };
                BulletBase.Spawn(Controller, Bullet, transform.position, transform.rotation, property);

                if (TargetEffect != null)
                {
                    ParticleUtil.Spawn(
                        ParticleCategory.Skill,
                        TargetEffect,
                        target.transform,
                        "Mid",
                        true,
                        true);
                }

                // Checked once per fixed update, so the archer fires at most once per
                // AttackCooldown.
                attackCoolDownTimer.Start(AttackCooldown);
            }

            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // Runs once Duration ends, even while a cooldown is still pending.
        SpawnPoolUtil.Despawn("InGameObject", transform);
    }
}
