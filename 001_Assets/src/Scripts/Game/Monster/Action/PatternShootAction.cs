/*
 * Fires configured bullet patterns from a monster on a timed sequence. ShootPatternDescriptor
 * precomputes each pattern once: spread-out bullet offsets and angles within a single shot, plus
 * per-shot offsets and angles. PatternShootActionBehaviour steps through the action's Sequence,
 * and each entry creates a PatternShootInstance whose rotation depends on ShootType. On every
 * update, each instance whose interval timer has run out fires its next shot. An instance is
 * dropped once it has used every ShootAngles entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameCommon.Data;
using PathologicalGames;


public class ShootPatternDescriptor
{
    public ShootPattern Desc;

    public Transform Bullet;
    public CollisionLayer[] TargetLayers;
    public CollisionLayer[] DamageTargetLayers;

    public Vector3[] BulletPositions;
    public float[] BulletAngles;
    public Vector3[] ShootPositions;
    public float[] ShootAngles;


    public ShootPatternDescriptor(ShootPattern pattern)
    {
        Desc = pattern;
        var pool = PoolManager.Pools["InGameObject"];
        Bullet = pool.prefabs[pattern.BulletResource];
        TargetLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(pattern.Targets);
        if (pattern.DamageTargets != null)
            DamageTargetLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(pattern.DamageTargets);

        BulletPositions = new Vector3[pattern.BulletCount];
        // Bullet X offsets are centred on zero; for example, BulletCount 3 with BulletXRange 2
        // gives -1, 0 and 1.
        float[] bulletXPositions = GenerateListOnRange(pattern.BulletCount, -pattern.BulletXRange * 0.5f, pattern.BulletXRange * 0.5f);

        for (int i = 0; i < pattern.BulletCount; i++)
        {
            BulletPositions[i] = pattern.BulletOffset.ToVector3()
                + (Vector3.right * bulletXPositions[i]);
        }

        BulletAngles = GenerateListOnRange(pattern.BulletCount, -pattern.BulletAngleRange * 0.5f, pattern.BulletAngleRange * 0.5f);

        ShootPositions = new Vector3[pattern.ShootCount];
        float[] shootXPositions = null;

        // With no range, every shot is at X 0. With two entries, the span runs from half the first
        // value to half the second, so {-4, 4} gives -2..2. With one entry, every shot sits at
        // half that value.
        if (pattern.ShootXRange == null || pattern.ShootXRange.Length == 0)
            shootXPositions = GenerateListOnRange(pattern.ShootCount, 0, 0);
        else if (pattern.ShootXRange.Length > 1)
            shootXPositions = GenerateListOnRange(pattern.ShootCount, pattern.ShootXRange[0] * 0.5f, pattern.ShootXRange[1] * 0.5f);
        else if (pattern.ShootXRange.Length > 0)
            shootXPositions = GenerateListOnRange(pattern.ShootCount, pattern.ShootXRange[0] * 0.5f, pattern.ShootXRange[0] * 0.5f);

        for (int i = 0; i < pattern.ShootCount; i++)
        {
            ShootPositions[i] = pattern.ShootOffset.ToVector3();
            if (shootXPositions != null)
                ShootPositions[i] += (Vector3.right * shootXPositions[i]);
        }

        // Unlike ShootXRange, a two-entry angle range is used as-is without halving.
        // ShootAngles.Length later serves as the shot count for removing finished instances.
        if (pattern.ShootAngleRange == null || pattern.ShootAngleRange.Length == 0)
            ShootAngles = GenerateListOnRange(pattern.ShootCount, 0, 0);
        else if (pattern.ShootAngleRange.Length > 1)
            ShootAngles = GenerateListOnRange(pattern.ShootCount, pattern.ShootAngleRange);
        else if (pattern.ShootAngleRange.Length > 0)
            ShootAngles = GenerateListOnRange(pattern.ShootCount, pattern.ShootAngleRange[0] * 0.5f, pattern.ShootAngleRange[0] * 0.5f);
    }

    /// <summary>
    /// Returns evenly spaced values from min to max inclusive; for example, count 5 over -10..10
    /// gives -10, -5, 0, 5, 10. A count of 1 or less yields a single midpoint value, so the result
    /// always has at least one element.
    /// </summary>
    static float[] GenerateListOnRange(int count, float min, float max)
    {
        if (count <= 1)
            return new[] { (min + max) * 0.5f };

        float[] list = new float[count];
        for (int i = 0; i < count; i++)
            list[i] = min + ((max - min) / (count - 1) * i);

        return list;
    }
    /// <summary>
    /// The range array must have at least two entries; only the first two are read.
    /// </summary>
    static float[] GenerateListOnRange(int count, float[] range)
    {
        return GenerateListOnRange(count, range[0], range[1]);
    }
}

public class PatternShootInstance
{
    public ShootPatternDescriptor Pattern;

    /// <summary>
    /// Shoot restarts this timer with ShootInterval, and the behaviour fires the instance whenever
    /// the timer reports inactive.
    /// </summary>
    public ActiveTimer IntervalTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    /// <summary>
    /// Index into ShootPositions and ShootAngles; it advances after every shot.
    /// </summary>
    public int ShootIdx;

    public Quaternion ParentRotation;
    /// <summary>
    /// When set, each shot re-aims from its own spawn point toward this fixed position and ignores
    /// ParentRotation.
    /// </summary>
    public Vector3? TargetPosition;

    public PatternShootInstance(ShootPatternDescriptor desc, Quaternion parentRotation, Vector3? targetPosition = null)
    {
        Pattern = desc;
        ParentRotation = parentRotation;
        TargetPosition = targetPosition;
    }

    public void Shoot(GameMonster gm, Transform tf, GameObject go)
    {
        var point = Pattern.ShootPositions[ShootIdx];
        // The aim direction is measured from gm.Position plus the shot offset, while bullets spawn
        // from tf.position plus the offset.
        var parentRot = TargetPosition == null ? ParentRotation
            : Quaternion.LookRotation(Vector3.Normalize(TargetPosition.Value - (gm.Position + point)));

        var angle = Pattern.ShootAngles[ShootIdx];
        // The per-shot angle is a yaw about the Y axis, applied on top of the parent rotation.
        var rotation = parentRot * Quaternion.Euler(0f, angle, 0f);

        for (int c = 0; c < Pattern.BulletAngles.Length; c++)
        {
            var bullet = Pattern.BulletPositions[c];
            var bulletAngle = Pattern.BulletAngles[c];

            var bRot = rotation * Quaternion.Euler(0f, bulletAngle, 0f);
            // Each bullet's offset is rotated with the shot, but the shot point itself is added
            // unrotated.
            var pos = tf.position + point + (rotation * bullet);

            BulletBase.Spawn(
                gm.Controller,
                Pattern.Bullet, pos, bRot,
                new BulletProperty(go, gm.Collision.Layer, Pattern.TargetLayers)
                {
                    DamageLayers = Pattern.DamageTargetLayers,
                    DamageMultiplier = Pattern.Desc.BulletDamageMultiplier * gm.DamageMultiplier,
                    Scale = Pattern.Desc.BulletScale,
                    WeaponSoundType = gm.Descriptor.WeaponSoundType,
                    LifeTime = Pattern.Desc.BulletLifeTime,
                    MoveSequence = Pattern.Desc.BulletMoveSequence,
                    Fragment = Pattern.Desc.BulletFragment
                }
            );
        }

        ShootIdx++;
        IntervalTimer.Start(Pattern.Desc.ShootInterval);
    }
}

public class PatternShootActionBehaviour : MonsterActionBehaviour
{
    readonly PatternShootAction _desc;
    readonly ShootPatternDescriptor[] _shootPatterns;

    readonly ActiveTimer _sequenceTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    int _sequenceIdx;
    
    readonly List<PatternShootInstance> _instances = new List<PatternShootInstance>();

    public PatternShootActionBehaviour(GameMonster monster, PatternShootAction desc)
        : base(monster)
    {
        _desc = desc;
        // Descriptors, including the pool prefab lookups, are built once per behaviour rather than
        // on each execution.
        _shootPatterns = _desc.Patterns.Select(p => new ShootPatternDescriptor(p)).ToArray();
    }

    public override void OnExecute()
    {
        _sequenceIdx = 0;
        // Sequence must be non-empty. Each entry's Delay is measured from when the previous entry
        // started.
        _sequenceTimer.Start(_desc.Sequence[0].Delay);

        _instances.Clear();
    }

    public override void OnUpdate()
    {
        UpdateSequence();

        // Where is evaluated lazily, but Shoot does not change the list, so removal is safe to
        // defer until after the loop.
        foreach (var instance in _instances.Where(instance => instance.IntervalTimer.Active == false))
            instance.Shoot(Monster, Transform, Go);

        _instances.RemoveAll(p => p.ShootIdx >= p.Pattern.ShootAngles.Length);
    }

    void UpdateSequence()
    {
        // The loop lets several zero-delay entries start in the same update. The next entry's
        // timer starts before the current instance is built.
        while (_sequenceIdx < _desc.Sequence.Length && _sequenceTimer.Active == false)
        {
            var curr = _desc.Sequence[_sequenceIdx];
            _sequenceIdx++;

            if (_sequenceIdx < _desc.Sequence.Length)
            {
                var next = _desc.Sequence[_sequenceIdx];
                _sequenceTimer.Start(next.Delay);
            }

            // curr.Pattern is an index into the action's Patterns array.
            var desc = _shootPatterns[curr.Pattern];
            var parentRot = Transform.rotation;
            Vector3? targetPos = null;
            switch (desc.Desc.ShootType)
            {
                // Straight keeps the monster's rotation. If a character exists, each shot later
                // aims at that character's position as captured now.
                case ShootType.Straight:
                    var characterForShootTarget = FindNearestCharacter();
                    if (characterForShootTarget != null)
                        targetPos = characterForShootTarget.position;

                    parentRot = Transform.rotation;
                    break;

                case ShootType.Fixed:
                    parentRot = Transform.rotation;
                    break;

                // Aiming fixes one rotation from the monster toward the nearest character at
                // sequence time. Later shots of the instance do not re-aim.
                case ShootType.Aiming:
                    characterForShootTarget = FindNearestCharacter();
                    parentRot = characterForShootTarget == null ? Transform.rotation
                        : Quaternion.LookRotation(Vector3.Normalize(characterForShootTarget.position - Monster.Position));

                    break;
            }

            if (desc.ShootAngles.Length > 0)
                _instances.Add(new PatternShootInstance(desc, parentRot, targetPos));
        }
    }

    /// <summary>
    /// Compares squared distances and uses -1 as a "none found yet" marker. On a tie the first
    /// character wins, and an empty party yields null.
    /// </summary>
    Transform FindNearestCharacter()
    {
        Transform best = null;
        float distMin = -1f;
        foreach (var p in Monster.Controller.Party.GetCharacters())
        {
            var tf = p.transform;
            var dist = (tf.position - Monster.Position).sqrMagnitude;
            if (distMin >= 0f && dist >= distMin)
                continue;

            distMin = dist;
            best = tf;
        }

        return best;
    }
}
