/*
 * Skill that rains bullets from random points in a box for Duration seconds, spacing spawns
 * further apart as time passes. ProcessSkill fixes the damage at the start and checks each fixed
 * step whether the current interval has elapsed since the last spawn; GetPreloadEntries sizes the
 * pool from the longest interval.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

/// <summary>
/// 메테오 스킬.
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/MeteorSkill")]
public class MeteorSkill : SkillBase
{
    /// <summary>
    /// 소환할 운석.
    /// </summary>
    public Transform Bullet;

    /// <summary>
    /// 최소 스폰 위치.
    /// </summary>
    public Vector3 MinSpawnLocation;
    
    /// <summary>
    /// 최대 스폰 위치.
    /// </summary>
    public Vector3 MaxSpawnLocation;

    /// <summary>
    /// 스폰 간격.
    /// </summary>
    public float Interval;

    /// <summary>
    /// 경과 시간에 따른 스폰 간격 증가 비율.
    /// </summary>
    public float IntervalRate;

    /// <summary>
    /// 지속시간.
    /// </summary>
    public float Duration;
    
    /// <summary>
    /// 공격 파워.
    /// </summary>
    private float AttackDamage
    {
        get
        {
            if (Parameters.Length > 0)
                return Parameters[0] * GetAttackPower();
            
            return 0.0f;
        }
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        yield return new GameResourceEntry
        {
            PoolName = "InGameObject",
            ResourceName = Bullet.name,
            Prefab = Bullet,
            Count = Mathf.FloorToInt(Duration / (Interval + Interval * IntervalRate)),
            ChildEntries = Bullet.GetComponent<BulletBase>().GetPreloadEntries(Character.Element).ToList(),
        };
    }

    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());
    }
    
    /// <summary>
    /// 스킬 진행.
    /// </summary>
    private IEnumerator ProcessSkill()
    {
        // Read once, so attack power changes during the skill do not affect later meteors.
        var attackDamage = AttackDamage;
        ActiveTimer durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, Duration);
        // Backdated by one Interval so the first meteor falls on the first step.
        var lastSpawnedTime = Time.fixedTime - Interval;
        while (durationTimer.Active)
        {
            // Grows linearly from Interval to Interval * (1 + IntervalRate); halfway through with
            // Interval 1 and rate 0.5 it is 1.25 seconds.
            var interval = Interval + Interval * IntervalRate * (durationTimer.ElapsedTime / Duration);
            if (Time.fixedTime - lastSpawnedTime >= interval)
            {
                lastSpawnedTime = Time.fixedTime;
                var pos = CommonUtil.RandomVector3Range(MinSpawnLocation, MaxSpawnLocation);
                // Bullets belong to the Player layer and target only the Enemy layer, carrying the
                // skill's damage as a multiplier.
                var bullet = BulletBase.Spawn(Controller, Bullet, pos, Quaternion.identity, new BulletProperty(null, CollisionLayer.Player, new CollisionLayer[] { CollisionLayer.Enemy })
                {
                    DamageMultiplier = attackDamage,
                    Element = CharacterElement.SpecialBullet,
                    CheckSkillImmune = true,
                    SkillDamageLabelType = SkillDamageLabelType
                });
                CommonUtil.SetLayerInChildren(bullet.gameObject, LayerMask.NameToLayer("Mid"));
            }
            yield return CoroutineUtil.WaitForFixedUpdate;
        }
    }
}
