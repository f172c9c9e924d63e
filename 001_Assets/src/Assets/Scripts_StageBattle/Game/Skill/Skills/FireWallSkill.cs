/*
 * Builds a fire-wall attack from inspector fields and skill parameters and hands it to
 * FireWallSkillHelper, which runs it on the controller. Both damage values are scaled by
 * GetAttackPower at the moment Executed runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/FireWallSkill")]
public class FireWallSkill : SkillBase
{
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

    /// <summary>
    /// Parameter 0 times attack power: for example, 1.5 × 200 gives 300. The value is 0 when the
    /// parameter is missing, and it is recomputed on every read.
    /// </summary>
    private float InitialDamage { get { return Parameters.Length > 0 ? Parameters[0] * GetAttackPower() : 0; } }
    /// <summary>
    /// Parameter 1 times attack power, used as the damage of each tick. The value is 0 when fewer
    /// than two parameters exist.
    /// </summary>
    private float DpsRate { get { return Parameters.Length > 1 ? Parameters[1] * GetAttackPower() : 0; } }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            // One instance per effect position, because the helper spawns them all at once.
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = EffectPositions.Length,
            };
        }
    }

    protected override void Executed()
    {
        // Both properties are read once here, so a later change in attack power does not affect a
        // cast already running. Source is this object, so every hit reports it as the attacker.
        FireWallSkillHelper.ExecuteFireWallSkill(
            Controller,
            new FireWallSkillHelper.Desc
            {
                Source = gameObject,
                InitialDamage = InitialDamage,
                DpsRate = DpsRate,
                SkillDamageLabelType = SkillDamageLabelType,
                Size = Size,
                Duration = Duration,
                HitCount = HitCount,
                StartPosition = StartPosition,
                Distance = Distance,
                Interval = Interval,
                FireCount = FireCount,
                KnockbackDistance = KnockbackDistance,
                KnockbackDuration = KnockbackDuration,
                CheckKnockBackImmune = CheckKnockBackImmune,
                EffectPositions = EffectPositions,
                UseEffect = UseEffect
            });
    }
}
